/*
 * Entry component whose Start passes the inspector log switch and level to AppManager.Init, which
 * does its full setup only on the first call.
 */
using UnityEngine;

namespace garmeLin
{
    public class StartUp : MonoBehaviour    // 游戏最开始同时 可起到快捷设置的作用
    {
        [Header("是否显示log")]
        [SerializeField]
        private bool isShowLog;
        [Header("Log显示等级")]
        [SerializeField]
        private int logLevel;

        void Start()
        {
            // 初始化定义class
            AppManager.Instance.Init(isShowLog,logLevel);
        }
    }
}
