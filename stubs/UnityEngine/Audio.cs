// Stands in for the engine's audio: AudioClip, AudioSource, AudioMixer and AudioMixerGroup (state only, no sound device).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name) { length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing;

        // For the host: the clip of the latest PlayOneShot and how many one-shots were played.
        public AudioClip lastOneShot { get; private set; }
        public int oneShotCount { get; private set; }

        // A started clip counts as playing until Stop (clips have no real length here).
        public bool isPlaying { get { return playing && clip != null && isActiveAndEnabled; } }

        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            lastOneShot = clip;
            oneShotCount++;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object { }
}
