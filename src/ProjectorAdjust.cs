/*
 * Resizes a projector and stretches a receiver transform's Y scale by one shared multiplier, both
 * measured from values captured in Awake.
 */
using UnityEngine;

public class ProjectorAdjust : MonoBehaviour {

	Projector proj;
	float startOrthoSize;
	public Transform shadowReceiver;
	float receiverStartLength;

	// Use this for initialization
	void Awake () {

		proj = GetComponent<Projector>();
		startOrthoSize = proj.orthographicSize;

		receiverStartLength = shadowReceiver.localScale.y;
	}

	public void UpdateSize(float multiplier) {

		// Scales from the start size, so a multiplier of 1 restores the original.
		proj.orthographicSize = startOrthoSize * multiplier;

		shadowReceiver.localScale = new Vector3 (shadowReceiver.localScale.x, receiverStartLength * multiplier, shadowReceiver.localScale.z);
	}

}
