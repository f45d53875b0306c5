/*
 * Plays music and sound effects through pooled AudioSources and sets mixer parameters. Music uses
 * two AudioSources: PlayMusic switches to the other slot, and the Blend coroutine crossfades the
 * two. Update starts a random new track shortly before the current one ends. Each effect clip gets
 * a pool of sources named after the clip; the play methods take a free source from the pool, while
 * the control and query methods act only on the pool's first source. Awake or SoundManagerInit
 * must build the slots and pools before anything is played.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

    public static SoundManager Instance;

    public AudioMixer masterMixer;
    public AudioMixerGroup musicMixerGroup;
    public AudioMixerGroup sfxMixerGroup;
    public AudioMixer engineMixer;

    [HideInInspector] public int currentSongSlot = 0;
    public float soundMinDistance = 50f;
    public float soundMaxDistance = 100f;
    public float musicBlendTime = 2f;
    public List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
    public List<AudioClip> music = new List<AudioClip>();
    [HideInInspector] public List<AudioSource> songSlots = new List<AudioSource>();

    public List<AudioClip> sfx = new List<AudioClip>();
    public List<PooledAudioSources> pooledAudioSources = new List<PooledAudioSources>();

    [HideInInspector] public int previousMusic = -1;

    void Awake() {
        Instance = this;

        // Rebuilds unless there are exactly two live slots; an old "music" child is destroyed
        // first, so no duplicate holder is left behind.
        if (songSlots.Count != 2 || songSlots[0] == null || songSlots[1] == null) {
            if (songSlots.Count >= 1) songSlots.Clear();
            if (transform.Find("music") != null) Destroy(transform.Find("music").gameObject);

            GameObject songs = new GameObject("music");
            songs.transform.SetParent(transform);

            for (int i = 0; i < 2; i++) {
                AudioSource source = songs.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.outputAudioMixerGroup = musicMixerGroup;

                songSlots.Add(source);
                if (music.Count > i)
                    source.clip = music[i];
            }
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns this object's own Transform, which the loop skips.
    /// DestroyImmediate removes the objects before SoundManagerInit creates replacements in the
    /// same call. songSlots is not cleared, so its entries become destroyed objects that compare
    /// equal to null, which makes the check in SoundManagerInit rebuild them.
    /// </summary>
    public void RemoveChildren() {
        Transform[] children = GetComponentsInChildren<Transform>();
        foreach (Transform child in children) {
            if (child == transform)
                continue;
            
            DestroyImmediate(child.gameObject);
        }

        pooledAudioSources.Clear();
    }

    public void SoundManagerInit() {
        RemoveChildren();

        // Music slots are rebuilt only when there is music to play.
        if (music.Count > 0) {
            if (songSlots.Count != 2 || songSlots[0] == null || songSlots[1] == null) {
                if (songSlots.Count >= 1) songSlots.Clear();

                GameObject songs = new GameObject("music");
                songs.transform.SetParent(transform);

                for (int i = 0; i < 2; i++) {
                    AudioSource source = songs.AddComponent<AudioSource>();
                    source.playOnAwake = false;
                    source.outputAudioMixerGroup = musicMixerGroup;

                    songSlots.Add(source);
                    if (music.Count > i)
                        source.clip = music[i];
                }
            }
        }

        //Take away empty SFX
        for (int i = 0; i < sfx.Count; i++) {
            // Stepping i back re-checks the element that RemoveAt moved into this index.
            if (sfx[i] == null) {
                sfx.RemoveAt(i);
                i--;
            }
        }

        //Create AudioSource & add it to pool
        for (int i = 0; i < sfx.Count; i++) {
            // Each clip starts with one source. The pool is keyed by the clip name, so when two
            // clips share a name GetSfxIndex only ever finds the first one.
            GameObject newObject = new GameObject("sfx-" + sfx[i].name);
            // FadeSFX later looks up this component on the pool's first source.
            newObject.AddComponent<SoundManagerCall>();

            AudioSource source = newObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = sfxMixerGroup;
            source.clip = sfx[i];
            source.minDistance = soundMinDistance;
            source.maxDistance = soundMaxDistance;
            pooledAudioSources.Add(new PooledAudioSources(sfx[i].name, source));

            newObject.transform.SetParent(transform);
        }
    }

    void Update() {
        if (music.Count > 0) {
            // Example: with a 120 s clip and musicBlendTime 2, the next random track starts once
            // playback passes 118 s. After the switch, currentSongSlot points to the new clip's
            // slot, so this does not fire again. Assumes both slots exist and the current one has
            // a clip.
            if (songSlots[currentSongSlot].time > songSlots[currentSongSlot].clip.length - musicBlendTime)
                PlayMusic("wtf");
        }
    }

    /// <summary>
    /// The value "wtf" means "pick a random track"; any other value must match a clip name exactly.
    /// </summary>
    public void PlayMusic(string mus = "wtf", bool blend = true) {
        if (music.Count < 1) return;
        if (mus != "wtf" && !music.Exists(clip => clip.name == mus)) {
            Debug.Log("SoundManager ERROR : There's no such sound. Check the name of the sound!");
            return;
        }

        // Switching slots before assigning the clip lets the old slot keep playing while Blend
        // fades it out.
        currentSongSlot = currentSongSlot == 0 ? 1 : 0;

        if (mus != "wtf") {
            // Every clip with a matching name is assigned and played in turn, so with duplicate
            // names the last match is the one that keeps playing.
            for (int i = 0; i < music.Count; i++) {
                if (music[i].name == mus) {
                    if (blend)
                        StartCoroutine(Blend(musicBlendTime));
                    
                    songSlots[currentSongSlot].clip = music[i];
                    songSlots[currentSongSlot].Play();
                    
                }
            }
        } else {
            if (blend)
                StartCoroutine(Blend(musicBlendTime));
            
            int m = UnityEngine.Random.Range(0, music.Count);
            // Avoids repeating the last track; a single clip repeats.
            while (m == previousMusic && music.Count > 1)
                m = UnityEngine.Random.Range(0, music.Count);
            
            songSlots[currentSongSlot].clip = music[m];
            songSlots[currentSongSlot].Play();
            previousMusic = m;
        }

        // Logs when the chosen slot has not started playing.
        if (!songSlots[currentSongSlot].isPlaying) {
            Debug.Log("SoundManager ERROR : There's no such sound. Check the name of the sound!");
        }
    }

    /// <summary>
    /// Fades the current slot in and the other out, straight through from 0 to 1. Example: with
    /// musicBlendTime 2 and 1.5 s left, the new slot is at 0.25 and the old at 0.75. The volumes
    /// are set exactly to 1 and 0 at the end, because the last frame's step can fall short.
    /// </summary>
    IEnumerator Blend(float blendTime) {
        while (blendTime > 0) {
            float up = Mathf.Clamp01(1 - blendTime / musicBlendTime);
            float down = Mathf.Clamp01(blendTime / musicBlendTime);
            if (currentSongSlot == 0) {
                songSlots[0].volume = up;
                songSlots[1].volume = down;
            } else {
                songSlots[0].volume = down;
                songSlots[1].volume = up;
            }
            blendTime -= Time.deltaTime;
            yield return null;
        }

        if (currentSongSlot == 0) {
            songSlots[0].volume = 1f;
            songSlots[1].volume = 0f;
        } else {
            songSlots[0].volume = 0f;
            songSlots[1].volume = 1f;
        }
    }

    /// <summary>
    /// Only ever moves playback forward; an earlier time is ignored.
    /// </summary>
    public void SetSongTime(float time) {
        if (!songSlots[currentSongSlot].isPlaying)
            songSlots[currentSongSlot].Play();
        
        if (songSlots[currentSongSlot].time < time)
            songSlots[currentSongSlot].time = time;
    }

    [Serializable]
    public class PooledAudioSources {
        public string name;
        public List<AudioSource> aSources = new List<AudioSource>();

        public PooledAudioSources(string n, AudioSource a) {
            name = n;
            aSources.Add(a);
        }

        /// <summary>
        /// Picks the first idle source, else the last that has played more than 0.05 s, so a sound is
        /// only cut off once it has started. With none free it adds sources up to 5 in total, after
        /// that reuses index 0.
        /// </summary>
        public int GetFreeAudioSource() {
            int freeSource = -1;
            for (int i = 0; i < aSources.Count; i++) {
                if (aSources[i] == null) {
                    // Removing here skips the next element for this pass; a source created later
                    // has no distance settings until PlaySfx sets them.
                    aSources.RemoveAt(i);
                    continue;
                }

                if (!aSources[i].isPlaying) {
                    freeSource = i;
                    break;
                } else if (aSources[i].time > 0.05f) {
                    freeSource = i;
                    continue;
                }
            }

            if (freeSource == -1) {
                if (aSources.Count < 5) {
                    string objName = "sfx-" + name;
                    // The new object has no parent; PlaySfx and PlaySfxAtPosition attach it to a
                    // transform on first use. Unlike the first source, it has no SoundManagerCall
                    // component.
                    GameObject newObj = new GameObject(objName);
                    AudioSource newSource = newObj.AddComponent<AudioSource>();
                    // Assumes aSources[0] still exists to copy the clip and mixer group from.
                    newSource.clip = aSources[0].clip;
                    newSource.outputAudioMixerGroup = aSources[0].outputAudioMixerGroup;
                    aSources.Add(newSource);
                    freeSource = aSources.Count - 1;
                } else
                    freeSource = 0;
            }

            return freeSource;
        }
    }

    /// <summary>
    /// Linear search that returns the first pool with this name; on a miss it logs and returns -1,
    /// which every caller checks.
    /// </summary>
    private int GetSfxIndex(string sfxName) {
        for (int i = 0; i < pooledAudioSources.Count; i++) {
            if (pooledAudioSources[i].name == sfxName) {
                return i;
            }
        }

        Debug.Log("SoundManager ERROR : There's no such sound. Check the name of the sound! Sound: " + sfxName);
        return -1;
    }

    /// <summary>
    /// Plays the effect as 2D by default (spatialBlend 0). The distances are rewritten only when
    /// minDistance differs from the manager's setting.
    /// </summary>
    public void PlaySfx(string sfxName, float volume = 1f, float pitch = 1f, float spatialBlend = 0f, bool loop = false) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        int freeAudioSource = pooledAudioSources[index].GetFreeAudioSource();

        // Sources created by GetFreeAudioSource start with no parent; this puts them under the
        // manager.
        if (pooledAudioSources[index].aSources[freeAudioSource].transform.parent == null)
            pooledAudioSources[index].aSources[freeAudioSource].transform.SetParent(transform);

        if (pooledAudioSources[index].aSources[freeAudioSource].minDistance != soundMinDistance) {
            pooledAudioSources[index].aSources[freeAudioSource].minDistance = soundMinDistance;
            pooledAudioSources[index].aSources[freeAudioSource].maxDistance = soundMaxDistance;
        }

        pooledAudioSources[index].aSources[freeAudioSource].volume = volume;
        pooledAudioSources[index].aSources[freeAudioSource].pitch = pitch;
        pooledAudioSources[index].aSources[freeAudioSource].loop = loop;
        pooledAudioSources[index].aSources[freeAudioSource].spatialBlend = spatialBlend;
        pooledAudioSources[index].aSources[freeAudioSource].Play();
    }

    /// <summary>
    /// With local true, pos is an offset from the source's parent; otherwise it is a world
    /// position. The default spatialBlend of 1 makes the sound fully 3D.
    /// </summary>
    public void PlaySfxAtPosition(string sfxName, Vector3 pos, Transform parent = null, bool local = false, float volume = 1f, bool loop = false, float time = 0f, float pitch = 1f, bool instance = false, float spatialBlend = 1f) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        int freeAudioSource = pooledAudioSources[index].GetFreeAudioSource();

        if (pooledAudioSources[index].aSources[freeAudioSource].minDistance != soundMinDistance) {
            pooledAudioSources[index].aSources[freeAudioSource].minDistance = soundMinDistance;
            pooledAudioSources[index].aSources[freeAudioSource].maxDistance = soundMaxDistance;
        }

        // The source is only moved when a parent is given. Without one, it keeps whatever parent
        // an earlier call gave it, and is put under the manager only when it has none.
        if (parent != null && pooledAudioSources[index].aSources[freeAudioSource].transform.parent != parent) {
            pooledAudioSources[index].aSources[freeAudioSource].transform.SetParent(parent);
        } else if (pooledAudioSources[index].aSources[freeAudioSource].transform.parent == null) {
            pooledAudioSources[index].aSources[freeAudioSource].transform.SetParent(transform);
        }

        if (local == false) {
            if (pooledAudioSources[index].aSources[freeAudioSource].transform.position != pos)
                pooledAudioSources[index].aSources[freeAudioSource].transform.position = pos;
        } else {
            if (pooledAudioSources[index].aSources[freeAudioSource].transform.localPosition != pos)
                pooledAudioSources[index].aSources[freeAudioSource].transform.localPosition = pos;
        }

        if (loop || (instance && pooledAudioSources[index].aSources[freeAudioSource].transform.parent == parent)) {
            if (local == false) {
                if (pooledAudioSources[index].aSources[freeAudioSource].transform.position != pos)
                    pooledAudioSources[index].aSources[freeAudioSource].transform.position = pos;
            } else {
                if (pooledAudioSources[index].aSources[freeAudioSource].transform.localPosition != pos)
                    pooledAudioSources[index].aSources[freeAudioSource].transform.localPosition = pos;
            }
        }

        pooledAudioSources[index].aSources[freeAudioSource].volume = volume;
        pooledAudioSources[index].aSources[freeAudioSource].pitch = pitch;
        pooledAudioSources[index].aSources[freeAudioSource].loop = loop;
        pooledAudioSources[index].aSources[freeAudioSource].spatialBlend = spatialBlend;
        pooledAudioSources[index].aSources[freeAudioSource].Play();
    }

    /// <summary>
    /// Needs the SoundManagerCall component that SoundManagerInit adds to the pool's first source.
    /// Does nothing unless that source is playing.
    /// </summary>
    public void FadeSFX(string sfxName, float fadeTime = 1f, float fadeValue = 1f) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        if (pooledAudioSources[index].aSources[0].isPlaying) {
            SoundManagerCall soundManagerCall = pooledAudioSources[index].aSources[0].gameObject.transform.GetComponent<SoundManagerCall>();
            soundManagerCall.Fade(pooledAudioSources[index].aSources[0], fadeTime, fadeValue);
        }
    }

    public void VolumeSfx(string sfxName, float volume) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        // Like the other control methods, this changes only aSources[0]; other pooled copies of
        // the clip keep playing unchanged.
        if (pooledAudioSources[index].aSources[0].isPlaying) {
            pooledAudioSources[index].aSources[0].volume = volume;
        }
    }

    public void TimeSfx(string sfxName, float time) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        if (pooledAudioSources[index].aSources[0].isPlaying) {

            pooledAudioSources[index].aSources[0].time = time;
        }
    }

    public void PitchSfx(string sfxName, float pitch) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        if (pooledAudioSources[index].aSources[0].isPlaying) {

            pooledAudioSources[index].aSources[0].pitch = pitch;
        }
    }

    public float GetSfxLength(string sfxName) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return 0f;
        }

        // Returns 0 rather than the clip length when the first source is idle.
        if (pooledAudioSources[index].aSources[0].isPlaying)
            return pooledAudioSources[index].aSources[0].clip.length;

        return 0f;
    }

    /// <summary>
    /// Applied whether or not the source is playing.
    /// </summary>
    public void SetSfx(string sfxName, float volume, float time, float pitch) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        pooledAudioSources[index].aSources[0].volume = volume;
        pooledAudioSources[index].aSources[0].time = time;
        pooledAudioSources[index].aSources[0].pitch = pitch;
    }

    /// <summary>
    /// Returns 1 both for an unknown name and for an idle source, so callers cannot tell these
    /// apart from a real volume of 1.
    /// </summary>
    public float GetSfxVolume(string sfxName) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return 1f;
        }

        if (pooledAudioSources[index].aSources[0].isPlaying) {
            return pooledAudioSources[index].aSources[0].volume;
        } else
            Debug.Log("Couldn't find " + sfxName + " volume");

        return 1f;
    }

    public float GetSfxTime(string sfxName) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return 1f;
        }

        if (pooledAudioSources[index].aSources[0].isPlaying) {
            return pooledAudioSources[index].aSources[0].time;
        } else
            Debug.Log("Couldn't find " + sfxName + " time");

        return 1f;
    }

    public void StopSfx(string sfxName) {
        int index = GetSfxIndex(sfxName);
        if (index == -1) {
            return;
        }

        if (pooledAudioSources[index].aSources[0].isPlaying) {
            pooledAudioSources[index].aSources[0].Stop();
        }
    }

    /// <summary>
    /// Transitions to the first snapshot with that name over `time` seconds; logs when there is
    /// none.
    /// </summary>
    public void ChangeSnapshot(string name, float time = 1f) {
        foreach (AudioMixerSnapshot snapshot in snapshots) {
            if (snapshot.name == name) {
                snapshot.TransitionTo(time);
                return;
            }
        }

        Debug.Log("There's no snapshot called : " + name);

    }

    public void SetMusicVolume(float volume) {
        // Sets the mixer's exposed parameter with this name directly, with no clamping.
        masterMixer.SetFloat("musicVol", volume);
    }

    public void SetSfxVolume(float volume) {
        masterMixer.SetFloat("sfxVol", volume);
    }
    
    public void SetSfxPitch(float pitch) {
        masterMixer.SetFloat("sfxPitch", pitch);
    }

    /// <summary>
    /// Mutes only when the value is exactly 0. Any other level, such as -10 from SetMusicVolume, is
    /// reset to 0 instead of muted.
    /// </summary>
    public void ToggleMusicVolume() {
        float vol = 0f;
        masterMixer.GetFloat("musicVol", out vol);
        if (vol == 0) {
            masterMixer.SetFloat("musicVol", -80f);
        } else
            masterMixer.SetFloat("musicVol", 0f);

    }

    /// <summary>
    /// The engine mixer follows the same state, but only sfxVol decides which way the toggle goes.
    /// </summary>
    public void ToggleSfxVolume() {
        float vol = 0f;
        masterMixer.GetFloat("sfxVol", out vol);
        if (vol == 0) {
            masterMixer.SetFloat("sfxVol", -80f);
            engineMixer.SetFloat("EngineVol", -80f);
        } else { 
            masterMixer.SetFloat("sfxVol", 0f);
            engineMixer.SetFloat("EngineVol", 0f);
        }
    }
}
