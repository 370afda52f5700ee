/*
 * In Awake, appends a handler to the sibling ABButton's OnClickEvent that plays mAudioClip through
 * the AudioManager singleton; nothing is added when no clip is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using garmeLin;

namespace garmeLin
{
    [RequireComponent(typeof(ABButton))]
    public class ABPlayAudioClip : MonoBehaviour
    {
        public AudioClip mAudioClip;
        void Awake()
        {
            if (mAudioClip != null)
            {
                GetComponent<ABButton>().OnClickEvent += ()=>
                {
                    MonoSingleton<AudioManager>.Instance.PlayAudioClip(mAudioClip);
                };
            }
        }
    }
}
