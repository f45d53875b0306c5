/*
 * Gives a GameObject simple hooks into SoundManager and fades one AudioSource at a time.
 * PlaySfxAtPosition plays the effect parented to this object with a local offset of zero, so it
 * follows the object. Fade cancels any running fade before starting a new one, so at most one fade
 * runs per component.
 */
using UnityEngine;
using System.Collections;

public class SoundManagerCall : MonoBehaviour {

    IEnumerator fadeCoroutine;

    public void PlaySfx(string sfx) {
        SoundManager.Instance.PlaySfx(sfx);
    }

    public void PlaySfxAtPosition(string sfx) {
        SoundManager.Instance.PlaySfxAtPosition(sfx, Vector3.zero, transform, true);
    }

    public void Stop() {
        // Does nothing if no fade has ever been started.
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
    }

    public void Fade(AudioSource audio, float fadeTime = 1f, float fadeTo = 1f) {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);

        fadeCoroutine = FadeAudio(audio, fadeTime, fadeTo);
        StartCoroutine(fadeCoroutine);
    }

    /// <summary>
    /// Moves the volume straight toward fadeTo. Example: from 0.2 to 1 over 1 s, it is 0.6 halfway
    /// through. A time of zero or less skips the loop and sets fadeTo at once.
    /// </summary>
    IEnumerator FadeAudio(AudioSource audio, float time, float fadeTo) {
        float fadeTime = time;
        float volume = audio.volume;
        float difference = fadeTo - volume;

        while (time > 0) {
            audio.volume = volume + difference * (1 - time / fadeTime);
            time -= Time.deltaTime;
            yield return null;
        }

        audio.volume = fadeTo;
    }
}
