/*
 * Draws a progress bar that maps world z positions onto x positions along a UI "Path" element.
 * SetupTrack finds the z range covered by start, finish and checkpoints, and places the markers in
 * that range. Update then moves the bike marker each frame from the frame's z. Update relies on
 * lower and realDist, which only SetupTrack sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisualTrack : MonoBehaviour {

	public static VisualTrack Instance;
	RectTransform path;
	RectTransform bike;
	RectTransform start;
	RectTransform finish;
	RectTransform checkpoint;

	float pathLength;
	float startPosZ;
	float finishPosZ;
	float realDist;
	float lower, higher;

	float bikePosX;

	void Awake () {
		Instance = this;
		// Requires the children Path, and Bike, Start, Finish and Checkpoint under Path; the Path
		// width is the length of the bar.
		path = transform.Find ("Path").GetComponent<RectTransform>();
		bike = path.Find ("Bike").GetComponent<RectTransform>();
		start = path.Find ("Start").GetComponent<RectTransform>();
		finish = path.Find ("Finish").GetComponent<RectTransform>();
		checkpoint = path.Find ("Checkpoint").GetComponent<RectTransform>();

		pathLength = path.sizeDelta.x;
	}

	void Update () {
		if (lower < InGameController.Instance.frame.position.z) {
			// Example: with lower 100, realDist 400 and pathLength 800, a z of 300 gives 200 / 400
			// * 800 = 400. Any z past the far end is clamped to 800.
			bikePosX = Mathf.Clamp((Mathf.Abs(lower - InGameController.Instance.frame.position.z)) / realDist * pathLength, 0f, pathLength);
		} else {
			bikePosX = 0f;
		}

		bike.anchoredPosition = new Vector2(bikePosX, bike.anchoredPosition.y);
	}

	public void SetupTrack () {

		startPosZ = InGameController.Instance.startCheckpoint.transform.position.z;
		finishPosZ = InGameController.Instance.finish.transform.position.z;
		lower = startPosZ;
		higher = finishPosZ;

		// Swapping keeps lower at or below higher, whichever way the track runs.
		if (startPosZ > finishPosZ) {
			lower = finishPosZ;
			higher = startPosZ;
		}

		// Checkpoints outside the start to finish span widen the range; null entries are skipped.
		for (int i = 0; i < InGameController.Instance.checkpoints.Count; i++) {
			if (InGameController.Instance.checkpoints [i] != null) {
				if (InGameController.Instance.checkpoints [i].position.z < lower) {
					lower = InGameController.Instance.checkpoints [i].position.z;
				}

				if (InGameController.Instance.checkpoints [i].position.z > higher) {
					higher = InGameController.Instance.checkpoints [i].position.z;
				}
			}
		}

		// Zero when start, finish and all checkpoints share one z; a unit length then keeps the
		// divisions below from giving NaN (every distance is 0).
		realDist = Mathf.Abs (lower - higher);
		if (realDist == 0)
			realDist = 1f;

		float startDist = Mathf.Abs (lower - startPosZ);
		if (startDist == 0) {
			start.anchoredPosition = new Vector2 (0f, start.anchoredPosition.y);
		} else
			start.anchoredPosition = new Vector2 (startDist / realDist * pathLength, start.anchoredPosition.y);

		float finishDist = Mathf.Abs (lower - finishPosZ);
		if (finishDist == 0) {
			finish.anchoredPosition = new Vector2 (0f, finish.anchoredPosition.y);
		} else
			finish.anchoredPosition = new Vector2 (finishDist / realDist * pathLength, finish.anchoredPosition.y);


		// Removes the marker copies made by an earlier SetupTrack, which Instantiate names with
		// the "(Clone)" suffix.
		foreach (Transform child in path) {
			if (child.name == "Checkpoint(Clone)") {
				Destroy (child.gameObject);
			}
		}

		if (InGameController.Instance.checkpoints.Count > 0) {
			checkpoint.gameObject.SetActive (true);
			for (int i = 0; i < InGameController.Instance.checkpoints.Count; i++) {
				if (InGameController.Instance.checkpoints [i] == null)
					continue;
				// The first checkpoint reuses the template marker, and each later one gets a copy
				// at the template's height.
				if (i == 0) {
					checkpoint.anchoredPosition = new Vector2 (Mathf.Abs (lower - InGameController.Instance.checkpoints [i].position.z) / realDist * pathLength, checkpoint.anchoredPosition.y);
				} else {
					RectTransform cp = Instantiate (checkpoint);
					cp.SetParent (path);
					cp.anchoredPosition = new Vector2 (Mathf.Abs (lower - InGameController.Instance.checkpoints [i].position.z) / realDist * pathLength, checkpoint.anchoredPosition.y);
				}
			}
		} else {
			// With no checkpoints the template marker is hidden.
			checkpoint.gameObject.SetActive (false);
		}


		Debug.Log ("Lower: " + lower);



	}
}
