/*
 * Internal enum of three navigation bar states, numbered from zero upward.
 */
using UnityEngine;

namespace garmeLin
{
    #region NavBar状态
    internal enum NavBarBtnState
    {
        DisCover = 0,
        Scan,
        Me
    }
    #endregion
}
