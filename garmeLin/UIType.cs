namespace garmeLin
{
    public enum UIType
    {
        /// <summary>
        /// Bottom takes zero ahead of Normal, so the default value is Bottom, not Normal.
        /// </summary>
        Bottom,
        /// <summary>
        /// 普通窗体
        /// </summary>
        Normal,
        /// <summary>
        /// 固定窗体
        /// </summary>
        Fixed,
        /// <summary>
        /// 弹出窗体
        /// </summary>
        PopUp,
        /// <summary>
        /// 置顶窗体
        /// </summary>
        Top
    }
}
