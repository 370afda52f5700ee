/*
 * Acts as the app-wide controller, reached through MonoSingleton<AppManager>.Instance. Init must
 * run first: StartUp calls it at launch, and any later call only restores the bottom bar and the
 * last panel. StartUpPageControl fills ProjectJson with the server project list. The lookup
 * methods walk its two levels, the groups in data and the entries in each subInfo, and match on
 * TrackableName. The class also captures the main camera to a JPG, and before entering the AR
 * scene it requires either a network connection or a saved PlayerPrefs entry.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using garmeLin.PostProjectList;
using System;
using Vuforia;

namespace garmeLin
{
    public class AppManager : MonoSingleton<AppManager> // 继承全局单例管理器
    {
        [HideInInspector]
        public PostProjectListJson ProjectJson;       // 项目顶层json列表储存量

        /// <summary>
        /// Reports only whether the device has a network route, not whether the server actually
        /// answers.
        /// </summary>
        public bool curIsHaveNet
        {
            get
            {
                return Application.internetReachability != NetworkReachability.NotReachable;
            }
        }
        
        public bool isInit { get; private set; }    // 是否首次运行

        /// <summary>
        /// 初始化各管理器类
        /// </summary>
        public void Init(bool isShow, int logLev)    // 传入是否显示log 及log等级
        {
            // isInit is set before UIManager.Init runs, so any call back into Init from there
            // takes the restore branch below.
            if (!isInit)   // 首次运行
            {
                // With logging off, the Unity logger is disabled outright; with it on, a level of
                // 0 leaves Log at whatever level it already had.
                if (!isShow)
                {
                    //禁用日志
                    Debug.logger.logEnabled = false;
                }
                else if (logLev != 0)
                {
                    //否则显示日志内容
                    Log.SetLogLevel(logLev);    // 传入数值
                }

                Application.targetFrameRate = 30;   //锁定程序运行帧率
                // Subscribed only in the first-run branch, so repeat calls to Init do not add the
                // handler again and show the tip more than once.
                Application.lowMemory += Application_lowMemory;

                MonoSingleton<AudioManager>.Instance.Init();    // 初始化播放单例

                isInit = true;      // 设置运行状态为true

                MonoSingleton<UIManager>.Instance.Init();       // 初始化加载ui单例
            }
            else    // 非首次运行
            {
                MonoSingleton<UIManager>.Instance.OpenPanel<UIBottomNavigationBar>(UIType.Fixed);   // 重新打开底部导航栏
                MonoSingleton<UIManager>.Instance.SaveLastUI.Show();                     // 当场景的scene改变时 回来依然是无论哪次运行的最后哪个UI
            }
        }

        private void Application_lowMemory()    // 过低内存管理
        {
            MonoSingleton<UIManager>.Instance.ShowTips("内存不足",1.5f);
        }


        /// <summary>
        /// The callback receives the texture and from then on owns it; with no callback, the
        /// texture is destroyed after the file is written.
        /// </summary>
        public void CamerMainScreenShoot(Action<Texture2D> action)
        {
            StartCoroutine(ScreenShoot(action));
        }

        IEnumerator ScreenShoot(Action<Texture2D> action)
        {
            yield return new WaitForEndOfFrame();   // 等当前帧渲染结束
            // A screen-sized target with a 24-bit depth buffer; the camera points at it only for
            // this one Render call and then goes back to drawing to the screen.
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
            Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            Camera.main.targetTexture = rt;
            Camera.main.Render();
            Camera.main.targetTexture = null;                   // 刚才的main相机渲染那一帧的张贴图
            // ReadPixels copies from the active render texture, so rt is made active just for the
            // copy and reset before it is destroyed.
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            RenderTexture.active = null;
            Destroy(rt);
            // Waits one more frame before the JPG encode and the file write.
            yield return 0;
            byte[] bytes = screenShot.EncodeToJPG();
            IOExtension.CreateDirIfNotExists(AppConst.Tem_Image_Path);
            // Writes to the same temp path every call, so only the latest capture stays on disk.
            File.WriteAllBytes(AppConst.Tem_ScreenShoot_Path, bytes);
            if (action != null)
            {
                // Apply uploads the read pixels to the GPU so the texture can be displayed; it is
                // skipped when no caller will use the texture.
                screenShot.Apply();
                action(screenShot);
            }
            else
            {
                Destroy(screenShot);
            }
        }

        public void GotoARScenesEvent(IUIPanel uIPanel)
        {
            // Offline, entry is allowed only when PlayerPrefs holds a non-empty value under the
            // current trackable name; online, the loading panel always opens.
            if (Application.internetReachability == NetworkReachability.NotReachable)  // 如果没网
            {
                if (string.IsNullOrEmpty(PlayerPrefs.GetString(MonoSingleton<ARManager>.Instance.CurTrackableName)))
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("无网络连接，请检查配置",1.5f);
                    return;
                }
                    
                // uIPanel is handed to the loading panel together with the scene name.
                MonoSingleton<UIManager>.Instance.OpenPanel<UILoadingPanel>(UIType.PopUp).LoadSenceName("ARScene", uIPanel);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.OpenPanel<UILoadingPanel>(UIType.PopUp).LoadSenceName("ARScene", uIPanel);
            }
             
        }

        /// <summary>
        /// 传入trName返回当前AB资源下载路径
        /// </summary>
        /// <param name="TrName"></param>
        /// <returns></returns>
        public string GetDownloadABPath(string TrName)       // 获取下载 ab包整包（ar体验相关资源、视频、音频等资源压缩包）
        {
            // With no match, or with a null ProjectJson, the result is the bare Download_Address.
            string downPath = string.Empty;

            if (ProjectJson != null)
            {
                foreach (var PJL in ProjectJson.data)       // 第一层（每个home projects list）
                {
                    foreach (var sInfo in PJL.subInfo)          // 每个child-projects 
                    {
                        // There is no break, so when several entries share a name the last one
                        // visited wins: matches in groups 1 and 3 return group 3's path.
                        if (sInfo.TrackableName == TrName)      // name = child-projects - trackable name
                        {
                            downPath = sInfo.downLoadAndFile;   // 获取Android端资源的下载链接
                        }
                    }
                }
            }
            return AppConst.Download_Address + downPath;
        }

        public bool IsHaveTraName(PostProjectListJson json, string name)
        {
            bool isHave = false;

            foreach (var PJL in json.data)
            {
                foreach (var sInfo in PJL.subInfo)
                {
                    if (sInfo.TrackableName == name)
                    {
                        isHave = true;
                        // break leaves only the inner loop, so the outer loop keeps scanning after
                        // a hit, which does not change the result.
                        break;
                    }
                }
            }

            return isHave;
        }

        public string ByTraNameReturnXmlName(PostProjectListJson json,string TraName)
        {
            string lib = string.Empty;

            foreach (var PJL in json.data)
            {
                foreach (var sInfo in PJL.subInfo)
                {
                    if (sInfo.TrackableName == TraName)
                    {                        
                        lib = PJL.name;  // xml_string
                        // Because the outer loop continues, a later group holding the same name
                        // overwrites lib; an empty string means nothing matched.
                        break;             // 注意找到一个就跳出第二重循环。break指跳出的是当前最近的循环，即第二个。
                    }
                }
            }

            return lib;
        }

        /// <summary>
        /// Returns {group id, entry id} for the trackable name, or {0, 0} when ProjectJson is null
        /// or nothing matches.
        /// </summary>
        public int[] ByTraNameReturnProjectId(string TraName)
        {
            int[] array = new int[2];

            if (ProjectJson != null)
            {
                foreach (var PJL in ProjectJson.data)
                {
                    foreach (var sInfo in PJL.subInfo)
                    {
                        if (sInfo.TrackableName == TraName)
                        {
                            array[0] = PJL.id;
                            array[1] = sInfo.id;
                            // As in the other lookups, a match in a later group overwrites an
                            // earlier one.
                            break;
                        }
                    }
                }
            }

            return array;
        }


        /// <summary>
        /// Static, yet it still goes through the ARManager singleton, which creates that object if
        /// none exists. It empties the cached asset-bundle folder and deletes one PlayerPrefs key
        /// for each name in TotalXmlName.
        /// </summary>
        public static void CleaARabPathAndPlayerSet()
        {
            IOExtension.EmptyDirIfExists(AppConst.Cache_AB_Path);
            for (int i = 0; i < MonoSingleton<ARManager>.Instance.TotalXmlName.Count; i++)
            {
                PlayerPrefs.DeleteKey(MonoSingleton<ARManager>.Instance.TotalXmlName[i]);
            }
        }
    }
}
