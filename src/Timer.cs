/*
 * Runs a stopwatch and shows it on every Text in timerText as minutes:seconds:centiseconds.
 * StartTimer runs the UpdateTimer coroutine, which continues from the current `time`, so StopTimer
 * followed by StartTimer resumes the count. ResetTimer sets it back to zero and is also called in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Timer : MonoBehaviour {
  
    public static Timer Instance;
    public Text[] timerText;
    public float time;
    Coroutine timerCoroutine;

    void Awake () {
        Instance = this;
        ResetTimer();
    }

    public void StartTimer () {
        timerCoroutine = StartCoroutine ("UpdateTimer");
    }

    public void StopTimer () {
        if (timerCoroutine != null)
            StopCoroutine (timerCoroutine);
    }

    public void ResetTimer () {
        time = 0;
        foreach (var text in timerText) {
            text.text = "00:00:00";
        }
    }

    /// <summary>
    /// Example: 75.25 gives minutes 1, seconds 15 and centiseconds 25, shown as "01:15:25".
    /// </summary>
    public string GetTimer (float time) {
        int minutes = (int)(time / 60f);
        int secondes = (int)(time % 60f);
        int centiSeconds = (int)((time * 100f) % 100f);

        return string.Format ("{0:00}:{1:00}:{2:00}", minutes, secondes, centiSeconds);
    }

    public IEnumerator UpdateTimer () {
        float startTime = Time.time;
        if (time != 0) {
            // Moves the start time back so the count continues from the saved value; for example,
            // with time 10 at Time.time 50 the start becomes 40.
            startTime = Time.time - time;
        }
        while (true) {
            time = Time.time - startTime;
            foreach (var t in timerText) {
                t.text = GetTimer (time);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Same format as GetTimer, but callable without an instance.
    /// </summary>
    public static string GetTimerPublic(float time) {
        int minutes = (int)(time / 60f);
        int secondes = (int)(time % 60f);
        int centiSeconds = (int)((time * 100f) % 100f);

        return string.Format ("{0:00}:{1:00}:{2:00}", minutes, secondes, centiSeconds);
    }
}
