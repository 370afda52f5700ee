/*
 * Enumerates button transition modes, color tint or none, with explicit values.
 */
using UnityEngine;

namespace garmeLin
{
    #region 按钮状态
    public enum BtnTransition
    {
        ColorTint=0,
        none=1
    }
    #endregion
}
