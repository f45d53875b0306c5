/*
 * Hides this pickup and raises the "Boost" event when a non-trigger collider from layerMask stays
 * in its trigger, unless editing or frozen play.
 */
using UnityEngine;

public class Boost : MonoBehaviour
{
    public LayerMask layerMask;

    void OnTriggerStay(Collider col)
    {
        if (LevelEditor.Instance != null && LevelEditor.Instance.enabled && !LevelEditor.Instance.testingGravity || InGameController.Instance.freezed && InGameController.Instance.gameState == InGameController.GameState.Game)
        {
            return;
        }

        // A set bit in ~mask for the collider's layer means that layer is outside layerMask.
        if ((~layerMask.value & (1 << col.gameObject.layer)) > 0 || col.isTrigger)
        {
            return;
        }

        gameObject.SetActive(false);

        EventManager.TriggerEvent("Boost");
    }
}
