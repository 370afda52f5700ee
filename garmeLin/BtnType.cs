/*
 * Lists six button action kinds, each pinned to an explicit integer from zero.
 */
using UnityEngine;

namespace garmeLin
{
    //按钮类型
    public enum BtnType
    {
        None = 0,
        OpenClose = 1,
        PlayAudioClip = 2,
        OpenUrl = 3,
        PlayModeAnimator = 4,
        SwitchOpenClose=5
    }
}
