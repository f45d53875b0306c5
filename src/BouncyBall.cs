/*
 * Keeps a ConfigurableJoint's connected anchor at the object's current position each time
 * "ToggleGravity" fires, while the component is enabled.
 */
using UnityEngine;

public class BouncyBall : MonoBehaviour {

	private ConfigurableJoint joint;
	
	public BouncyBall(){

	}
	void OnEnable () {
        joint = GetComponent<ConfigurableJoint>();

        if (!this.enabled) return;

        EventManager.StartListening ("ToggleGravity", SetJointAnchor);
	}
	void OnDisable () {
		EventManager.StopListening ("ToggleGravity", SetJointAnchor);
	}

	void SetJointAnchor(){
		joint.connectedAnchor = transform.position;
	}

}
