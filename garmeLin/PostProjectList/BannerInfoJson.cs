/*
 * JsonUtility shapes for the banner response: a code/msg/time header and an array of BannerInfo,
 * each of which can carry a full HomeProjectList in projectInfo.
 */
using UnityEngine;

namespace garmeLin.PostProjectList
{
    [System.Serializable]
    public class BannerInfoJson : IHttpJson
    {
        public int code;
        public string msg;
        /// <summary>
        /// time is a string here, unlike the int in CompareVersionsJson.
        /// </summary>
        public string time;
        public BannerInfo[] data;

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
    public class BannerInfo
    {
        public int id;
        public string status;
        public string download_address;
        public string image;
        public int hy_project_id;

        public HomeProjectList projectInfo;   // 从网络上新增添的字段
    }
}
