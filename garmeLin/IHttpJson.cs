/*
 * Contract for request types exposing a read-only integer code and JSON text.
 */
namespace garmeLin
{
    /// <summary>
    /// 所有网络请求基类的接口
    /// </summary>
    public interface IHttpJson
    {
        int _code
        {
            get;
        }
        string ToJson();
    }
}
