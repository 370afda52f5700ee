using LitJson;
namespace garmeLin
{
    /// <summary>
    /// 作用:设置开关的状态
    /// </summary>
    public enum SwtichObjType
    {
        /// <summary>
        ///  只打开自己
        /// </summary>
        Self,

        /// <summary>
        ///  打开两个,一个打开,一个关闭
        /// </summary>
        Two
    }

}
