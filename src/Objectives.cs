/*
 * Restores and records which of the current level's objectives are done, and builds localized text
 * for them. Start waits one frame, then reads one PlayerPrefs flag per objective and marks each
 * saved one done and animates its star. The flags use the key scheme that SetObjectiveStatus
 * writes, so that method only works once Start has set levelName. The other methods are lookups
 * over Level.Instance.level.objectives and the text for each objective.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Objectives : MonoBehaviour {

	public static Objectives Instance;
	string levelName;

	void Awake () {
		Instance = this;
	}

	IEnumerator Start () {
		yield return 0;
		if (enabled && Level.Instance.level.objectives != null && Level.Instance.level.objectives.Count != 0) {
			levelName = Level.Instance.level.name;
			// The level name must contain '-'; for example "Forest-3" gives the prefix
			// "ForestStar", and its second objective is stored under "ForestStar2".
			var breakIndex = levelName.IndexOf ("-");
			levelName = levelName.Substring (0, breakIndex) + "Star";
			for (var i = 0; i < Level.Instance.level.objectives.Count; i++) {
				if (PlayerPrefs.GetInt (levelName + (i + 1)) == 1) {
					Level.Instance.level.objectives [i].isDone = true;	
					InGameController.Instance.AnimateStar (i);
				}
			}
		}
	}

	/// <summary>
	/// Yields once per frame for frameCount frames; zero or a negative count ends at once.
	/// </summary>
	IEnumerator WaitFrame (int frameCount) {
		while (frameCount > 0) {
			frameCount--;
			yield return null;
		}
	}

	public void SetObjectiveStatus (int index) {
		PlayerPrefs.SetInt (levelName + (index + 1), 1);
		Level.Instance.level.objectives [index].isDone = true;
	}

	/// <summary>
	/// Returns the index of the first objective of that type, or -1 if there is none.
	/// </summary>
	public int GetObjectiveIndex (Level.ObjectiveType objectiveType) {
		for (var i = 0; i < Level.Instance.level.objectives.Count; i++) {
			if (Level.Instance.level.objectives [i].objectiveType == objectiveType) {
				return i;
			}
		}

		return -1;
	}

	public Level.ObjectiveType GetObjectiveType (int index) {
		return Level.Instance.level.objectives [index].objectiveType;
	}

	/// <summary>
	/// Expects objectivesText to have at least as many entries as there are objectives.
	/// </summary>
	public void UpdateObjectiveText () {
		if (Level.Instance.level.objectives != null) {
			for (int i = 0; i < Level.Instance.level.objectives.Count; i++) {
				Level.Instance.objectivesText [i].text = GetObjectiveText (Level.Instance.level.objectives [i].objectiveType,Level.Instance.level.objectives[i].timeToBeat);
			}
		}
	}

	public string GetObjectiveText (Level.ObjectiveType objectiveType, float timeToBeat) {
		string objectiveText = string.Empty;
		switch (objectiveType) {
			case Level.ObjectiveType.ReachFinish:
				objectiveText = Singleton<Localizatron>.Instance.Translate ("ReachFinish");
				break;
			case Level.ObjectiveType.BeatTime:
				objectiveText = Singleton<Localizatron>.Instance.Translate ("BeatTime") + " " + Timer.Instance.GetTimer(timeToBeat);
				break;
			case Level.ObjectiveType.CollectStars:
				// For this type, timeToBeat holds the number of stars to collect, shown as
				// "collected/total".
				objectiveText = Singleton<Localizatron>.Instance.Translate ("PickAllStars") + " " + InGameController.Instance.collectedStars +"/" + timeToBeat;
				break;
			case Level.ObjectiveType.FinishSafely:
				objectiveText = Singleton<Localizatron>.Instance.Translate ("DontFall") + " " + Singleton<Localizatron>.Instance.Translate ("Retries") + "(" + InGameController.Instance.retries + ")";
				break;
		}

		// Any type not handled above gives an empty string.
		return objectiveText;
	}
}
