/*
 * Turns a collider into a clickable button using Unity's mouse messages on its required
 * BoxCollider. Start picks one handler from btnType and stores it in OnClickEvent, and
 * OnMouseUpAsButton invokes whatever that delegate holds. The handlers can toggle or fade an
 * object, open a URL, control an AudioSource, drive an Animator, or switch between two objects.
 * OnMouseDown and OnMouseUp tint the object's own SpriteRenderer when btnTransition is ColorTint.
 * Start assigns OnClickEvent with =, so when btnType matches one of the five handled cases, it
 * replaces any handler other components added in Awake.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using garmeLin;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI; 
namespace garmeLin
{
    /// <summary>
    /// 搭配ABLyaer 使用 
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class ABButton : MonoBehaviour
    {
        /// <summary>
        /// 按钮变换 
        /// </summary>
        public BtnTransition btnTransition;
        /// <summary>
        /// 按钮类型 
        /// </summary>
        public BtnType btnType;
        /// <summary>
        /// 按钮事件 
        /// </summary>
        public Action OnClickEvent;
         
        #region   OpenClose
        /// <summary>
        /// When true, Start runs the chosen handler once right after picking it; an OpenClose
        /// button, for example, begins with its target already toggled.
        /// </summary>
        public bool IsAwakeInvoke;
        /// <summary>
        /// 开关对象 
        /// </summary>
        public GameObject OpenCloseObj;
        /// <summary>
        /// 开关类型 
        /// </summary>
        public BtnOpenCloseType EOpenCloseType;
        /// <summary>
        /// Filled from OpenCloseObj's children on the first fade and reused afterwards, so children
        /// added later are not faded.
        /// </summary>
        SpriteRenderer[] OcRenderer;
        /// <summary>
        /// 默认开关状态 
        /// </summary>
        public bool DefOpen;
        /// <summary>
        /// 开关持续时间 
        /// </summary>
        public float Ocduration = 0.5f;
        #endregion

        #region  OpenUrl
        /// <summary>
        /// 链接网址 
        /// </summary>
        public string UrlPath;
        #endregion

        #region PlayAudioClip

        /// <summary>
        /// Read by PlayAudioClip only, which uses it without a null check.
        /// </summary>
        public AudioSource audioSource;
        public AudioPlayType audioPlayType;
        #endregion

        #region PlayModleAnimation 
        /// <summary>
        /// When null, PlayModleAnimation returns without doing anything.
        /// </summary>
        public Animator ModleAnim;
        public AnimPlayType animPlayType;
        /// <summary>
        /// Name of a state on layer 0, used both to start it and to test whether it is the current
        /// state.
        /// </summary>
        public string PlayAnimName;
        /// <summary>
        /// Applied on mouse down and replaced by plain white on mouse up, not by the sprite's
        /// earlier color.
        /// </summary>
        public Color PressedColor = new Color32(200, 200, 200, 255);
        /// <summary>
        /// Name of a bool Animator parameter used by the Condition and InvertCondition modes.
        /// </summary>
        public string ConditionName;
        #endregion

        public GameObject OneObj;
        public GameObject TwoObj;
        /// <summary>
        /// Taken from this object in Start; if there is none, press tinting is skipped.
        /// </summary>
        SpriteRenderer spRenderer;
        public SwtichObjType swtichObjType;
        /// <summary>
        /// Invoked after every SwtichOpenClose, in either switch mode.
        /// </summary>
        public UnityEvent ToggleAction;
        // Use this for initialization
        void Start()
        {
            // This must run before OnMouseDown can tint; if it hasn't run, spRenderer is still
            // null and tinting is skipped.
            spRenderer = GetComponent<SpriteRenderer>();
            #region Initialize “OpenClose”
            if (btnType == BtnType.OpenClose)
            {
                OnClickEvent = OpenClose;
            }
            #endregion
            #region Initialize “OpenUrl”
            else if (btnType == BtnType.OpenUrl)
            {
                OnClickEvent = OpenUrlEvent;
            }
            #endregion
            #region Initialize “PlayAudioClip”
            else if (btnType == BtnType.PlayAudioClip)
            {
                OnClickEvent = PlayAudioClip;
            }
            #endregion
            #region Initialize “PlayModleAnimation”
            else if (btnType == BtnType.PlayModeAnimator)
            {
                OnClickEvent = PlayModleAnimation;
            }
            #endregion
            #region Initialize "SwitchOpenClose"
            else if (btnType == BtnType.SwitchOpenClose)
            {
                OnClickEvent = SwtichOpenClose;
            }
            #endregion
            // Runs after the handler is chosen, so a btnType outside the five cases leaves
            // OnClickEvent null, unless another component set it, and nothing runs.
            if (IsAwakeInvoke)
            {
                if (OnClickEvent != null)
                {
                    OnClickEvent.Invoke();
                }
            }
        }
        #region Event
        private void OpenClose()
        {
            // ActiveSelf flips the target's active state; any other type keeps it active and fades
            // the alpha of its child sprites instead.
            if (EOpenCloseType == BtnOpenCloseType.ActiveSelf)
            {
                OpenCloseObj.gameObject.SetActive(!OpenCloseObj.activeSelf);
            }
            else
            {
                if (OcRenderer == null)
                {
                    OcRenderer = OpenCloseObj.GetComponentsInChildren<SpriteRenderer>();
                }
                // DefOpen true fades to alpha 0 and false fades to 1; starting with true, the
                // first click hides the sprites, flips DefOpen to false, and the next click shows
                // them.
                int a = DefOpen ? 0 : 1;
                for (int i = 0; i < OcRenderer.Length; i++)
                {
                    OcRenderer[i].DOFade(a, Ocduration);
                }
            }
            // Flipped in both branches, so it also counts clicks in ActiveSelf mode, although only
            // the fade branch reads it.
            DefOpen = !DefOpen;
        }
        private void OpenUrlEvent()
        {
            Application.OpenURL(UrlPath);
        }
        private void PlayAudioClip()
        {
            // Pause keeps the playback position, so the next click resumes from the same point.
            if (audioPlayType == AudioPlayType.PlayAndPause)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Pause();
                }
                else
                {
                    audioSource.Play();
                }
            }
            else if (audioPlayType == AudioPlayType.RePlay)
            {
                // Stop followed by Play restarts the clip from the beginning; an idle source
                // simply starts.
                if (audioSource.isPlaying)
                {
                    audioSource.Stop();
                    audioSource.Play();
                }
                else
                {
                    audioSource.Play();
                }
            }
            else if (audioPlayType == AudioPlayType.Stop)
            {
                // Despite its name, this mode still starts an idle source, so it works as a
                // start/stop toggle that always begins from the start.
                if (audioSource.isPlaying)
                {
                    audioSource.Stop();
                }
                else
                {
                    audioSource.Play();
                }
            }
        }
        private void PlayModleAnimation()
        {
            if (ModleAnim == null)
            {
                return;
            }
            switch (animPlayType)
            {
                case AnimPlayType.Play:
                    // Speed is reset because Stop and the pause branches leave it at 0; Play with
                    // normalizedTime 0 restarts the state.
                    ModleAnim.speed = 1;
                    ModleAnim.Play(PlayAnimName, 0, 0);
                    break;
                case AnimPlayType.Stop:
                    // Freezes the Animator on its current frame without changing state.
                    ModleAnim.speed = 0;
                    break;
                case AnimPlayType.Continue:
                    // If the named state is current, a frozen Animator is unfrozen in place;
                    // otherwise the state is started from the beginning.
                    if (ModleAnim.GetCurrentAnimatorStateInfo(0).IsName(PlayAnimName))//检查动画名
                    {
                        if (ModleAnim.speed == 0)
                        {
                            ModleAnim.speed = 1;
                        }
                    }
                    else
                    {
                        ModleAnim.speed = 1;
                        ModleAnim.Play(PlayAnimName, 0, 0);
                    }
                    break;
                case AnimPlayType.RePlay:
                    // A normalizedTime of 1 or more means the current state has played through
                    // once, whatever its name, so it is restarted.
                    if (ModleAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)//结束状态
                    {
                        ModleAnim.speed = 1;
                        ModleAnim.Play(PlayAnimName, 0, 0);
                    }
                    else if (ModleAnim.GetCurrentAnimatorStateInfo(0).IsName(PlayAnimName))//检查动画名
                    {
                        // This is an exact comparison: any speed other than 1, such as 0 or 0.5,
                        // counts as paused and leads to a restart from frame 0.
                        if (ModleAnim.speed == 1)
                        {
                            ModleAnim.speed = 0;
                        }
                        else
                        {
                            ModleAnim.speed = 1;
                            ModleAnim.Play(PlayAnimName, 0, 0);
                        }
                    }
                    else
                    {
                        ModleAnim.speed = 1;
                        ModleAnim.Play(PlayAnimName, 0, 0);
                    }
                    break;
                // Same as RePlay except that a paused state resumes where it stopped instead of
                // restarting.
                case AnimPlayType.StopContinue:
                    if (ModleAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)//结束状态
                    {
                        ModleAnim.speed = 1;
                        ModleAnim.Play(PlayAnimName, 0, 0);
                    }
                    else if (ModleAnim.GetCurrentAnimatorStateInfo(0).IsName(PlayAnimName))//检查动画名
                    {
                        if (ModleAnim.speed == 1)
                        {
                            ModleAnim.speed = 0;
                        }
                        else
                        {
                            ModleAnim.speed = 1;
                        }
                    }
                    else
                    {
                        ModleAnim.speed = 1;
                        ModleAnim.Play(PlayAnimName, 0, 0);
                    }
                    break;
                case AnimPlayType.Condition:
                    // Only ever sets the parameter to true; no mode here clears it.
                    ModleAnim.SetBool(ConditionName, true);
                    break;
                case AnimPlayType.InvertCondition:
                    // Reads the current value and stores its opposite, so each click flips the
                    // parameter.
                    ModleAnim.SetBool(ConditionName, !ModleAnim.GetBool(ConditionName));
                    break;
                default:
                    break;
            }
        }
        private void SwtichOpenClose()
        {
            // In Two mode, an active OneObj is swapped for TwoObj; otherwise TwoObj is hidden and
            // OneObj is shown, which also sets the starting pair when neither is active.
            if (swtichObjType == SwtichObjType.Two)
            {
                if (OneObj != null && OneObj.activeSelf)
                {
                    OneObj.gameObject.SetActive(false);
                    TwoObj.gameObject.SetActive(true);
                }
                else if (TwoObj != null)
                {
                    TwoObj.gameObject.SetActive(false);
                    OneObj.gameObject.SetActive(true);
                }
            }
            else
            {
                // In any other mode, only OneObj is toggled.
                if (OneObj != null)
                {
                    OneObj.gameObject.SetActive(!OneObj.activeSelf);
                }
            }
            if (ToggleAction != null)
            {
                ToggleAction.Invoke();
            }
        }
        #endregion
        #region Event
        /// <summary>
        /// Needs a collider and a camera raycast, which the required BoxCollider provides.
        /// </summary>
        void OnMouseDown()
        {
            if (spRenderer != null && btnTransition == BtnTransition.ColorTint)
            {
                spRenderer.color = PressedColor;
            }
        }
        void OnMouseUp()
        {
            if (spRenderer != null && btnTransition == BtnTransition.ColorTint)
            {
                spRenderer.color = Color.white;
            }
        }
        /// <summary>
        /// Unity sends this only when the mouse is released over the same collider it was pressed
        /// on, so dragging off cancels the click.
        /// </summary>
        void OnMouseUpAsButton()
        {
            if (OnClickEvent != null)
            {
                OnClickEvent.Invoke();
            }
        }
        #endregion
    }

}
