/*
 * Launch step: when online it fetches the project list, stores it on AppManager and in
 * PlayerPrefs, then loads Main; when offline or on failure it loads Main without touching either.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using garmeLin.PostProjectList;

namespace garmeLin
{
    /// <summary>
    /// 启动App逻辑
    /// </summary>
    public class StartUpPageControl : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            PreloadingData();
        }

        void PreloadingData()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)       // 连网
            {
                HttpHelper.GetRequest(AppConst.Post_ProjectList, (PostProjectListJson _jsonClass) =>
                {
                    MonoSingleton<AppManager>.Instance.ProjectJson = _jsonClass;    // 返回顶层类

                    // Stored as JSON under PlayerKeysProjectList, replacing any earlier copy.
                    PlayerPrefs.SetString("PlayerKeysProjectList",_jsonClass.ToJson());     // 把获取的项目列表所有数据存过来 从服务器上
                    SceneManager.LoadScene("Main");
                }, () =>
                {
                    // Failure callback: ProjectJson keeps whatever value it already had.
                    Log.I("Not net");
                    SceneManager.LoadScene("Main");   //此处写入自己跳转逻辑
                });
            }
            else         //  请求不到json文件
            {
                Log.I("Not net");
                // 检查SD卡 是否被下载过了   如果没网  也可以继续识别  
                SceneManager.LoadScene("Main");       // 进入主页面
            }
        }
    }
}
