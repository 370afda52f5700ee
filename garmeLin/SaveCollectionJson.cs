/*
 * A saved collection stored as a list of project ids, each with its chosen sub-project ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace garmeLin
{
    /// <summary>
    /// 收藏json类
    /// </summary>
    [System.Serializable]
    public class SaveCollectionJson : IHttpJson
    {
        public List<ProjectId> data;

        /// <summary>
        /// There is no code field, so _code is fixed at 1 to satisfy IHttpJson.
        /// </summary>
        public int _code => 1;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    [System.Serializable]
    public class ProjectId
    {
        public int projectId;

        public List<int> SubIdList;
    }
}
