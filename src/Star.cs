/*
 * A pickup that hides its collider, renderer and rotation when a solid collider on a layerMask
 * layer touches it during play, spawning particles and a sound. A collected star counts only at
 * the next "Checkpoint" event, which marks it saved and calls GetStar once. "ToCheckpoint" brings
 * back stars that were not saved. "ToggleGameState", and "RebuildLevel" while the editor is
 * enabled, reset it fully.
 */
using UnityEngine;

public class Star : MonoBehaviour {


	public LayerMask layerMask;
	public Transform starsParticles;

    public string sound;

	Collider coll;
	Renderer rend;
	ObjectRotate rotateScript;

	public bool saved;


	void Awake(){
		coll = GetComponent<Collider> ();
		rend = GetComponent<Renderer> ();
		rotateScript = GetComponent<ObjectRotate> ();
	}



	void OnTriggerStay(Collider col){
		if ((LevelEditor.Instance != null) && (LevelEditor.Instance.enabled) && (!LevelEditor.Instance.testingGravity))
			return;
		if ((InGameController.Instance.freezed) && (InGameController.Instance.gameState == InGameController.GameState.Game))
			return;
		
		if ((layerMask.value & 1 << col.gameObject.layer) == 0)
			return;
		if (col.isTrigger || InGameController.Instance.dead)
			return;
		

		// Turning off the collider stops further trigger calls, so a star is collected only once
		// until it is reset.
		coll.enabled = false;
		rend.enabled = false;
		rotateScript.enabled = false;
		if (starsParticles != null)
			Instantiate (starsParticles, transform.position, Quaternion.identity);
        SoundManager.Instance.PlaySfxAtPosition(sound, transform.position);
	

	}

	void OnEnable () {
		if (!this.enabled)
			return;
		
		EventManager.StartListening ("ToggleGameState", ResetStar);
		EventManager.StartListening ("ToCheckpoint", ResetStarNotSaved);
		EventManager.StartListening ("Checkpoint", ApplyStar);
		EventManager.StartListening ("RebuildLevel", ResetStarEditor);
	}
	void OnDisable () {
		EventManager.StopListening ("ToggleGameState", ResetStar);
		EventManager.StopListening ("ToCheckpoint", ResetStarNotSaved);
		EventManager.StopListening ("Checkpoint", ApplyStar);
		EventManager.StopListening ("RebuildLevel", ResetStarEditor);
	}

	void ApplyStar () {
		// A star counts as collected when all three components are off; the saved flag stops it
		// from being counted again at later checkpoints.
		if (!coll.enabled && !rend.enabled && !rotateScript.enabled && !saved) {
			saved = true;
			InGameController.Instance.GetStar ();
		}
	}

	/// <summary>
	/// Returning to a checkpoint restores stars taken after it, while stars saved earlier stay
	/// collected.
	/// </summary>
	void ResetStarNotSaved(){
		if (!saved) {
			coll.enabled = true;
			rend.enabled = true;
			rotateScript.enabled = true;

		}
	}
	void ResetStar(){
			coll.enabled = true;
			rend.enabled = true;
			rotateScript.enabled = true;
			saved = false;
	}
	void ResetStarEditor(){
		if ((LevelEditor.Instance != null) && (LevelEditor.Instance.enabled)) {
			coll.enabled = true;
			rend.enabled = true;
			rotateScript.enabled = true;
			saved = false;
		}
	}

}
