/*
 * A trigger zone that raises "Ragdoll" while a solid collider on a layerMask layer stays inside
 * it. It does nothing during editing without gravity testing, while the game is frozen, or once
 * the player is dead. Its mesh is visible in editor state and hidden in game state; this is
 * applied at Start and on each "ToggleGameState".
 */
using UnityEngine;

public class JumpOff : MonoBehaviour {


	public LayerMask layerMask;

	MeshRenderer triggerMesh;


	void Awake(){
		triggerMesh = GetComponentInChildren<MeshRenderer> ();

	}
	void Start () {
		ToggleTriggerVisibility ();

	}

	void OnTriggerStay(Collider col){
		// Editing without gravity testing means nothing is simulated, so the zone stays inactive.
		if ((LevelEditor.Instance != null) && (LevelEditor.Instance.enabled) && (!LevelEditor.Instance.testingGravity))
			return;
		if ((InGameController.Instance.freezed) && (InGameController.Instance.gameState == InGameController.GameState.Game))
			return;
		
		if ((layerMask.value & 1 << col.gameObject.layer) == 0)
			return;
		// OnTriggerStay runs every physics step, so the event repeats for as long as a qualifying
		// collider stays inside.
		if (col.isTrigger || InGameController.Instance.dead)
			return;
		
		EventManager.TriggerEvent ("Ragdoll");
		
	}


	void OnEnable () {
		if (!this.enabled)
			return;
		
		EventManager.StartListening ("ToggleGameState", ToggleTriggerVisibility);
	}
	void OnDisable () {
		EventManager.StopListening ("ToggleGameState", ToggleTriggerVisibility);
	}

	/// <summary>
	/// Any state other than Editor or Game leaves the mesh as it is.
	/// </summary>
	void ToggleTriggerVisibility(){
		if (triggerMesh != null) {
			if (InGameController.Instance.gameState == InGameController.GameState.Editor)
				triggerMesh.enabled = true;
			else if (InGameController.Instance.gameState == InGameController.GameState.Game)
				triggerMesh.enabled = false;
		}
		else
			Debug.Log ("There's no MeshRenderer component attached to: " + gameObject);
	}
}
