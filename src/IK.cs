/*
 * Solves two-bone inverse kinematics after animation each frame. It turns Root and bends Mid so
 * End reaches toward EndIK, with MidIK setting the plane of the bend, then copies EndIK's world
 * rotation onto End. The angles come from the law of cosines on the two bone lengths and the
 * root-to-target distance. armOrLeg selects the sign and offset constants. ResetEndRotation
 * restores End's local rotation recorded in Start.
 */
using UnityEngine;

public class IK : MonoBehaviour {
	public Transform Root;
	public Transform Mid;
	public Transform End;

	Quaternion rootRotation;
	Quaternion midRotation;

	public Transform MidIK;
	public Transform EndIK;

	public bool armOrLeg;

	float fixAngle;
	Vector3 rootFix;
	Vector3 twistFix;
	int switchSide;

	Quaternion endStartRot;

	void Start() {
		endStartRot = End.localRotation;
		// armOrLeg true gives an offset of -90, an x twist of -90 and side -1. False gives 90,
		// -270 and 1.
		if(armOrLeg) {
			fixAngle = -90;
			twistFix = new Vector3(-90, 0, 0);
			switchSide = -1;
		} else {
			fixAngle = 90;
			twistFix = new Vector3(-270, 0, 0);
			switchSide = 1;
		}
		rootFix = new Vector3(0, -270, -90); //y -270 fixes A pose T pose, z -90 might be unnecessary fix for something
	}
	
	void LateUpdate() {
		// Bone lengths are measured from the current positions every frame rather than stored.
		var s1 = Vector3.Distance(Root.position, Mid.position);
		var s2 = Vector3.Distance(Mid.position, End.position);
		var distFromRoot = Vector3.Distance(EndIK.position, Root.position);

		var rootRot = Quaternion.identity;
		var temp = Quaternion.identity;

		// Forward points at the target and up toward MidIK, which fixes the plane the limb bends
		// in.
		temp.SetLookRotation(EndIK.position - Root.position, MidIK.position - Root.position);

		// If the target is nearer than the difference of the bone lengths, no triangle exists. Mid
		// then gets a fixed y of 180, and the root gets only its y fix.
		if (Mathf.Abs(s1 - s2) > distFromRoot) {
			Vector3 tempRot = new Vector3(Mid.localEulerAngles.x, 180, Mid.localEulerAngles.z);
			midRotation = Quaternion.Euler(tempRot);
			rootRot.eulerAngles = new Vector3(0, rootFix.y, 0);
		} else if (Mathf.Abs(s1 + s2) < distFromRoot) {
			Vector3 tempRot = new Vector3(Mid.localEulerAngles.x, 0, Mid.localEulerAngles.z);
			midRotation = Quaternion.Euler(tempRot);
			rootRot.eulerAngles = new Vector3(0, rootFix.y, 0);
		} else {
			// With s1 = s2 = 1 and a distance of 1, the ratio is (1 + 1 - 1) / 2 = 0.5 and Asin
			// gives 30. An arm then gets -30 - 90 = -120 degrees about y. The root z below also
			// gets 30 - 90 = -60.
			Quaternion tempRot = Quaternion.AngleAxis(switchSide * Mathf.Asin((s1 * s1 + s2 * s2 - distFromRoot * distFromRoot) / (2 * s1 * s2)) * Mathf.Rad2Deg + fixAngle, Vector3.up);
			midRotation = tempRot;
			rootRot.eulerAngles = new Vector3(rootFix.x, rootFix.y, Mathf.Asin((distFromRoot * distFromRoot + s1 * s1 - s2 * s2) / (2 * distFromRoot * s1)) * Mathf.Rad2Deg + rootFix.z);
		}
		
		rootRotation = temp * rootRot;
		rootRotation *= Quaternion.AngleAxis(twistFix.x, Vector3.right);

		// Converts the world-space result into the parent's space, because it is assigned as
		// localRotation.
		if(Root.parent) {
			rootRotation = Quaternion.Inverse(Root.parent.rotation) * rootRotation;
		}

		Root.localRotation = rootRotation;
		Mid.localRotation = midRotation;
		// End is set last and in world space, so it matches EndIK whatever the parents did.
		End.rotation = EndIK.rotation;
	}

	public void ResetEndRotation() {
		End.localRotation = endStartRot;
	}
}
