/*
 * The reply to a feedback submission, read as code, message and time, with code exposed through
 * IHttpJson.
 */
using UnityEngine;

namespace garmeLin
{
    /// <summary>
    /// 发送意见反馈返回Json
    /// </summary>
    public class SendSuggestJson : IHttpJson
    {
        public int code;
        public string msg;
        public string time;

        public int _code => code;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
