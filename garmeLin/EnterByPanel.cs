namespace garmeLin
{
    /// <summary>
    /// 进入AR体验页面的按钮类型
    /// </summary>
    public enum EnterByPanel
    {
        //AR顶部导航
        DiscoverPanel, //发现页
        /// <summary>
        /// No explicit values, so inserting a member shifts Search and any stored number.
        /// </summary>
        ScanPanel,  //扫描页
        Search  //搜索页
    }
}
