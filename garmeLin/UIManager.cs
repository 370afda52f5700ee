/*
 * Creates and tracks UI panels under a persistent root with one parent transform per layer:
 * Bottom, Normal, Fixed, PopUp and Top. Panels that implement IUIPanel are loaded from Resources
 * by their type name, cached, initialized once and shown on each open. Plain GameObjects are
 * cloned and tracked separately under their source's name. Awake must run before any open, because
 * every open parents under Root. Closing drops the cache entry so the next open builds a new
 * instance, while hiding keeps it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

namespace garmeLin
{
    public class UIManager : MonoSingleton<UIManager>
    {
        private static readonly string UIPath = "Prefabs/UI/";

        /// <summary>
        /// 保存上次打开的界面用于返回操作
        /// </summary>
        public IUIPanel SaveLastUI = null;

        /// <summary>
        /// Open panels keyed by class name. An entry exists from first open until ClosePanel or
        /// CloseAllUI removes it.
        /// </summary>
        Dictionary<string, IUIPanel> mDictUI = new Dictionary<string, IUIPanel>();

        /// <summary>
        /// Limits the network check in Init to the first Init call.
        /// </summary>
        bool IsInit = false;//初始化

        /// <summary>
        /// Clones made by ShowNotInheritUIPanel, keyed by the source object's name. A value
        /// compares equal to null once Unity destroys the clone, and the methods below prune such
        /// entries.
        /// </summary>
        Dictionary<string, GameObject> mDictNotInheritUI = new Dictionary<string, GameObject>();
        /// <summary>
        /// Added lazily by HideRootGroup and null until then.
        /// </summary>
        CanvasGroup RootGroup;
        public UIRoot Root
        {
            get;
            private set;
        }
        private void Awake()
        {
            // The root prefab is instantiated, given a UIRoot component whose layer transforms
            // every open call parents to, and kept across scene loads.
            Root = Instantiate(Resources.Load<GameObject>(UIPath + "UIRoot")).AddComponent<UIRoot>().Name("UIRoot");
            DontDestroyOnLoad(Root);
        }

        /// <summary>
        /// 初始化时执行
        /// </summary>
        public void Init()
        {
            // These two panels open on every Init call. Because OpenPanel reuses cached panels,
            // repeated calls only show them again.
            OpenPanel<UIBottomNavigationBar>(UIType.Fixed);
            OpenPanel<UIDiscoverPanel>();

            if (!IsInit)
            {
                IsInit = true;
                // On the first Init only: if any network is reachable the download popup opens,
                // otherwise a 1.5 second tip is shown.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                    OpenPanel<UIDownloadDatabase>(UIType.PopUp);
                else
                    ShowTips("无网络连接，请检查配置", 1.5f);
            }
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public T OpenPanel<T>(UIType uIType = UIType.Normal, params object[] uiData) where T : UIPanel
        {
            // The class name is both the key and the prefab name, so UIDiscoverPanel loads
            // Prefabs/UI/UIDiscoverPanel.
            string panelName = typeof(T).Name;
            if (!mDictUI.ContainsKey(panelName))
            {
                UnityEngine.Object PanalObj = Resources.Load(UIPath + panelName);
                if (PanalObj == null)
                {
                    Log.IColor("UI prefabs is null :  " + panelName, 0);
                    return null;
                }

                GameObject UIPrefabs = Instantiate(PanalObj.Name(panelName)) as GameObject;
                // Layer values without a case fall back to the Normal parent.
                switch (uIType)
                {
                    case UIType.Bottom:
                        UIPrefabs.transform.SetParent(Root.UIBottomPanel);
                        break;
                    case UIType.Normal:
                        UIPrefabs.transform.SetParent(Root.UINormalPanel);
                        break;
                    case UIType.Fixed:
                        UIPrefabs.transform.SetParent(Root.UIFixedPanel);
                        break;
                    case UIType.PopUp:
                        UIPrefabs.transform.SetParent(Root.UIPopUpPanel);
                        break;
                    case UIType.Top:
                        UIPrefabs.transform.SetParent(Root.UITopPanel);
                        break;
                    default:
                        UIPrefabs.transform.SetParent(Root.UINormalPanel);
                        break;
                }
                
                RectTransform rt = UIPrefabs.transform as RectTransform;
                UIPrefabs.Name(panelName);
                // Zero offsets with anchors from 0 to 1 stretch the panel to fill its layer
                // parent.
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
                rt.anchoredPosition3D = Vector3.zero;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                UIPrefabs.transform.LocalIdentity();

                IUIPanel panel = UIPrefabs.GetComponent<IUIPanel>();
                if (panel == null)
                {
                    Log.W("UIPrefabs  script is null:" + panelName);
                    return null;
                }
                mDictUI.Add(panelName, panel);
                // Init receives uiData only when the panel is first created. Later opens of a
                // cached panel ignore uiData and only call Show.
                panel.Init(uiData);
            }
            mDictUI[panelName].Show();
            return mDictUI[panelName] as T;
        }
        /// <summary>
        /// 关闭panel
        /// </summary>
        public void ClosePanel<T>() where T : UIPanel
        {
            string panelName = typeof(T).Name;
            ClosePanel(panelName);
        }

        public void ClosePanel(string panelName)
        {
            IUIPanel panel = null;
            if (mDictUI.TryGetValue(panelName, out panel))
            {
                panel.Close();
                // Dropping the entry means the next OpenPanel of this type loads and initializes a
                // new instance.
                mDictUI.Remove(panelName);
            }
            else
            {
                Log.IColor("Close Panel is null:" + panelName, Color.green, 0);
            }
        }
        /// <summary>
        /// 隐藏面板
        /// </summary>
        public void HidePanel<T>() where T : UIPanel
        {
            string panelName = typeof(T).Name;
            IUIPanel panel = null;

            if (mDictUI.TryGetValue(panelName, out panel))
            {
                // The entry stays cached, so a later OpenPanel shows the same instance without
                // running Init again.
                panel.Hide();
            }
            else
            {
                Log.W("Hide Panel is null:" + panelName);
            }
        }

        /// <summary>
        /// 获取界面
        /// </summary>
        public T GetPanel<T>() where T : UIPanel
        {
            string panelName = typeof(T).Name;
            IUIPanel panel = null;
            if (mDictUI.TryGetValue(panelName, out panel))
            {
                return panel as T;
            }
            Log.I("fing panel is null:" + panelName, 0);
            return null;
        }

        /// <summary>
        /// 关闭所有界面
        /// </summary>
        public void CloseAllUI()
        {
            foreach (var it in mDictUI)
            {
                Log.IColor(it.Key, Color.green, 0);
                it.Value.Close();
            }
            // Clearing after the loop keeps the dictionary unchanged while it is being enumerated.
            mDictUI.Clear();
        }
        /// <summary>
        /// 隐藏所有界面
        /// </summary>
        public void HideAllUI()
        {
            foreach (var it in mDictUI)
            {
                // Unlike CloseAllUI, entries remain, so each panel can be shown again by
                // OpenPanel.
                it.Value.Hide();
            }
        }

        /// <summary>
        /// 显示界面
        /// </summary>
        /// <returns></returns> 
        public GameObject ShowNotInheritUIPanel(GameObject uIpanel, UIType uIType = UIType.Normal)
        {
            // Cached by the source object's name, so two different sources with the same name
            // share one clone.
            if (!mDictNotInheritUI.ContainsKey(uIpanel.name))
            {
                GameObject UIPrefabs = Instantiate(uIpanel);
                switch (uIType)
                {
                    case UIType.Bottom:
                        UIPrefabs.transform.SetParent(Root.UIBottomPanel);
                        break;
                    case UIType.Normal:
                        UIPrefabs.transform.SetParent(Root.UINormalPanel);
                        break;
                    case UIType.Fixed:
                        UIPrefabs.transform.SetParent(Root.UIFixedPanel);
                        break;
                    case UIType.PopUp:
                        UIPrefabs.transform.SetParent(Root.UIPopUpPanel);
                        break;
                    case UIType.Top:
                        UIPrefabs.transform.SetParent(Root.UITopPanel);
                        break;
                    default:
                        UIPrefabs.transform.SetParent(Root.UINormalPanel);
                        break;
                }
                RectTransform rt = UIPrefabs.transform as RectTransform;
                UIPrefabs.Name(uIpanel.name);
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
                rt.anchoredPosition3D = Vector3.zero;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                UIPrefabs.transform.LocalIdentity();
                mDictNotInheritUI.Add(uIpanel.name, UIPrefabs);
            }
            // A cached clone that Unity has destroyed compares equal to null. The entry is removed
            // and the method recurses to build a fresh clone, which the final lookup then returns.
            if (mDictNotInheritUI[uIpanel.name] == null)
            {
                mDictNotInheritUI.Remove(uIpanel.name);
                ShowNotInheritUIPanel(uIpanel, uIType);
            }
            return mDictNotInheritUI[uIpanel.name];
        }
        /// <summary>
        /// 隐藏界面
        /// </summary>
        public void HideNotInheritUIPanel(string panelName)
        {
            if (mDictNotInheritUI.ContainsKey(panelName))
            {
                if (mDictNotInheritUI[panelName] != null)
                {
                    // Hiding only deactivates the clone and keeps it cached. ShowNotInheritUIPanel
                    // does not call SetActive, so reactivating it is up to the caller. A destroyed
                    // clone is pruned instead.
                    mDictNotInheritUI[panelName].SetActive(false);
                }
                else
                {
                    mDictNotInheritUI.Remove(panelName);
                }
            }
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        public void CloseNotInheritUIPanel(string panelName)
        {
            if (mDictNotInheritUI.ContainsKey(panelName))
            {
                if (mDictNotInheritUI[panelName] != null)
                {
                    // Unity defers Destroy to the end of the frame, but the entry is removed now,
                    // so a show in the same frame builds a new clone.
                    Destroy(mDictNotInheritUI[panelName]);
                    mDictNotInheritUI.Remove(panelName);
                }
                else
                {
                    mDictNotInheritUI.Remove(panelName);
                }
            }
        }


        /// <summary>
        /// 关闭所有UI
        /// </summary>
        public void CloseAllNotInheritUIPanel()
        {
            foreach (KeyValuePair<string, GameObject> item in mDictNotInheritUI)
            {
                Destroy(item.Value);
            }
            mDictNotInheritUI.Clear();
        }




        /// <summary>
        /// 隐藏界面根节点，一般用于测试场景或播放视频时
        /// </summary>
        public void HideRootGroup()
        {
            if (RootGroup == null)
            {
                // The CanvasGroup is added once and reused by later hides and shows.
                RootGroup = Root.gameObject.AddComponent<CanvasGroup>();
            }
            // Zero alpha hides every panel under the root, and turning off raycast blocking stops
            // them from receiving pointer input.
            RootGroup.alpha = 0;
            RootGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// 显示界面根节点
        /// </summary>
        public void ShowRootGroup()
        {
            // Does nothing if the root was never hidden, since no CanvasGroup exists yet.
            if (RootGroup != null)
            {
                RootGroup.alpha = 1;
                RootGroup.blocksRaycasts = true;
            }
        }


        /// <summary>
        /// 弹出提示字样
        /// </summary>
        /// <param name="tips"></param>
        /// <param name="closetime">持续时间</param>
        /// <returns></returns>
        public Tweener ShowTips(string tips, float closetime = 1.5f)
        {
            // Opens or reuses UITipsPanel on the Top layer and returns the tween from its
            // ShowTips. If the prefab or its panel script is missing, OpenPanel returns null and
            // this call throws.
            return OpenPanel<UITipsPanel>(UIType.Top).ShowTips(tips, closetime);

        }

        public static void ShowTipsBox(string tips, float closetime = 1.5f)

        {
            // A static shortcut through the singleton instance, for callers without a UIManager
            // reference.
            MonoSingleton<UIManager>.Instance.ShowTips(tips, closetime);
        }
    }
}
