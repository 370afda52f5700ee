/*
 * Holds the version-check response for JsonUtility; data.json is itself a JSON string, which
 * GetJsonClass parses into DatabaseMD5.
 */
using UnityEngine;

namespace garmeLin
{
    [System.Serializable]
    public class CompareVersionsJson : IHttpJson
    {
        public int code;
        public string msg;
        public int time;
        public CompareVersionData data;

        /// <summary>
        /// Exposes code through IHttpJson.
        /// </summary>
        public int _code
        {
            get
            {
                return code;
            }
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    [System.Serializable]
    public class CompareVersionData
    {
        public int id;

        public string name;

        public string mark;

        public string json;             // 查看更新的内容里面就包含该项目的详细信息

        public string limitVersion;

        /// <summary>
        /// Parses the nested string on every call and returns a new object each time.
        /// </summary>
        public DatabaseMD5 GetJsonClass()
        {
            return JsonUtility.FromJson<DatabaseMD5>(json);
        }
    }
}
