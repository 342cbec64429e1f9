/*
 * Keeps a table of Audio objects keyed by asset path, and plays, stops and destroys them by that
 * key. CreateAudio adds entries and binds each new AudioSource to the given GameObject, or to
 * DefaultBindGo when none is given. The other methods find entries through GetAudio and do nothing
 * when the key is empty or unknown. DefaultBindGo is static, so each new AudioManager replaces it
 * for every instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 音效管理器
    /// </summary>
    public class AudioManager
    {
        public static GameObject DefaultBindGo;
        /// <summary>
        /// One entry per path; asking for the same path again returns null instead of creating a
        /// second source.
        /// </summary>
        private Dictionary<string, Audio> _audios = new Dictionary<string, Audio>();

        public AudioManager(GameObject defaultBindGo)
        {
            DefaultBindGo = defaultBindGo;
        }

        public void CreateListener(GameObject bindGo)
        {
            ((bindGo == null) ? DefaultBindGo : bindGo).AddComponent<AudioListener>();
        }

        /// <summary>
        /// 创建音效
        /// </summary>
        public Audio CreateAudio(AssetPriorityLevel level, string dataName, GameObject bindTo, System.Action<CreateAudioResult> callback, object state)
        {
            Audio audio = null;

            // Returns null for an empty or already registered name; the new Audio is stored at
            // once, so it can be found before its clip has loaded.
            if (!string.IsNullOrEmpty(dataName) && !_audios.ContainsKey(dataName))
            {
                GameObject bindGo = (bindTo == null) ? DefaultBindGo : bindTo;
                audio = new Audio(level, dataName, bindGo, callback, state);
                _audios[dataName] = audio;
            }

            return audio;
        }

        /// <summary>
        /// 销毁音效
        /// </summary>
        public void DestoryAudio(string dataName)
        {
            if (!string.IsNullOrEmpty(dataName) && _audios.ContainsKey(dataName))
            {
                // Only the AudioSource component is destroyed; the GameObject it was bound to is
                // kept.
                Object.Destroy(_audios[dataName].Source);
                _audios.Remove(dataName);
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="replay">重新播放</param>
        public void PlayAudio(string dataName, bool replay = false)
        {
            Audio audio = GetAudio(dataName);
            if (audio != null && audio.Source != null)
            {
                // With replay, the sound restarts from the beginning even while playing; without
                // it, a sound that is playing is left alone.
                if (replay)
                {
                    audio.Source.Stop();
                    audio.Source.Play();
                }
                else
                {
                    if (!audio.Source.isPlaying)
                        audio.Source.Play();
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void StopAudio(string dataName)
        {
            Audio audio = GetAudio(dataName);
            if (audio != null && audio.Source != null && audio.Source.isPlaying)
            {
                audio.Source.Stop();
            }
        }

        public List<string> GetAudioList()
        {
            // A copy of the keys, so callers may remove entries while going through it.
            return new List<string>(_audios.Keys);
        }

        public Audio GetAudio(string dataName)
        {
            if (!string.IsNullOrEmpty(dataName) && _audios.ContainsKey(dataName))
            {
                return _audios[dataName];
            }

            return null;
        }

        //销毁对象
        public void DestoryAll()
        {
            // Goes through a copy of the keys, because removing from the dictionary while
            // enumerating it would throw.
            List<string> keys = GetAudioList();
            for (int i = 0; i < keys.Count; i++)
            {
                DestoryAudio(keys[i]);
            }
        }
    }
}
