// Stand-in for the Unity engine: audio sources that keep time with their clips, clips (a blank
// clip lasts 1 s), mixers and mixer groups. No sound is made.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float volume_ = 1;
        public float time, spatialBlend, maxDistance = 500;
        public float volume { get => volume_; set => volume_ = Mathf.Clamp01(value); }
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            time = 0;
            isPlaying = false;
        }

        internal override void Tick(float deltaTime)
        {
            if (!isPlaying || (time += deltaTime) < clip.length) return;
            if (loop) time %= clip.length;
            else Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        /// <summary>Stand-in only: a mixer with these groups.</summary>
        public AudioMixer(params string[] groupNames)
        {
            foreach (var n in groupNames) groups.Add(new AudioMixerGroup { name = n, audioMixer = this });
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.Contains(subPath)).ToArray();
        /// <summary>
        /// Always returns true and stores nothing, unlike Unity, which returns false when no
        /// exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value) => true;
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
