/*
 * Extends UnityEvent so each added listener first plays the OnClick sound through AudioManager and
 * then runs the supplied action.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace garmeLin
{
    /// <summary>
    /// 按钮添加按钮声音
    /// </summary>
    public static class ButtonExtension
    {
        public static void AddListenerAudio(this UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
        {
            unityEvent.AddListener(() => {
                MonoSingleton<AudioManager>.Instance.PlayAudioClip(AudioType.OnClick);
                call();
            });
        }
    }
}
