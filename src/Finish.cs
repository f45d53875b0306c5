/*
 * Marks the finish line, firing once when a collider on one of the chosen layers stays inside its
 * trigger during play. On a pass it broadcasts "Checkpoint", plays a sound and the pass animation,
 * then calls InGameController.Instance.Finish. Like Checkpoint, it listens for "ToggleGameState"
 * to show its trigger mesh in Editor state, hide it in Game state, and re-arm itself with the
 * reset animation.
 */
using UnityEngine;

public class Finish : MonoBehaviour {
    Animator animator;
    public string sound;
    public LayerMask layerMask;

    private MeshRenderer triggerMesh;

    private bool passed = false;

	/// <summary>
	/// Caching in Awake sets the references before OnEnable subscribes, so a toggle broadcast that
	/// arrives before Start still finds the mesh and animator.
	/// </summary>
	private void Awake()
	{
        animator = GetComponentInChildren<Animator>();
        triggerMesh = GetComponentInChildren<MeshRenderer>();
    }

	private void Start()
    {
        ToggleTriggerVisibility();
    }

    private void OnTriggerStay(Collider col)
    {
        // The layer test shifts 1 by the collider's layer, so layer 8 gives 256 and passes only if
        // bit 8 is set in layerMask. A pass is also blocked while dead, frozen, in Editor state,
        // or while an enabled LevelEditor is not testing gravity.
        if (!passed && (layerMask.value & 1 << col.gameObject.layer) > 0 && !InGameController.Instance.dead && !InGameController.Instance.freezed && 
            InGameController.Instance.gameState != InGameController.GameState.Editor && !(LevelEditor.Instance != null && LevelEditor.Instance.enabled && !LevelEditor.Instance.testingGravity))
        {
			// Here the "Checkpoint" event goes out before the sound and before the finish is
			// reported.
			EventManager.TriggerEvent("Checkpoint");
			SoundManager.Instance.PlaySfxAtPosition(sound, this.transform.position, null, false, 1f, false, 0f, 1f, false, 1f);

            animator.Play("CheckpointPass");

            InGameController.Instance.Finish();

            // Prevents repeat finishes on later OnTriggerStay frames until a game-state toggle
            // clears it.
            passed = true;
        }
    }

    #region EventHandling
    void OnEnable()
    {
        if (!this.enabled)
            return;

        EventManager.StartListening("ToggleGameState", ToggleTriggerVisibility);
    }
    void OnDisable()
    {
        EventManager.StopListening("ToggleGameState", ToggleTriggerVisibility);
    }
    #endregion
    private void ToggleTriggerVisibility()
    {
        if (triggerMesh != null)
        {
            if (InGameController.Instance.gameState == InGameController.GameState.Editor)
            {
                triggerMesh.enabled = true;
            }
            else if (InGameController.Instance.gameState == InGameController.GameState.Game)
            {
                triggerMesh.enabled = false;
            }
        }
        else
        {
            Debug.Log("There's no MeshRenderer component attached to: " + gameObject);
        }

        // Every toggle re-arms a passed finish, whichever state it switches to.
        if (passed)
        {
            passed = false;
            animator.Play("CheckpointReset");
        }
    }
}
