/*
 * Creates and drives four child audio sources, each routed to its own mixer group: flat 2D
 * effects, positioned effects, explosions and looping music. Awake stores the component in the
 * static instance. Initialize must run before any play or music method, because those methods use
 * the sources it makes without null checks. Initialize ends by restoring the saved master volume,
 * while SetVolume writes new values to both the mixer and PlayerPrefs under the same key.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public AudioSource AudioSourceSFX;
    [Space]
    public AudioMixer AudioMix;
    public AudioMixerGroup MixGroupMusic, MixGroupSFX, MixGroup2D, MixGroupExplosive, MixGroundAmbient;
    AudioSource aSoruce2D, aSource3D, aSoruceExplosion, aSoruceBackground;
    Transform _2dTransfrom, _explosiveTransform, _backgroundMusicTransform, _3dTransform;

    public static AudioManager instance;
    private void Awake()
    {
        // A later Awake overwrites this, so instance reaches the most recently woken manager.
        instance = this;
    }
    /// <summary>
    /// Null checks let this run again without recreating the 2D, 3D and explosion sources; music
    /// restarts only for a different clip.
    /// </summary>
    public void Initialize(AudioClip backgroundAudio)
    {
        #region initalization
        if (_2dTransfrom == null)
        {
            _2dTransfrom = new GameObject("Audio Source 2D").transform;
            _2dTransfrom.transform.parent = this.transform;
            aSoruce2D = _2dTransfrom.gameObject.AddComponent<AudioSource>();
            aSoruce2D.outputAudioMixerGroup = MixGroup2D;
            aSoruce2D.playOnAwake = false;
            aSoruce2D.spatialBlend = 0.0f; // 2d
        }

        // With an AudioSourceSFX template, the clone keeps its inspector settings; without one, a
        // bare fully 3D source is made.
        if (AudioSourceSFX==null && _3dTransform == null)
        {
            _3dTransform = new GameObject("Audio Source 3D").transform;
            _3dTransform.transform.parent = this.transform;
            AudioSource aSource = _3dTransform.gameObject.AddComponent<AudioSource>();
            aSource.playOnAwake = false;
            aSource.spatialBlend = 1.0f; // 3d
        }
        else if (AudioSourceSFX != null && _3dTransform == null)
        {
            _3dTransform = Instantiate(AudioSourceSFX.transform);
        }
        // Both branches meet here, and this runs on every call; a template lacking an AudioSource
        // leaves aSource3D null and fails on the next line.
        aSource3D = _3dTransform.GetComponent<AudioSource>();
        aSource3D.outputAudioMixerGroup = MixGroupSFX;
        aSource3D.transform.parent = this.transform;

        if (_explosiveTransform == null)
        {
            _explosiveTransform = new GameObject("Explosion Audio Source").transform;
            _explosiveTransform.transform.parent = this.transform;
            aSoruceExplosion = _explosiveTransform.gameObject.AddComponent<AudioSource>();
            aSoruceExplosion.outputAudioMixerGroup = MixGroupExplosive;
            aSoruceExplosion.spatialBlend = 1.0f; // 3d
            aSoruceExplosion.playOnAwake = false;
        }

        // The name check keeps a second looping music source from being made when one already
        // exists in the scene; that one is played instead.
        if (_backgroundMusicTransform == null && GameObject.Find("Background Audio Source") == null)
        {
            _backgroundMusicTransform = new GameObject("Background Audio Source").transform;
            _backgroundMusicTransform.transform.parent = this.transform;
            aSoruceBackground = _backgroundMusicTransform.gameObject.AddComponent<AudioSource>();
            aSoruceBackground.outputAudioMixerGroup = MixGroupMusic;
            aSoruceBackground.spatialBlend = 0.0f; // 2d
            aSoruceBackground.loop = true;
        }
        else if (_backgroundMusicTransform == null)
        {
            // A source found in the scene keeps its own mixer group and loop settings, because
            // none are set here.
            _backgroundMusicTransform = GameObject.Find("Background Audio Source").transform;
            aSoruceBackground = _backgroundMusicTransform.GetComponent<AudioSource>();
        }

        // A null clip leaves the current music untouched.
        if (backgroundAudio != null && aSoruceBackground.clip != backgroundAudio)
        {
            aSoruceBackground.clip = backgroundAudio;
            aSoruceBackground.Play();
        }
        #endregion

        LoadData();
    }

    void LoadData()
    {
        // With no saved value the default is -5, which is passed straight to the exposed MasterVol
        // mixer parameter.
        float masterVol = PlayerPrefs.GetFloat("MasterVol", -5f);
        AudioMix.SetFloat("MasterVol", masterVol);

        // Each link is checked, so a missing UI manager, options screen or StandardUI just skips
        // the slider update.
        if (UIManager.instance != null && UIManager.instance.OptionScreenR != null && UIManager.instance.OptionScreenR.GetComponent<StandardUI>() != null)
            UIManager.instance.OptionScreenR.GetComponent<StandardUI>().PrimarySlider.value = masterVol;
    }

    public void SetVolume(float volume)
    {
        AudioMix.SetFloat("MasterVol", volume);
        // PlayerPrefs.Save is not called here, so the value is written to disk only when Unity
        // saves prefs itself, such as on quit.
        PlayerPrefs.SetFloat("MasterVol", volume);
    }

    public void Play2DSoundFX(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        aSoruce2D.PlayOneShot(clip);
    }

    public void Play3DSoundFX(AudioClip clip, Vector3 pos, bool isExplosive = false)
    {
        if (clip == null)
        {
            return;
        }
        // Each kind has one shared source that is moved to pos before playing, which lets
        // explosions use their own mixer group.
        if (!isExplosive)
        {
            _3dTransform.transform.position = pos;
            aSource3D.PlayOneShot(clip);
        }
        else
        {
            _explosiveTransform.transform.position = pos;
            aSoruceExplosion.PlayOneShot(clip);
        }
    }

    public void ChangeMusic(AudioClip clip)
    {
        // Unlike Initialize, this restarts playback even when the clip is unchanged.
        aSoruceBackground.Stop();

        aSoruceBackground.clip = clip;

        aSoruceBackground.Play();
    }

    public bool SongCheck(AudioClip clip)
    {
        // This is a reference comparison, so passing null returns true when no music clip is set.
        if (aSoruceBackground.clip == clip)
            return true;

        return false;
    }
}
