/*
 * Marks a checkpoint that fires once when a collider on one of the chosen layers stays inside its
 * trigger during play. On a pass it plays a sound and the pass animation, reports its transform to
 * InGameController.Instance.Checkpoint, and broadcasts "Checkpoint" through EventManager. Each
 * "ToggleGameState" broadcast shows the trigger mesh in Editor state, hides it in Game state, and
 * re-arms a passed checkpoint with the reset animation.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
    Animator animator;
    public string sound;
    public LayerMask layerMask;

    private MeshRenderer triggerMesh;

    private bool passed = false;

    private void Start()
    {
        triggerMesh = GetComponentInChildren<MeshRenderer>();

        animator = GetComponentInChildren<Animator>();
        ToggleTriggerVisibility();
    }

    private void OnTriggerStay(Collider col)
    {
        // The layer test shifts 1 by the collider's layer and masks it, so an object on layer 8
        // gives 256 and passes only if bit 8 is set in layerMask. The rest blocks a pass while
        // dead, frozen, in Editor state, or while an enabled LevelEditor is not testing gravity.
        if (!passed && (layerMask.value & 1 << col.gameObject.layer) > 0 && !InGameController.Instance.dead && !InGameController.Instance.freezed && 
            InGameController.Instance.gameState != InGameController.GameState.Editor && !(LevelEditor.Instance != null && LevelEditor.Instance.enabled && !LevelEditor.Instance.testingGravity))
        {
            SoundManager.Instance.PlaySfxAtPosition(sound, this.transform.position, null, false, 1f, false, 0f, 1f, false, 1f);
            animator.Play("CheckpointPass");
            InGameController.Instance.Checkpoint(this.transform);

            // Set after the calls so later OnTriggerStay frames fail the guard until
            // ToggleTriggerVisibility clears it.
            passed = true;

			EventManager.TriggerEvent("Checkpoint");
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

        // Any game-state toggle, not only a switch to Editor, re-arms a passed checkpoint so it
        // can fire again.
        if(passed)
        {
            passed = false;
            animator.Play("CheckpointReset");
        }
    }
}
