/*
 * When StartEvent is called, for example by name from an animation event, it logs a message and
 * plays Source if one is assigned.
 */
using UnityEngine;

namespace garmeLin
{
    public class AnimatorEvent : MonoBehaviour
    {
        public AudioSource Source;
        private void StartEvent()
        {
            Debug.Log("StartEvent");
            if (Source != null)
            {
                Source.Play();
            }
        }
    }
}
