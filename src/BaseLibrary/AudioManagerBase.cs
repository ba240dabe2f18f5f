/*
 * Generic singleton that owns a fixed pool of AudioSource components on its own GameObject and
 * plays clips through them. Start builds the pool and routes each source to a mixer group, so it
 * must run before any static play or stop call, since those all reach the pool through Instance.
 * Clips are looked up by key in the serialized list or loaded by path through ResManager. Sound
 * effects go to the first idle Sound source, or else to the one furthest through its clip.
 * Background music crossfades between the Music sources using GameRoot timers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
namespace BaseLibrary
{
    /// <summary>
    /// 音效管理器
    /// </summary>
    public class AudioManagerBase<T> : Singleton<T> where T : AudioManagerBase<T>
    {
        /// <summary>
        /// Divisor for the distance falloff in Play and for the BGM fade-in step; with space 1, a
        /// sound 20 units from the main camera on x ends at volume 0.
        /// </summary>
        private const float _Hearing = 20;
        [HideInInspector]
        public List<AudioSource> auds;
        /// <summary>
        /// 音效仓库
        /// </summary>
        public List<KVP<string, AudioClip>> list;
        /// <summary>
        /// 混合器
        /// </summary>
        public AudioMixer audioMixer;
        private AudioMixerGroup[] mixerGroups;
        protected virtual void Start()
        {
            // An empty path matches every group in the mixer; each source is then given the group
            // named exactly Music or Sound.
            mixerGroups = audioMixer.FindMatchingGroups("");

            // Indices 0 and 1 become the two Music sources and 2 to 19 the eighteen Sound sources;
            // the play and stop methods tell them apart only by group name.
            for (int i = 0; i < 20; i++)
            {
                string type = i < 2 ? "Music" : "Sound";
                AudioSource audio = gameObject.AddComponent<AudioSource>();   //为音效管理器添加音频组件
                auds.Add(audio);     //将该音频组件存储至容器中
                audio.outputAudioMixerGroup = mixerGroups.FirstOrDefault(t => t.name == type);
            }

            // Entries with an empty key take their clip's name, so GetAudio can find them by clip
            // name.
            for (int i = 0; i < list.Count; i++)
            {
                if (string.IsNullOrEmpty(list[i].key))
                {
                    list[i].key = list[i].value.name;
                }
            }
        }
        /// <summary>
        /// 播放声音
        /// </summary>
        /// <param name="key">音乐名</param>
        /// <param name="index">播放声音的索引</param>
        public static int Play(string key, int index = -1, float volume = 1, float space = 0, Vector3 vector = default)
        {
            return Play(GetAudio(key), index, volume, space, vector);
        }
        /// <summary>
        /// 播放资源资源文件夹中的声音
        /// </summary>
        /// <param name="path">文件夹路径无须前缀加音频名</param>
        /// <param name="cache">是否缓存加载的音频</param>
        /// <param name="index">播放声音的索引</param>
        /// <param name="space">距离衰减系数 0为不衰减</param>
        public static int PlayRes(string path, bool cache = true, int index = -1, float volume = 1, float space = 0, Vector3 vector = default)
        {
            return Play(ResManager.LoadAudio(path, cache), index, volume, space, vector);
        }
        /// <summary>
        /// 播放资源资源文件夹中的声音
        /// </summary>
        /// <param name="path">文件夹路径无须前缀加音频名</param>
        /// <param name="audio">传入你对应使用的组件</param>
        /// <param name="cache">是否缓存加载的音频</param>
        /// <param name="loop">是否循环播放</param>
        /// <param name="space">空间混合 0是2d 1是3d</param>
        public static void PlayRes(string path, AudioSource audio, bool cache = true, float volume = 1, bool loop = false, float space = 0)
        {
            if (audio == null) return;
            _Play(ResManager.LoadAudio(path, cache), audio, loop, volume);
            // spatialBlend is set after playing; when _Play returns early because this clip is
            // already playing, only the blend changes.
            audio.spatialBlend = space;
        }
        /// <summary>
        /// 播放声音
        /// </summary>
        /// <param name="clip">音效资源</param>
        /// <param name="index">播放声音的索引</param>
        /// <returns>返回使用的空闲音频组件的索引,其余情况为0</returns>
        public static int Play(AudioClip clip, int index = -1, float volume = 1, float space = 0, Vector3 vector = default)
        {
            // A non-zero space replaces the given volume with a falloff from horizontal distance
            // to the main camera: at distance 10 and space 1, 1 - 10 * 1 / 20 = 0.5.
            if (space != 0)
                volume = 1 - (Mathf.Abs(Camera.main.transform.position.x - vector.x) * space / _Hearing);
            // Quiet results are not played and return 0; distance 18 at space 1 gives 0.1, which
            // is skipped.
            if (volume <= 0.1f) return 0;

            if (index == -1)
            { //遍历多个音频组件寻找空闲的进行播放
                // time holds the highest progress seen, in whole percent; starting at -1 lets the
                // first busy Sound source qualify even at 0 percent.
                int time = -1; int timeIndex = 0;
                for (int i = 0; i < Instance.auds.Count; i++)
                    if (Instance.auds[i].outputAudioMixerGroup.name == "Sound")
                    {

                        if (!Instance.auds[i].isPlaying)
                        {
                            _Play(clip, Instance.auds[i], false, volume);
                            return i;
                        }
                        // Progress as a percentage of clip length: 1.5 s into a 3 s clip gives 50.
                        float time1 = Instance.auds[i].time / Instance.auds[i].clip.length * 100;
                        if (time1 > time)
                        {
                            time = (int)time1;
                            timeIndex = i;
                        }
                    }
                // No Sound source was idle, so the one furthest through its clip is cut off and
                // reused.
                _Play(clip, Instance.auds[timeIndex], false, volume);
            }
            else
            {
                _Play(clip, Instance.auds[index], false, volume);
            }
            // Only the idle-source path returns a real index; reusing a busy source and an
            // explicit index both return 0, so 0 does not tell which source played.
            return 0;
        }
        private static void _Play(AudioClip clip, AudioSource audio, bool loop = false, float volume = 1)
        {
            // A source already playing this same clip is left alone, keeping its volume and loop
            // setting, so repeated calls do not restart the sound.
            if (audio.clip == clip && audio.isPlaying) return;

            audio.volume = volume;
            audio.loop = loop;
            audio.clip = clip;
            audio.Play();
        }
        /// <summary>
        /// 播放声音
        /// </summary>
        /// <param name="key">声音名</param>
        /// <param name="audio">传入你对应使用的组件</param>
        /// <param name="loop">是否循环播放</param>
        /// <param name="space">空间混合 0是2d 1是3d</param>
        public static void Play(string key, AudioSource audio, float volume = 1, bool loop = false, float space = 0)
        {
            _Play(GetAudio(key), audio, loop, volume);
            audio.spatialBlend = space;
        }
        /// <summary>
        /// 是否循环
        /// </summary>
        /// <param name="index">索引</param>
        /// <param name="state">循环状态</param>
        public static void SetLoop(int index, bool state)
        {
            // index addresses the pool directly: 0 and 1 are Music sources, 2 onward Sound.
            Instance.auds[index].loop = state;
        }
        /// <summary>
        /// 播放背景乐
        /// </summary>
        /// <param name="key">音频名,或资源文件夹BGM中的路径</param>
        /// <param name="isRes">是否从资源文件夹中加载</param>
        public static void PlayBGM(string key, bool isRes = false, float volume = 1)
        {
            // Resource keys are prefixed with BGM/ and loaded without caching.
            PlayBGM(isRes ? ResManager.LoadAudio("BGM/" + key, false) : GetAudio(key), volume);
        }
        /// <summary>
        /// 播放不可停顿的背景乐
        /// </summary>
        /// <param name="clip">音效资源</param>
        public static void PlayBGM(AudioClip clip, float volume = 1)
        {
            bool st = false;
            for (int i = 0; i < Instance.auds.Count; i++)    //遍历背景乐组件，第一个空闲的渐入播放新音乐
                if (Instance.auds[i].outputAudioMixerGroup.name == "Music")  //其余的渐出后停止
                {
                    // Only the first idle Music source takes the new clip; if both Music sources
                    // are busy, both fade out and nothing new starts.
                    if (st == false && !Instance.auds[i].isPlaying)
                    {
                        AudioSource audio = Instance.auds[i];
                        _Play(clip, audio, true, volume);
                        // Volume is reset to 0 after _Play set it, so the source starts silent; 20
                        // counts of volume / 20 raise it back to the requested level, 0.05 per
                        // count for volume 1.
                        audio.volume = 0;
                        GameRootBase<GameRoot>.CreateTimer(delegate ()
                        {
                            audio.volume += volume / _Hearing;
                        }, 0.25f, 20);
                        st = true;
                    }
                    else if (Instance.auds[i].isPlaying)
                    {
                        AudioSource audio = Instance.auds[i];
                        // Every other playing Music source, including one already playing this
                        // clip, loses 0.05 on each of 20 counts, 1.0 in total, and a separate
                        // timer stops it after 5.
                        GameRootBase<GameRoot>.CreateTimer(delegate ()
                        {
                            audio.volume -= 0.05f;
                        }, 0.25f, 20);
                        GameRootBase<GameRoot>.CreateTimer(delegate ()
                        {
                            audio.Stop();
                        }, 5, 1);

                    }

                }
        }
        /// <summary>
        /// 停止音乐播放
        /// </summary>
        /// <param name="key">音乐名</param>
        /// <param name="index">音频组件索引</param>
        public static void Stop(string key, int index = -1)
        {
            Stop(GetAudio(key), index);
        }
        /// <summary>
        /// 停止音乐播放
        /// </summary>
        /// <param name="clip">音效资源</param>
        /// <param name="index">音频组件索引</param>
        public static void Stop(AudioClip clip = null, int index = -1)
        {
            // A null clip matches every source, so with index -1 all are stopped; Stop by key
            // passes null when the key is not in the list, which also stops every source.
            if (index == -1)
            {   //遍历音频组件，找到播放该音效的就停止。未指定音效时全部停止
                for (int i = 0; i < Instance.auds.Count; i++)
                    if (Instance.auds[i].clip == clip || clip == null)
                        Instance.auds[i].Stop();
            }
            else
            {
                if (Instance.auds[index].clip == clip || clip == null)
                    Instance.auds[index].Stop();
            }
        }
        public static AudioClip GetAudio(string key)
        {
            // Returns the value of the first entry with a matching key, or null when none matches.
            return Instance.list.FirstOrDefault(x => x.key == key)?.value;
        }
    }
}
