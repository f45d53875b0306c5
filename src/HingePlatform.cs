/*
 * On each "ToggleGravity" event, moves the hinge joint's connected anchor to the platform's
 * current position, so the hinge pivots where the platform now sits.
 */
using UnityEngine;

public class HingePlatform : MonoBehaviour {

	HingeJoint joint;

	void OnEnable () {
		// The joint is fetched before the enabled check, so it is assigned even when no listener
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
