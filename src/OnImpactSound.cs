using UnityEngine;

/// <summary>
/// Plays a sound where this object is hit hard enough. Breakable turns it off while it plays its
/// own crack and break sounds.
/// </summary>
public class OnImpactSound : MonoBehaviour {

	public string sound;
	public float minImpact = 1f;

	void OnCollisionEnter(Collision col) {
		// Collision messages reach disabled components too.
		if (!enabled || string.IsNullOrEmpty(sound))
			return;

		if (col.relativeVelocity.magnitude < minImpact)
			return;

		SoundManager.Instance.PlaySfxAtPosition(sound, transform.position);
	}
}
