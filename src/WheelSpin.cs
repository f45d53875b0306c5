/*
 * Keeps a hinge joint's connected anchor at the wheel's current position, updating it on each
 * "ToggleGravity" event.
 */
using UnityEngine;

public class WheelSpin : MonoBehaviour {
	
	HingeJoint joint;
	
	void OnEnable () {
		// Assigned before the enabled check, so the joint reference exists even when no listener
		// is added.
		joint = GetComponent<HingeJoint>();
		if (!this.enabled)
			return;
		
		EventManager.StartListening ("ToggleGravity", SetJointAnchor);
	}
	void OnDisable () {
		EventManager.StopListening ("ToggleGravity", SetJointAnchor);
	}
	
	void SetJointAnchor()
	{
		joint.connectedAnchor = transform.position;
	}
	
}
