/*
 * Plays sound clips on pooled AudioSource objects from PoolManager. Start pre-instantiates five of
 * them. Each play takes one from the pool, sets its clip, loop flag and volume, and starts it. A
 * non-looping source goes back to the pool after the clip's length.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音效管理
/// </summary>
namespace garmeLin
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private const string AUDIO_PATH = "AudioClip/";
        private const string AUDIO_NAME = "AudioSource";

        Dictionary<string, GameObject> keyValuePairs = new Dictionary<string, GameObject>();

        private void Start()
        {
            MonoSingleton<PoolManager>.Instance.AsynResObj(AUDIO_NAME, 5);
        }
        public void Init()
        {
        }

        public void PlayAudioClip(AudioClip audioClip, bool isLoop = false, float soundVolume = 1f)
        {
            AudioSource audio = MonoSingleton<PoolManager>.Instance.GetObjByResPool(AUDIO_NAME).GetComponent<AudioSource>();
            audio.clip = audioClip;
            audio.loop = isLoop;
            audio.volume = soundVolume;
            audio.Play();
            if (!isLoop)
            {
                // The wait equals the clip length in seconds, and the callback clears the clip
                // before the object re-enters the pool. Looping sources are never handed back
                // here, so they keep their pooled object.
                MonoSingleton<PoolManager>.Instance.DelayRecycleObj(audio.gameObject, audioClip.length, () =>
                {
                    audio.clip = null;
                });
            }
            else
            {

            }
        }
        public void PlayAudioClipLoop()
        {

        }
        public void PlayAudioClip(AudioType audioType, bool isLoop = false, float soundVolume = 1f)
        {
            // The clip is loaded from Resources under AudioClip/ plus the enum name, so
            // AudioType.OnClick resolves to AudioClip/OnClick.
            PlayAudioClip(Resources.Load<AudioClip>(AUDIO_PATH + audioType.ToString()), false, soundVolume);
        }



    }
}
