/*
 * Plays music and sound cues through a fixed pool of AudioSource wrappers created on this object.
 * Awake fills the free list, takes the first slot for looping music so it sits at index 0 of the
 * used list, and builds a cue map from the sound-effect clips by name. PlaySound moves a free
 * wrapper to the used list, and Update returns finished ones to the free list. Music and cue
 * volumes are global factors applied on top of each clip's own volume, and coroutines fade the
 * music volume in steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// One inspector entry per clip; volume is a per-clip base that SourceData multiplies by the
    /// global volume.
    /// </summary>
    [System.Serializable]
    public class AudioData
    {
        public AudioClip clip;
        public int priority;
        public bool allowDuplication;
        public float volume = 1.0f;
    }

    /// <summary>
    /// Pool size; Awake uses at least 1 and gives one slot to music, so at most maxConcurrentSounds
    /// - 1 cues play at once.
    /// </summary>
    public int maxConcurrentSounds = 32;

    public AudioData[] soundEffects;
    public AudioData[] musicTracks;
    public int musicPriority = 255;
    public float musicVolume = 1.0f;
    public float sfxVolume = 1.0f;
    public GameObject root;
    public AudioClip defaultButtonSound;

    private SourceData[] sourceArray;
    private SourceData musicSource;
    private bool fading;
    private bool isInitialized;

    /// <summary>
    /// Keyed by clip name, which is also the ID a playing wrapper carries for that cue.
    /// </summary>
    private Dictionary<string, AudioData> cueMap;
    private List<SourceData> used = new List<SourceData>();
    private List<SourceData> free = new List<SourceData>();

    /// <summary>
    /// Unity's AudioSource priority runs from 0, the most important, to 256, the least.
    /// </summary>
    public const int PRIORITY_HIGHEST = 0;
    public const int PRIORITY_LOWEST = 256;


    /// <summary>
    /// Takes the oldest free wrapper and moves it to used; returns null with a warning when the
    /// pool is exhausted.
    /// </summary>
    private SourceData AddSource()
    {
        if (free.Count > 0)
        {
            SourceData source = free[0];
            free.RemoveAt(0);
            used.Add(source);
            return source;
        }

        Debug.LogWarning("Not enough slots for music.");
        return null;
    }


    /// <summary>
    /// The wrapper is stopped before it is handed back, so a recycled slot starts silent.
    /// </summary>
    private void RemoveSource(SourceData source)
    {
        source.Stop();
        used.Remove(source);
        free.Add(source);
    }
    

    public bool IsInitialized
    {
        get { return isInitialized; }
    }


    public bool MusicIsPlaying
    {
        get { return musicSource.IsPlaying(); }
    }


    /// <summary>
    /// The track index must be valid for musicTracks. The volume becomes the track's own volume
    /// times UserData.MusicVolume, and the musicVolume field is left as it was.
    /// </summary>
    public void PlayMusic(int track)
    {
        musicSource.Play("music", musicTracks[track].clip, musicTracks[track].priority, musicTracks[track].volume, 1.0f);
        musicSource.SetVolume(UserData.MusicVolume);
    }


    public void StopMusic()
    {
        musicSource.Stop();
    }


    public void PauseMusic()
    {
        musicSource.Pause();
    }


    public void ResumeMusic()
    {
        musicSource.Resume();
    }


    /// <summary>
    /// An unknown cue name makes the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    public void PlaySound(string cueName, float pitch = 1)
    {   
        AudioData audioData = cueMap[cueName];
        
        // Disallow sounds from playing if they are already active
        if (!audioData.allowDuplication)
        {
            for (int i = 0; i < used.Count; ++i)
            {
                if (used[i].ID == cueName)
                {
                    // A non-duplicable cue that is already in use restarts from the beginning at
                    // the new pitch instead of taking another slot.
                    used[i].Restart(pitch);
                    return;
                }
            }
        }
        
        // When the pool is full, the cue is dropped after AddSource's warning.
        SourceData source = AddSource();
        if (source != null)
        {
            source.Play(cueName, audioData.clip, audioData.priority, audioData.volume, pitch);
            // Scales the clip's own volume: a 0.5 cue with sfxVolume 0.8 plays at 0.4.
            source.SetVolume(sfxVolume);
        }
    }


    public void StopAllCues()
    {
        // Stops at 2 so used[0], the music wrapper, is never released; each RemoveSource shifts
        // the next cue into index 1.
        while (used.Count >= 2)
        {
            RemoveSource(used[1]);
        }
    }


    public void PauseAllCues()
    {
        // Starts at 1 to leave the music wrapper alone.
        for (int i = 1; i < used.Count; ++i)
        {
            used[i].Pause();
        }
    }


    public void ResumeAllCues()
    {
        for (int i = 1; i < used.Count; ++i)
        {
            used[i].Resume();
        }
    }


    public void SetMusicVolume(float val)
    {
        musicVolume = val;
        musicSource.SetVolume(musicVolume);
    }


    /// <summary>
    /// Applies to cues already playing and to later PlaySound calls, and passes the same value to
    /// NGUI's global sound volume.
    /// </summary>
    public void SetCueVolumes(float val)
    {
        sfxVolume = val;
        for (int i = 1; i < used.Count; ++i)
        {
            used[i].SetVolume(val);
        }
        NGUITools.soundVolume = val;
    }

    public void AddAudioComponentsToButtons()
    {
        // Editor-only tool; outside the editor it logs and returns.
        if (root == null || !Application.isEditor)
        {
            Debug.LogError("SoundManager::AddAudioComponentsToButtons - Invalid root reference in editor.");
            return;
        }
        
        AddAudioComponentToButton(root);
    }
    
    
    /// <summary>
    /// Depth-first walk of the whole hierarchy. Every object with a UIButton but no UIPlaySound
    /// gets one set to defaultButtonSound; existing UIPlaySound components are kept as they are.
    /// </summary>
    private void AddAudioComponentToButton(GameObject obj)
    {
        UIButton button = obj.GetComponent<UIButton>();
        if (button != null)
        {
            UIPlaySound uiPlaySoundCompenent = obj.GetComponent<UIPlaySound>();
            if (uiPlaySoundCompenent == null)
            {
                uiPlaySoundCompenent = obj.AddComponent<UIPlaySound>();
                uiPlaySoundCompenent.audioClip = defaultButtonSound;
            }            
        }        
        
        for (int i = 0; i < obj.transform.childCount; ++i)
        {
            AddAudioComponentToButton(obj.transform.GetChild(i).gameObject);
        }
    }


    public void FadeMusicOut(float timeToFade, int crossfadeTrack = -1)
    {
        StartCoroutine(FadeOutCoroutine(timeToFade, crossfadeTrack));
    }


    public void FadeMusicIn(float timeToFade)
    {
        StartCoroutine("FadeInCoroutine", timeToFade);
    }


    /// <summary>
    /// Lowers musicVolume by 0.05 per step and waits timeToFade/20 between steps, so from 1.0 it
    /// takes 20 steps and about timeToFade seconds. The final set to 0 absorbs float drift, and a
    /// fade already running makes this call do nothing.
    /// </summary>
    IEnumerator FadeOutCoroutine(float timeToFade, int crossfadeTrack)
    {
        if (!fading)
        {
            fading = true;
            while (musicVolume > 0.0f)
            {
                SetMusicVolume(musicVolume - 0.05f);
                yield return new WaitForSeconds(timeToFade/20);
            }
            SetMusicVolume(0.0f);
            // fading is cleared before the crossfade, so the fade-in started next is not turned
            // away.
            fading = false;
            
            if (crossfadeTrack != -1)
            {
                PlayMusic(crossfadeTrack);
                StartCoroutine("FadeInCoroutine", timeToFade);
            }
        }
    }


    /// <summary>
    /// Raises musicVolume by 0.1 every 0.05 seconds until it reaches UserData.MusicVolume, then
    /// snaps to that exact value; from 0 to 1.0 that is about 10 steps, half a second. Does nothing
    /// while another fade runs.
    /// </summary>
    IEnumerator FadeInCoroutine(float timeToFade)
    {
        if (!fading)
        {
            fading = true;
            while (musicVolume < UserData.MusicVolume)
            {
                SetMusicVolume(musicVolume + 0.1f);
                yield return new WaitForSeconds(0.05f);
            }
            SetMusicVolume(UserData.MusicVolume);
            fading = false;
        }
    }


    void Awake()
    {
        if (soundEffects == null)
        {
            Debug.LogError("SoundManager::Awake - Null sound effect list.");
        }

        if (musicTracks == null)
        {
            Debug.LogError("SoundManager::Awake - Null music track list.");
        }

        // Only set up the source array if it is null (because the scene has been destroyed and recreate
        // without the whole audio manager being reconstructed, which can cause duplicate sound issues).
        if (sourceArray == null)
        {
            // Allocate sources
            sourceArray = new SourceData[System.Math.Max(maxConcurrentSounds, 1)];
            for (int i = 0; i < sourceArray.Length; ++i)
            {
                sourceArray[i] = new SourceData();
                sourceArray[i].Initialize(gameObject);
                free.Add(sourceArray[i]);
            }
            
            // Taken first, while every slot is free, so the music wrapper becomes used[0]; the cue
            // loops elsewhere start at 1 because of this.
            musicSource = AddSource();
            if (musicSource != null)
            {
                musicSource.SetLooping(true);
            }
            
            // Setup cue map
            cueMap = new Dictionary<string, AudioData>();
            foreach (AudioData audio in soundEffects)
            {
                // Duplicate clip names throw on Add.
                cueMap.Add(audio.clip.name, audio);
            }
        }

        // Runs even when the pool already exists, so the saved volumes are applied again.
        SetCueVolumes(UserData.SoundCueVolume);
        SetMusicVolume(UserData.MusicVolume);

        isInitialized = true;
    }


    void Update()
    {
        // Since source 0 is always being used (music), start at 1 so we don't end up removing it.
        for (int i = 1; i < used.Count; ++i)
        {
            if (!used[i].IsPlaying())
            {
                RemoveSource(used[i]);
                // Steps back because RemoveSource shifted the next wrapper into index i.
                --i;
            }
        }
    }

    /// <summary>
    /// Wraps one AudioSource and remembers which cue it plays (ID) and that cue's base volume.
    /// </summary>
    private class SourceData
    {
        private AudioSource source;

        public string ID { get; private set; }
        public float BaseVolume { get; private set; }
        /// <summary>
        /// Tracked separately because a paused AudioSource reports isPlaying as false.
        /// </summary>
        public bool IsPaused { get; private set; }

        public void Initialize(GameObject gameObject)
        {
            source = gameObject.AddComponent<AudioSource>();
            
            // Default values
            BaseVolume = 1.0f;
            IsPaused = false;
        }

        public void Deinitialize()
        {
            Stop();
            Destroy(source);
        }
        
        public void Play(string id, AudioClip clip, int priority, float volume, float pitch)
        {
            ID = id;
            BaseVolume = volume;
            IsPaused = false;
            source.clip = clip;
            source.priority = priority;
            source.volume = volume;
            source.pitch = pitch;
            source.Play();
        }

        public void Pause()
        {
            source.Pause();
            IsPaused = true;
        }
        
        public void Resume()
        {
            source.Play();
            IsPaused = false;
        }

        public void Restart(float pitch)
        {
            // Restart keeps the existing ID and base volume; only the pitch changes.
            IsPaused = false;
            source.Stop();
            source.pitch = pitch;
            source.Play();
        }
        
        public void SetLooping(bool on)
        {
            source.loop = on;
        }
        
        public void Stop()
        {
            source.Stop();
            IsPaused = false;
        }

        public bool IsPlaying()
        {
            // Paused sources count as playing, so Update does not recycle them.
            return source.isPlaying || IsPaused;
        }

        public void SetVolume(float val)
        {
            // The result is always the base volume times the given factor, so earlier calls do not
            // compound.
            source.volume = BaseVolume * val;
        }
    }
}
