namespace garmeLin
{
    /// <summary>
    /// 用于在滑动被触发时指定预设在垂直方向或者水平方向上移动的枚举类型
    /// </summary>
    public enum MoveDirection
    {
        /// <summary>
        /// None is zero, so a default-initialized field means no movement.
        /// </summary>
        None = 0,
        leftRight = 1,//左右移动
        upDown = 2 //上下移动
    }
}
