/*
 * Keeps one audio player alive across scene loads: the first instance becomes the static instance,
 * and any later copy destroys itself. Clips are found by name in Clip_Database. Music plays on
 * BGM_Source at volume 0.7 and effects play as one-shots on SFX_Source. Nothing plays unless the
 * saved SoundState preference is exactly the string "true". StopBGM stores its fade in Fader, and
 * both music methods stop that fade before playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio_Mgt : MonoBehaviour {

    [HideInInspector]
    public static Audio_Mgt instance;
    public AudioSource BGM_Source;
    public AudioSource SFX_Source;
    [Header("Object Reference")]
    public List<AudioClip> Clip_Database = new List<AudioClip>();
    Coroutine Fader;

    void Awake() {
        // Null entries are removed first so the name lookups below never read .name on a missing
        // clip.
        Clip_Database.RemoveAll((C) => C == null);
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this) {
            Destroy(gameObject);
        }
    }

    void Update() {

    }

    public void PlayBGM(string BGM_Name) {
        if(PlayerPrefs.GetString("SoundState") == "true")
        {
            // A running fade is stopped so it cannot stop the track started next, and the volume
            // it lowered comes back.
            if (Fader != null)
            {
                StopCoroutine(Fader);
                BGM_Source.volume = 0.7f;
            }

            // Asking for the track already playing does not restart it.
            if (BGM_Source.clip == null || BGM_Source.clip.name != BGM_Name || !BGM_Source.isPlaying)
            {
                // Find returns the first clip whose name matches, so when names are duplicated the
                // earlier list entry wins.
                BGM_Source.clip = Clip_Database.Find((C) => C.name == BGM_Name);
                BGM_Source.volume = 0.7f;
                BGM_Source.Play();
            }
        }
    }

    /// <summary>
    /// Unlike PlayBGM, this restarts the named track from the beginning even when it is already
    /// playing.
    /// </summary>
    public void ForcePlayBgm(string BGM_Name) {
        if (PlayerPrefs.GetString("SoundState") == "true")
        {
            if (Fader != null)
                StopCoroutine(Fader);
            BGM_Source.clip = Clip_Database.Find((C) => C.name == BGM_Name);
            BGM_Source.volume = 0.7f;
            BGM_Source.Play();
        }
    }

    public void StopBGM() {
        Fader = StartCoroutine(FadeOutBGM());
    }

    IEnumerator FadeOutBGM() {
        // Each step lowers the volume by the frame's deltaTime, which is about one unit per
        // second, so a volume of 0.7 reaches zero in roughly 0.7 s before the source stops.
        while (BGM_Source.volume > 0)
        {
            BGM_Source.volume -= Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);
        }
        BGM_Source.Stop();
    }

    public void PlaySFX(string SFX_Name) {
        if (PlayerPrefs.GetString("SoundState") == "true") {
            SFX_Source.PlayOneShot(Clip_Database.Find((C) => C.name == SFX_Name));
        }
    }

}
