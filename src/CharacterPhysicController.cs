/*
 * Animates a ragdoll character's head and feeds movement state to an IK animator every frame.
 * While the rider is alive, the head pitches forward with negative bike torque. When the pelvis
 * moves faster than 1 m/s, the head joint is steered to face along the pelvis velocity, and a
 * sphere test ahead of the pelvis sets the obstacle flag. Below that speed both animator flags are
 * cleared.
 */
using UnityEngine;

public class CharacterPhysicController : MonoBehaviour {

	public Animator animatorIK;

	public Transform head;
	private Rigidbody headRBody;
	private ConfigurableJoint headJoint;
	private Quaternion headStartRotation;

	public Transform pelvis;
	private Rigidbody pelvisRBody;

	public LayerMask hitLayerMask;

	public float rayDistance = 1f;
	public float rayRadius = 1f;

	// Use this for initialization
	void Start () {
		headRBody = head.GetComponent<Rigidbody>();
		headJoint = head.GetComponent<ConfigurableJoint>();
		headStartRotation = head.localRotation;
		
		pelvisRBody = pelvis.GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!InGameController.Instance.dead){
			// Only negative torque counts. A torque of -1 pitches the head -60° and slows the
			// slerp rate to 1, while a torque of 0 aims at the start pose with rate 2.
			float angle = Mathf.Clamp(InGameController.Instance.bikeMotor.torque, -1f, 0f);
			head.localRotation = Quaternion.Slerp(head.localRotation, headStartRotation * Quaternion.Euler(60f * angle, 0f, 0f), Time.deltaTime * (2f + angle));
		}

		if (pelvisRBody.velocity.magnitude > 1f) {
			Quaternion newRotation = Quaternion.LookRotation(pelvisRBody.velocity);
			
			// The extra -90° roll about the look direction is applied to the joint target, and
			// then the rotation is converted into the parent's space.
			newRotation *= Quaternion.Euler(0f, 0f, -90f);
			
			if(head.parent){
				newRotation = Quaternion.Inverse(head.parent.rotation) * newRotation;
			}
			
			// Wakes the head body before its joint target changes.
			if(headRBody.IsSleeping()){
				headRBody.WakeUp();
			}
			
			headJoint.SetTargetRotationLocal(newRotation, headStartRotation);
			
			// Each flag is read before it is written, so the animator only receives changes.
			if(!animatorIK.GetBool("isMoving")){
				animatorIK.SetBool("isMoving", true);
			}
			
			RaycastHit hitInfo;
			
			// SphereCast misses colliders that already overlap the sphere at its start, so the
			// CheckSphere branch covers obstacles already touching the pelvis.
			if(Physics.SphereCast(pelvis.position, rayRadius, pelvisRBody.velocity.normalized, out hitInfo, rayDistance, hitLayerMask)){
			
				Debug.DrawLine(pelvis.position, hitInfo.point);
			
				if(!animatorIK.GetBool("ObstacleAhead")){
					animatorIK.SetBool("ObstacleAhead", true);
				}
			
			} else if (Physics.CheckSphere(pelvis.position, rayRadius, hitLayerMask)){
			
				if(!animatorIK.GetBool("ObstacleAhead")){
					animatorIK.SetBool("ObstacleAhead", true);
				}
			
			} else {
				if(animatorIK.GetBool("ObstacleAhead")){
					animatorIK.SetBool("ObstacleAhead", false);
				}
			}
		} else {
			if(animatorIK.GetBool("isMoving")){
				animatorIK.SetBool("isMoving", false);
			}
			
			if(animatorIK.GetBool("ObstacleAhead")){
				animatorIK.SetBool("ObstacleAhead", false);
			}
		}
	}
}
