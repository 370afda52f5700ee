/*
 * Serializable wrapper around a list of DatabaseInfo entries; the constructor starts the list
 * empty, so a new instance can be added to without a null check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace garmeLin
{
    [System.Serializable]
    public class DatabaseMD5
    {
        public List<DatabaseInfo> DatabaseInfos;    // 有关这些信息是从服务器下载哪个压缩文件 然后解压的时候储存的

        public DatabaseMD5()
        {
            DatabaseInfos = new List<DatabaseInfo>();
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
