// Stand-in for Unity's audio: AudioClip, AudioSource, AudioListener, and UnityEngine.Audio's AudioMixer/AudioMixerGroup. They keep state and sound nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, mute, playOnAwake = true;
        public int priority = 128;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing;
        float end;

        // Playing a clip from Play until Stop; one that is not looped ends once its length has passed (real time; at once for length 0).
        public bool isPlaying => playing && clip != null && (loop || Time.realtimeSinceStartup < end);
        public void Play()
        {
            playing = true;
            if (clip != null) end = Time.realtimeSinceStartup + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public class AudioMixer : Object
    {
        // The mixer's groups (from the prefab's "groups" list); a group asked for by a name none has is made on demand.
        public List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = groups.Where(g => g.name.Contains(subPath)).ToArray();
            if (found.Length > 0) return found;
            var g = new AudioMixerGroup { name = subPath, audioMixer = this };
            groups.Add(g);
            return new[] { g };
        }
    }
}
