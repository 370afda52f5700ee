using System;
using System.Collections;
using UnityEngine;

namespace garmeLin
{
    /// <summary>
    /// 网络请求
    /// </summary>
    public class HttpHelper : MonoSingleton<HttpHelper>
    {
        /// <summary>
        /// GET, or POST when a form is given. success runs only when the answer parses and its code
        /// is 1; any other outcome calls fail, when one is given.
        /// </summary>
        public static void GetRequest<T>(string url, Action<T> success, Action fail = null, WWWForm form = null) where T : IHttpJson
        {
            MonoSingleton<HttpHelper>.Instance.StartCoroutine(IEGetRequest(url, success, fail, form));
        }

        static IEnumerator IEGetRequest<T>(string url, Action<T> success, Action fail, WWWForm form) where T : IHttpJson
        {
            WWW www = form == null ? new WWW(url) : new WWW(url, form);
            yield return www;
            T json = default(T);
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    json = JsonUtility.FromJson<T>(www.text);
                }
                catch (Exception e)
                {
                    Log.ICatching(url + " : " + e.Message);
                }
            }
            else
            {
                Log.ICatching(url + " : " + www.error);
            }

            if (json != null && json._code == 1)
            {
                success(json);
            }
            else if (fail != null)
            {
                fail();
            }
        }
    }
}
