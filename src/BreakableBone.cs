/*
 * Switches one ragdoll bone between an intact state and a broken state. Awake captures the joint
 * settings and then calls FixBone, so each bone starts intact with its mesh hidden. A hard enough
 * collision calls BreakBone here and then reports the break to the shared BreakableBones handler
 * reached through InGameController. That handler later calls FixBone, which restores the captured
 * values.
 */
using UnityEngine;

public class BreakableBone : MonoBehaviour {

	public MeshRenderer boneMesh;

	/// <summary>
	/// Set by BreakBone and cleared only by FixBone, so each bone reports at most one break until
	/// it is fixed.
	/// </summary>
	public bool broken = false;

	private ConfigurableJoint joint;

	private SoftJointLimit lowAngularXLimit = new SoftJointLimit();
	private SoftJointLimit highAngularXLimit = new SoftJointLimit();
	private SoftJointLimit angularYLimit = new SoftJointLimit();
	private SoftJointLimit angularZLimit = new SoftJointLimit();

	private JointDrive angularXDrive = new JointDrive();
	private JointDrive angularYZDrive = new JointDrive();

	private ConfigurableJointMotion angularXMotion, angularYMotion, angularZMotion;

	void Awake () {
		joint = GetComponent<ConfigurableJoint>();
		
		// Captures the authored limits, drives and motions once, so they can be restored after
		// BreakBone zeroes the springs and limits the motions. Without a joint, only the mesh and the
		// flag change.
		if(joint != null){
			lowAngularXLimit = joint.lowAngularXLimit;
			highAngularXLimit = joint.highAngularXLimit;
			angularYLimit = joint.angularYLimit;
			angularZLimit = joint.angularZLimit;
			
			angularXDrive = joint.angularXDrive;
			angularYZDrive = joint.angularYZDrive;

			angularXMotion = joint.angularXMotion;
			angularYMotion = joint.angularYMotion;
			angularZMotion = joint.angularZMotion;
		}

		// Because FixBone runs here, the bone mesh is disabled at startup even if the scene
		// enabled it.
		FixBone();
	}
	
	public void FixBone () {
		boneMesh.enabled = false;
		broken = false;
		
		if(joint != null){
			joint.lowAngularXLimit = lowAngularXLimit;
			joint.highAngularXLimit = highAngularXLimit;
			joint.angularYLimit = angularYLimit;
			joint.angularZLimit = angularZLimit;
			
			joint.angularXDrive = angularXDrive;
			joint.angularYZDrive = angularYZDrive;

			joint.angularXMotion = angularXMotion;
			joint.angularYMotion = angularYMotion;
			joint.angularZMotion = angularZMotion;
		}
	}

	public void BreakBone () {
		boneMesh.enabled = true;
		broken = true;

		if(joint != null){
			// JointDrive is a struct, so these locals are copies and the captured originals stay
			// untouched for FixBone.
			JointDrive angularXDrive = this.angularXDrive;
			JointDrive angularYZDrive = this.angularYZDrive;
			
			// Zeroing spring and damper removes the drive's pull toward its target, so the limb
			// hangs loosely inside its limits.
			angularXDrive.positionSpring = 0f;
			angularXDrive.positionDamper = 0f;
			angularYZDrive.positionSpring = 0f;
			angularYZDrive.positionDamper = 0f;
			
			joint.angularXDrive = angularXDrive;
			joint.angularYZDrive = angularYZDrive;
			
			joint.angularXMotion = ConfigurableJointMotion.Limited;
			joint.angularYMotion = ConfigurableJointMotion.Limited;
			joint.angularZMotion = ConfigurableJointMotion.Limited;
		}
	}

	void OnCollisionEnter (Collision col) {
		if(broken){
			return;
		}

		// Example: an impulse of 10 against a non-kinematic body of mass 0.2 gives 10 × 0.2 = 2,
		// which stays below a hitMin of 3. Bodies of mass 1 or more leave the impulse unscaled.
		float aForce = col.impulse.magnitude;
		if(col.rigidbody != null && !col.rigidbody.isKinematic){
			aForce *= Mathf.Clamp01(col.rigidbody.mass);
		}
		
		if(aForce > InGameController.Instance.breakableBones.hitMin){
			BreakBone();
			// The relative speed of the hit, not the scaled impulse, sets the sound volume in the
			// handler.
			InGameController.Instance.breakableBones.BreakBone(col.relativeVelocity.magnitude, transform, this);
		}
	}
	
	/// <summary>
	/// Returns 1 or -1 with equal odds.
	/// </summary>
	public int RandomSign () {
		return Random.value < .5 ? 1 : -1;
	}
}
