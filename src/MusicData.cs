/*
 * Mixes layered game music, scratch effects and an ambient bed. Each frame Update ramps five layer
 * volumes toward the layer matching currentMusicLevel when musicMode is 2, writes them to exposed
 * mixer parameters in decibels, sets the master pitch, and ramps the scratch and ambient sources
 * by mode. Restart resets the layers and picks one of two clip sets, ChangeMusicLevel steps the
 * level and cues a scratch, and TranslateMusicPitch adds a pitch offset over time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MusicData : MonoBehaviour {

    public static MusicData INSTANCE;
    
    public AudioMixer mixer;
    public AudioSource scratchAmbientSource;
    public AudioSource scratchMusicSource;
	public AudioSource [] ambientMusicSource;
    public AudioClip[] winningScratch;
    public AudioClip[] losingScratch;
    public AudioClip[] randomScratch;
	public AudioSource realAmbientSource;
    public float realAmbientVolume = 0.5f;
    public float musicMasterVolume = 1f;

    /// <summary>
    /// Mode 0 fades the ambient source out, mode 1 plays random scratches, and mode 2 plays the
    /// layer chosen by currentMusicLevel.
    /// </summary>
    public int musicMode;
    public int currentMusicLevel = 3;

    #region volumes
    private float VeryLowVolume { get; set; }
    private float LowVolume { get; set; }
    private float MidVolume { get; set; }
    private float HighVolume { get; set; }
	private float VeryHighVolume { get; set; }
    private float MusicPitchMod { get; set; }
    #endregion


    void Awake()
    {
        // Set in Awake so other components can reach it from their Start; the last instance to
        // wake is the one kept.
        INSTANCE = this;
    }

	// Use this for initialization
	void Start () {
	    Restart(false);
        musicMasterVolume = GameData.SINGLETON.CurrentSave.musicMasterVolume;
	}

    public void Restart(bool playSource) {
        VeryLowVolume = LowVolume = MidVolume = HighVolume = VeryHighVolume = MusicPitchMod = 0;
        currentMusicLevel = 3;
        // The layers start at -80 dB, the same silent value that Update writes below 0.01.
        mixer.SetFloat("VeryLowVolume", -80);
        mixer.SetFloat("LowVolume", -80);
        mixer.SetFloat("MidVolume", -80);
        mixer.SetFloat("HighVolume", -80);
        mixer.SetFloat("VeryHighVolume", -80);
        // One coin flip picks music1 or music2 for every source, so both arrays must hold at least
        // as many clips as sources.
        bool randomized = (Random.Range(0f, 1f) >= 0.5f);
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].clip = (randomized) ? music1[i] : music2[i];
        }

        if (playSource) {
            foreach(AudioSource s in ambientMusicSource) {
                s.Stop();
                s.Play();
            }
        }
    }

    public void StopAmbientMusic() {
        Restart(false);
        foreach (AudioSource source in ambientMusicSource)
        {
            source.Stop();
        }
    }

    void Update()
    {

		float time = 1.0f;

        #region Volume
        // Each layer moves by 0.5 per second, so a full fade takes 2 seconds; outside mode 2 every
        // layer fades down.
        VeryLowVolume += ((musicMode != 2 || currentMusicLevel != 1) ? -1 : 1) * Time.deltaTime * time * 0.5f;
        LowVolume += ((musicMode != 2 || currentMusicLevel != 2) ? -1 : 1) * Time.deltaTime * time * 0.5f;
        MidVolume += ((musicMode != 2 || currentMusicLevel != 3) ? -1 : 1) * Time.deltaTime * time * 0.5f;
        HighVolume += ((musicMode != 2 || currentMusicLevel != 4) ? -1 : 1) * Time.deltaTime * time * 0.5f;
		VeryHighVolume += ((musicMode != 2 || currentMusicLevel != 5) ? -1 : 1) * Time.deltaTime * time * 0.5f;

        VeryLowVolume = (VeryLowVolume < 0) ? 0 : (VeryLowVolume > 1) ? 1 : VeryLowVolume;
        LowVolume = (LowVolume < 0) ? 0 : (LowVolume > 1) ? 1 : LowVolume;
        MidVolume = (MidVolume < 0) ? 0 : (MidVolume > 1) ? 1 : MidVolume;
        HighVolume = (HighVolume < 0) ? 0 : (HighVolume > 1) ? 1 : HighVolume;
		VeryHighVolume = (VeryHighVolume < 0) ? 0 : (VeryHighVolume > 1) ? 1 : VeryHighVolume;

        // Volumes map linearly onto -30 to 0 dB, so 0.5 gives -15 dB; below 0.01 the layer is set
        // to -80 dB.
        mixer.SetFloat("VeryLowVolume", (VeryLowVolume < 0.01f) ? -80 : VeryLowVolume * 30f - 30f);
        mixer.SetFloat("LowVolume", (LowVolume < 0.01f) ? -80 : LowVolume * 30f - 30f);
        mixer.SetFloat("MidVolume", (MidVolume < 0.01f) ? -80 : MidVolume * 30f - 30f);
        mixer.SetFloat("HighVolume", (HighVolume < 0.01f) ? -80 : HighVolume * 30f - 30f);
        mixer.SetFloat("VeryHighVolume", (VeryHighVolume < 0.01f) ? -80 : VeryHighVolume * 30f - 30f);
        // Level 5 gives a pitch of 1.1 and level 1 gives 0.9, plus any offset from
        // TranslateMusicPitch.
        mixer.SetFloat("MasterPitch", 1 + 0.05f * (currentMusicLevel - 3) + MusicPitchMod);

        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].volume = musicMasterVolume;
        }
        #endregion

        #region ScratchSounds
        // In mode 2 a new scratch is started only while the source is still fading out.
        if (musicMode == 1 || (musicMode == 2 && scratchAmbientSource.volume > 0.001f))
        {
            if (scratchAmbientSource.clip == null || !scratchAmbientSource.isPlaying)
            {
                scratchAmbientSource.clip = randomScratch[Random.Range(0, randomScratch.Length)];
                scratchAmbientSource.Play();
            }
        }
		// Volume rises in mode 1 and falls otherwise, at a quarter of musicMasterVolume per
		// second, and is capped at half of musicMasterVolume.
		scratchAmbientSource.volume += ((musicMode != 1) ? -1 : 1) * Time.deltaTime * 0.5f * (time / 2) * musicMasterVolume;
        scratchAmbientSource.volume = scratchAmbientSource.volume > musicMasterVolume * 0.5f ? musicMasterVolume * 0.5f : scratchAmbientSource.volume;
        #endregion
		
        #region AmbientSound
        // The ambient source reaches its cap of soundMasterVolume times realAmbientVolume in about
        // 2 seconds; this needs SoundsData.INSTANCE to exist.
        realAmbientSource.volume += (musicMode == 0 ? -1 : 1) * Time.deltaTime * realAmbientVolume * (time / 2) * SoundsData.INSTANCE.soundMasterVolume;
        realAmbientSource.volume = realAmbientSource.volume > SoundsData.INSTANCE.soundMasterVolume * realAmbientVolume ? SoundsData.INSTANCE.soundMasterVolume * realAmbientVolume : realAmbientSource.volume;
        #endregion
    }

    public void ChangeMusicLevel(bool increase) {
        int previous = currentMusicLevel;
        currentMusicLevel += increase ? 1 : -1;
        // The level is clamped to 1 through 5, and a scratch plays only if it actually changed, so
        // increasing at level 5 is silent.
        currentMusicLevel = currentMusicLevel >= 1 ? (currentMusicLevel <= 5 ? currentMusicLevel : 5) : 1;
        if (previous != currentMusicLevel) {
            if(increase)
                PlayWinningScratch(1f);
            else
                PlayLosingScratch();
        }
    }

    public void PlayWinningScratch(float pitch) {
        scratchMusicSource.clip = winningScratch[Random.Range(0,winningScratch.Length)];
        scratchMusicSource.volume = musicMasterVolume;
        scratchMusicSource.pitch = pitch;
        scratchMusicSource.Play();
    }

    public void PlayLosingScratch() {
        scratchMusicSource.clip = losingScratch[Random.Range(0, losingScratch.Length)];
        scratchMusicSource.volume = musicMasterVolume;
        scratchMusicSource.pitch = 1f;
        scratchMusicSource.Play();
    }

    public void ForceMusicTwoVolume(bool dependsOnMode) {
        // Snaps the layers to 0 or 1 with no ramp. With dependsOnMode true, every layer is 0
        // outside mode 2, and the mixer picks up the new values on the next Update.
        VeryLowVolume = ((dependsOnMode && musicMode != 2) || currentMusicLevel != 1) ? 0 : 1;
        LowVolume     = ((dependsOnMode && musicMode != 2) || currentMusicLevel != 2) ? 0 : 1;
        MidVolume     = ((dependsOnMode && musicMode != 2) || currentMusicLevel != 3) ? 0 : 1;
        HighVolume    = ((dependsOnMode && musicMode != 2) || currentMusicLevel != 4) ? 0 : 1;
        VeryHighVolume= ((dependsOnMode && musicMode != 2) || currentMusicLevel != 5) ? 0 : 1;
    }

    public void PlayEndSound() {
        scratchMusicSource.clip = losingScratch[Random.Range(0, losingScratch.Length)];
        scratchMusicSource.volume = musicMasterVolume;
        scratchMusicSource.pitch = 1f;
        scratchMusicSource.Play();
    }

    /// <summary>
    /// Must be run with StartCoroutine. It moves MusicPitchMod linearly by value over delay
    /// seconds, offsets from several calls add up, and Restart puts the offset back to 0.
    /// </summary>
    public IEnumerator TranslateMusicPitch(float value, float delay) {
        float t = 0;

        float originalValue = MusicPitchMod;
        float targetValue = MusicPitchMod + value;

        while (t < 1) {
            t += Time.deltaTime / delay;
            t = t > 1 ? 1 : t;
            MusicPitchMod = Mathf.Lerp(originalValue, targetValue, t);
            yield return new WaitForEndOfFrame();
        }
    }

    #region Musics
    [Header("Musics")]
    public AudioSource[] sources;
    public AudioClip[] music1;
    public AudioClip[] music2;
    #endregion
}
