/*
 * Freezes the attached Animator on its current frame by zeroing its playback speed.
 */
using UnityEngine;
[RequireComponent(typeof(Animator))]
public class AnimatorStopEvent : MonoBehaviour {
    private Animator animator;

    private void Start(){
        animator = GetComponent<Animator>();
    }

    private void StopAnimator()
    {
        animator.speed = 0;
    }
}
