using System.Collections;
using System.IO;
using UnityEngine;
using Vuforia;

namespace garmeLin
{
    /// <summary>
    /// 识别图事件：识别到时下载或读取缓存的资源包并显示内容
    /// </summary>
    public class TrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        private TrackableBehaviour mTrackableBehaviour;
        private AssetBundle mBundle;
        private GameObject mContent;
        /// <summary>
        /// Set while a package loads, so a second find in that time does not start another
        /// download.
        /// </summary>
        private bool isLoading;

        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else if (MonoSingleton<ARManager>.Instance.CurTrackableEventHandler == this)
            {
                // Losing the target keeps its content on screen.
                MonoSingleton<ARManager>.Instance.CurTrackableEventHandler = null;
            }
        }

        private void OnTrackingFound()
        {
            ARManager arManager = MonoSingleton<ARManager>.Instance;
            // In scan mode a target loads only while scanning is on, and finding one turns it off.
            if (arManager.GetIsLoadALl)
            {
                if (!arManager.OpenSanEffect)
                {
                    return;
                }
                arManager.OpenSanEffect = false;
            }
            arManager.CurTrackableEventHandler = this;
            arManager.CurTrackableName = mTrackableBehaviour.TrackableName;
            // A target found again with its content loaded only becomes current; nothing reloads.
            if (mContent == null && !isLoading)
            {
                StartCoroutine(LoadContent(mTrackableBehaviour.TrackableName));
            }
        }

        /// <summary>
        /// The package is a zip holding the bundle ("bundle") and its videos ("Video/..."); it is
        /// downloaded once, and a set PlayerPrefs key with the bundle on disk marks it cached.
        /// </summary>
        private IEnumerator LoadContent(string trName)
        {
            isLoading = true;
            string abPath = AppConst.Cache_AB_Path + trName;
            string videoPath = AppConst.Cache_Video_Path + trName;
            // A missing key or a missing bundle file means a fresh download.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString(trName)) || !File.Exists(abPath))
            {
                string url = MonoSingleton<AppManager>.Instance.GetDownloadABPath(trName);
                WWW www = new WWW(url);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    isLoading = false;
                    // Nothing is shown, so scanning goes on.
                    MonoSingleton<ARManager>.Instance.OpenSanEffect = true;
                    Log.ICatching("资源包下载失败：" + www.error);
                    MonoSingleton<UIManager>.Instance.ShowTips("无网络连接，请检查配置", 1.5f);
                    yield break;
                }
                IOExtension.CreateDirIfNotExists(AppConst.Cache_AB_Path);
                IOExtension.CreateDirIfNotExists(videoPath);
                using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(new MemoryStream(www.bytes)))
                {
                    foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                    {
                        if (!entry.IsFile)
                        {
                            continue;
                        }
                        // Every non-video entry goes to abPath, so with several the last written
                        // stays; Video/ subfolders are flattened.
                        string target = entry.Name.StartsWith("Video/") ? Path.Combine(videoPath, Path.GetFileName(entry.Name)) : abPath;
                        using (Stream input = zip.GetInputStream(entry))
                        using (FileStream output = File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
                // The key is set only after extraction finishes, so an aborted extraction leaves
                // the cache marked empty.
                PlayerPrefs.SetString(trName, url);
            }

            mBundle = AssetBundle.LoadFromFile(abPath);
            ARManager arManager = MonoSingleton<ARManager>.Instance;
            // The prefab and the texture are both looked up under the target name.
            mContent = Instantiate(mBundle.LoadAsset<GameObject>(trName), arManager.TrAr);
            mContent.Name(trName);
            arManager.ShowImage = mBundle.LoadAsset<Texture2D>(trName);
            Transform map = mContent.transform.Find("Map");
            arManager.CurMapObj = map != null ? map.gameObject : null;
            mContent.GetComponentInChildren<ABMain>(true).Init(mBundle, videoPath);
            // Clearing always acts on the target that loaded last.
            arManager.ClearAction = CloseTrackable;
            arManager.TrAr.GetComponent<enlarge>().enabled = true;
            isLoading = false;
            MonoSingleton<UIManager>.Instance.OpenPanel<UIOnTrackingFound>(UIType.Normal, trName);
        }

        /// <summary>
        /// 清除识别内容
        /// </summary>
        public void CloseTrackable()
        {
            if (mContent != null)
            {
                Destroy(mContent);
                // Nulling right away lets the next find reload, since Destroy takes effect only at
                // the end of the frame.
                mContent = null;
            }
            if (mBundle != null)
            {
                // Unload(true) also destroys assets loaded from the bundle, such as the ShowImage
                // texture, so it is cleared below.
                mBundle.Unload(true);
                mBundle = null;
            }
            ARManager arManager = MonoSingleton<ARManager>.Instance;
            arManager.ShowImage = null;
            arManager.CurMapObj = null;
            arManager.ClearAction = null;
        }
    }
}
