/*
 * Shows the tutorial panels for one difficulty, one panel per "Checkpoint" event in list order.
 * Each shown panel sends the player back to the checkpoint and blocks hardware buttons until
 * ContinueTutorial hides it. A "Retry" event sets the counter back to zero and shows the first
 * panel again. SetCurrentTutorials must pick the list before events arrive.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	public int currentTutIndex = 0;
    public List<GameObject> easyTutorials = new List<GameObject>();
    public List<GameObject> mediumTutorials = new List<GameObject>();
    public List<GameObject> hardTutorials = new List<GameObject>();

    public List<GameObject> currentTutorials = new List<GameObject>();

	public void ContinueTutorial (GameObject curTutorial) {
		curTutorial.SetActive (false);
		InGameController.Instance.blockHWButtons = false;
	}

    /// <summary>
    /// 0, 1 and 2 select easy, medium and hard; any other value leaves the current list unchanged.
    /// The list is shared by reference, not copied.
    /// </summary>
    public void SetCurrentTutorials(int curTuts) {
        switch (curTuts) {
            case 0:
                currentTutorials = easyTutorials;
                break;
            case 1:
                currentTutorials = mediumTutorials;
                break;
            case 2:
                currentTutorials = hardTutorials;
                break;
        }
    }

	public void ShowTutorial () {
       
        // Once every panel has been used, later checkpoints show nothing.
        if(currentTutIndex > currentTutorials.Count - 1) {
            return;
        }

        // A null entry uses up this checkpoint without showing anything; the next event goes on to
        // the following entry.
        if(currentTutorials[currentTutIndex] == null) {
            currentTutIndex++;
            return;
        }
        
		InGameController.Instance.ToCheckpoint ();
		InGameController.Instance.blockHWButtons = true;
        currentTutorials[currentTutIndex].SetActive(true);
		currentTutIndex++;
	}

	void ResetCounter () {
			currentTutIndex = 0;
			ShowTutorial ();
	}

	void OnEnable() {
		if (!enabled)
			return;

		EventManager.StartListening ("Checkpoint", ShowTutorial);
		EventManager.StartListening ("Retry", ResetCounter);
	}

	/// <summary>
	/// Unsubscribing stops a disabled object from still getting checkpoint and retry events.
	/// </summary>
	void OnDisable() {
		EventManager.StopListening ("Checkpoint", ShowTutorial);
		EventManager.StopListening ("Retry", ResetCounter);
	}
}
