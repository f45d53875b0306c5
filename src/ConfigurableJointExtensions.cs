using UnityEngine;

public static class ConfigurableJointExtensions {

	/// <summary>
	/// Drives the joint towards a local rotation of its body, given the local rotation the body had
	/// when the joint was set up (the joint's targetRotation is relative to that start).
	/// </summary>
	public static void SetTargetRotationLocal(this ConfigurableJoint joint, Quaternion targetLocalRotation, Quaternion startLocalRotation) {
		joint.targetRotation = Quaternion.Inverse(targetLocalRotation) * startLocalRotation;
	}
}
