/*
 * Pushes rigidbodies inside its trigger along its own up axis every physics step. Trigger enter
 * and exit keep affectedColliders up to date. FixedUpdate removes stale entries and applies the
 * force once per distinct body, using affectedRigidbodies, which is rebuilt each step. It pauses
 * during editing without gravity testing and while the game is frozen; the trigger mesh is shown
 * only in editor state.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindArea : MonoBehaviour {

	public LayerMask layerMask;
	public float force = 10f;

	public List<Rigidbody> affectedRigidbodies = new List<Rigidbody>();
	public List<Collider> affectedColliders = new List<Collider>();

	MeshRenderer triggerMesh;
	
	
	void Awake(){
		triggerMesh = GetComponentInChildren<MeshRenderer> ();
		
	}
	void Start () {
		ToggleTriggerVisibility ();
	}

	void OnTriggerEnter(Collider col){
		if(!affectedColliders.Contains(col))
			if(col.attachedRigidbody != null)
				affectedColliders.Add(col);
	}
	void OnTriggerExit(Collider col){
		if(affectedColliders.Contains(col))
			affectedColliders.Remove(col);
	}
	
	void FixedUpdate () {
		if ((LevelEditor.Instance != null) && (LevelEditor.Instance.enabled) && (!LevelEditor.Instance.testingGravity))
			return;
		
		if (InGameController.Instance == null)
			return;
		
		if ((InGameController.Instance.freezed) && (InGameController.Instance.gameState == InGameController.GameState.Game))
			return;
		
		if ((affectedColliders == null) || (affectedColliders.Count == 0))
			return;

		if (affectedRigidbodies.Count > 0)
			affectedRigidbodies.Clear ();

		for (int i = 0; i < affectedColliders.Count; i++) {
			// Removes destroyed, disabled, inactive or kinematic entries. The i-- keeps the loop
			// on the element that shifts into the freed index.
			if((affectedColliders[i] == null) || !affectedColliders[i].enabled || !affectedColliders[i].gameObject.activeInHierarchy || (affectedColliders[i].attachedRigidbody != null && affectedColliders[i].attachedRigidbody.isKinematic))
				affectedColliders.RemoveAt(i--);
			else{
				if(affectedColliders[i].attachedRigidbody == null)
					continue;
				// A body with several colliders inside is pushed only once; for example, two
				// colliders on one body lead to a single AddForce.
				if(!affectedRigidbodies.Contains(affectedColliders[i].attachedRigidbody)){
					affectedRigidbodies.Add(affectedColliders[i].attachedRigidbody);
					// Acceleration mode ignores mass, so every body gains the same acceleration:
					// 10 units per second squared by default.
					affectedColliders[i].attachedRigidbody.AddForce(transform.up * force, ForceMode.Acceleration);
				}

			}
		}
		
		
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
