/*
 * A trigger zone that applies its zoomSettings to CameraFollow once, the first time a collider on
 * a layer in layerMask stays inside during unfrozen play while the player is alive. The passed
 * flag holds that one-shot state, and both "RebuildLevel" and "ToggleGameState" clear it so the
 * zone can fire again. Its trigger and sign meshes are visible only in the Editor state.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraZoomArea : MonoBehaviour {

	public ZoomSettings zoomSettings;

	/// <summary>
	/// True once the zone has fired; it blocks repeat zooms until it is cleared.
	/// </summary>
	private bool passed;

    public LayerMask layerMask;

    public MeshRenderer triggerMesh;
    public MeshRenderer signMesh;

	[System.Serializable]
	public class ZoomSettings{
		public float time;
		public float FOV;
		public float camDistance;
	}

	public CameraZoomArea(){

	}

    void Start ()
    {
        ToggleTriggerVisibility();
    }

	void OnTriggerStay(Collider col){

        // Any one of these skips the zoom: already fired, layer outside layerMask, dead player,
        // frozen play, Editor state, or the level editor enabled without gravity testing.
        if (passed 
            || (~layerMask.value & (1 << col.gameObject.layer)) > 0 
             || InGameController.Instance.dead 
               || InGameController.Instance.freezed 
                || InGameController.Instance.gameState == InGameController.GameState.Editor 
                  || LevelEditor.Instance != null && LevelEditor.Instance.enabled && !LevelEditor.Instance.testingGravity)
        {
            return;
        }
        
		passed = true;
		CameraFollow.Instance.SetZoom (zoomSettings.time, zoomSettings.FOV, zoomSettings.camDistance);
	}

    void OnEnable()
    {
        if (!this.enabled) return;

        EventManager.StartListening("ToggleGameState", ToggleTriggerVisibility);
        EventManager.StartListening("RebuildLevel", ResetTrigger);
    }

    void OnDisable()
    {
        EventManager.StopListening("ToggleGameState", ToggleTriggerVisibility);
        EventManager.StopListening("RebuildLevel", ResetTrigger);
    }

    /// <summary>
    /// Runs at Start and on every game-state change; states other than Editor and Game leave both
    /// meshes as they are.
    /// </summary>
    void ToggleTriggerVisibility()
    {
        // Passes if either mesh is set; each is toggled only when it is set.
        if (triggerMesh != null || signMesh != null)
        {
            if (InGameController.Instance.gameState == InGameController.GameState.Editor)
            {
                if (triggerMesh != null) triggerMesh.enabled = true;
                if (signMesh != null) signMesh.enabled = true;
            }
            else if (InGameController.Instance.gameState == InGameController.GameState.Game)
            {
                if (triggerMesh != null) triggerMesh.enabled = false;
                if (signMesh != null) signMesh.enabled = false;
            }
        }
        else
        {
            Debug.Log("There's no MeshRenderer component attached to: " + gameObject);
        }

        // A state change also re-arms the zone.
        if (passed)
        {
            passed = false;
        }
    }

    /// <summary>
    /// Re-arms the zone when the level is rebuilt.
    /// </summary>
    void ResetTrigger()
    {
        if (passed)
        {
            passed = false;
        }
    }
}
