/*
 * Describes the project list response as three levels: the envelope, HomeProjectList groups in
 * data, and SubInfoArray entries in each subInfo. AppManager finds entries by TrackableName and
 * reads the group name and ids, while SubProjectItem shows entries two per row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace garmeLin.PostProjectList
{
    /// <summary>
    /// 项目列表json
    /// </summary>
    [System.Serializable]
    public class PostProjectListJson : IHttpJson
    {
        public int code;
        public string msg;
        public string time;     // 服务器的系统时间戳
        public List<HomeProjectList> data;   // 列表
        public int _code => code;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    [System.Serializable]       // 每个图标
    public class HomeProjectList
    {
        public int id;
        public int version;
        public string status;
        public string name;
        public string download_address;
        public string main_image;
        public List<SubInfoArray> subInfo;
    }

    [System.Serializable]
    public class SubInfoArray
    {
        public int id;
        public int version;
        public string status;
        public string name;
        public string main_image;
        public string databaseName;
        public string TrackableName;
        public string downLoadAndFile;    // andorid的包名
        public string downLoadIosFile;    // ios包名

        /// <summary>
        /// Returns only the Android download name; SubProjectItem treats an empty value as having
        /// no data and shows a tip instead of entering AR.
        /// </summary>
        public string getdownLoadFile
        {
            get
            {
                return downLoadAndFile;       // 2019.01   把ios剔除掉
            }
        }
    }


}
