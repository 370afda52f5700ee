/*
 * Routes clicks on the three bottom buttons into UIManager calls that open the chosen page and
 * hide the page that NavBarState names. Each switch then updates NavBarState and the
 * default/selected icons of the two buttons involved. The scan button also has a first-visit path:
 * until isInitSacan is set, it fetches banner data from the network and caches the JSON in
 * PlayerPrefs, or when offline reads that cache, and passes the data to the scan page. OnInit must
 * run before any click, since it seeds the state that every handler branches on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    /// <summary>
    /// Bottom bar that keeps exactly one of the discover, scan and profile pages open;
    /// NavBarState records which one, and every switch opens the new page, hides the old one and
    /// swaps the two button icons together.
    /// </summary>
    public class UIBottomNavigationBar : UIPanel
    {
        /// <summary>
        /// Assigned in the inspector; each button needs children named ImgDefault and ImgSelect for
        /// SetBtnImg to find.
        /// </summary>
        [SerializeField]
        Button m_DisCoverBtn, m_ScanningBTn, m_MeBtn;

        /// <summary>
        /// Current page; each handler reads it to choose which panel to hide and which icon to
        /// reset, so it has to match what UIManager is showing.
        /// </summary>
        NavBarBtnState NavBarState;

        /// <summary>
        /// 是否处于第一次加载状态
        /// </summary>
        bool isInitSacan;
        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            // The bar starts on the discover page without calling SetBtnImg, so the starting icons
            // are whatever the buttons already show.
            NavBarState = NavBarBtnState.DisCover;
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            m_DisCoverBtn.onClick.AddListener(DiscoverOnClickEvent);
            m_ScanningBTn.onClick.AddListener(ScanningOnClickEvent);
            m_MeBtn.onClick.AddListener(MeOnClickEvent);
        }


        /// <summary>
        /// 底部导航栏点击发现
        /// </summary>
        void DiscoverOnClickEvent()
        {
            // Only shows a tip when offline; it does not return, so the switch to discover still
            // happens.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MonoSingleton<UIManager>.Instance.ShowTips("无网络连接，请检查配置", 1.5f);
            }
            // Clicking the active tab does not switch pages; the discover panel is moved to the
            // top instead.
            if (NavBarState == NavBarBtnState.DisCover)
            {
                MonoSingleton<UIManager>.Instance.GetPanel<UIDiscoverPanel>().MoveToTop();

                return;
            }

            //如果当前为扫一扫界面
            if (NavBarState == NavBarBtnState.Scan)
            {
                MonoSingleton<UIManager>.Instance.OpenPanel<UIDiscoverPanel>(UIType.Normal);
                MonoSingleton<UIManager>.Instance.HidePanel<UIScanPanel>();

                NavBarState = NavBarBtnState.DisCover;
                SetBtnImg(m_DisCoverBtn, true);
                SetBtnImg(m_ScanningBTn, false);
            }
            else//个人界面
            {
                // Reached for any state other than DisCover or Scan, which here means Me.
                MonoSingleton<UIManager>.Instance.OpenPanel<UIDiscoverPanel>(UIType.Normal);
                MonoSingleton<UIManager>.Instance.HidePanel<UIMePanel>();

                NavBarState = NavBarBtnState.DisCover;
                SetBtnImg(m_DisCoverBtn, true);
                SetBtnImg(m_MeBtn, false);
            }
        }

        /// <summary>
        /// 底部导航栏点击扫描
        /// </summary>
        void ScanningOnClickEvent()
        {
            //如果没有初始化一遍
            if (!isInitSacan)
            {
                // The first scan visit needs banner data; offline, the PlayerPrefs entry under
                // this key is the only source.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    string _bannerJson = PlayerPrefs.GetString("PlayerKeysBannerList");
                    if (String.IsNullOrEmpty(_bannerJson)) // 木有缓存
                    {
                        // With no cache, the scan page still opens, only without banner data, and
                        // isInitSacan stays false, so the next click tries to load again.
                        MonoSingleton<UIManager>.Instance.ShowTips("无网络连接，请检查配置", 1.5f);
                        // Clicking scan while already on scan matches neither branch here or below
                        // and does nothing.
                        if (NavBarState == NavBarBtnState.DisCover)
                        {
                            MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal);
                            MonoSingleton<UIManager>.Instance.HidePanel<UIDiscoverPanel>();

                            NavBarState = NavBarBtnState.Scan;
                            SetBtnImg(m_DisCoverBtn, false);
                            SetBtnImg(m_ScanningBTn, true);

                        }
                        else if (NavBarState == NavBarBtnState.Me)
                        {
                            MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal);
                            MonoSingleton<UIManager>.Instance.HidePanel<UIMePanel>();

                            NavBarState = NavBarBtnState.Scan;
                            SetBtnImg(m_ScanningBTn, true);
                            SetBtnImg(m_MeBtn, false);
                        }
                    }
                    else //无网络但有 json 缓存，加载缓存
                    {
                        // Set before parsing, so later clicks take the plain path and do not read
                        // the cache again.
                        isInitSacan = true;

                        // The cached string is the one the online path wrote with ToJson.
                        PostProjectList.BannerInfoJson _jsonClass = JsonUtility.FromJson<PostProjectList.BannerInfoJson>(_bannerJson);

                        if (NavBarState == NavBarBtnState.DisCover)
                        {
                            MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal, _jsonClass);
                            MonoSingleton<UIManager>.Instance.HidePanel<UIDiscoverPanel>();

                            NavBarState = NavBarBtnState.Scan;
                            SetBtnImg(m_DisCoverBtn, false);
                            SetBtnImg(m_ScanningBTn, true);

                        }
                        else if (NavBarState == NavBarBtnState.Me)
                        {
                            MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal, _jsonClass);
                            MonoSingleton<UIManager>.Instance.HidePanel<UIMePanel>();

                            NavBarState = NavBarBtnState.Scan;
                            SetBtnImg(m_ScanningBTn, true);
                            SetBtnImg(m_MeBtn, false);
                        }
                    }

                }
                else
                { //手机正常联网
                    // The request is asynchronous: isInitSacan stays false until the callback
                    // runs, so clicks made before then send another request. The callback reads
                    // NavBarState when it runs, so a tab change made in the meantime decides which
                    // panel gets hidden.
                    HttpHelper.GetRequest<PostProjectList.BannerInfoJson>(AppConst.Post_BannerInfo, (PostProjectList.BannerInfoJson _jsonClass) =>
                    {
                        isInitSacan = true;

                        // Refreshes the offline cache each time an online first load succeeds.
                        PlayerPrefs.SetString("PlayerKeysBannerList", _jsonClass.ToJson()); // 缓存广告信息；

                        if (NavBarState == NavBarBtnState.DisCover)
                        {
                            MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal, _jsonClass);
                            MonoSingleton<UIManager>.Instance.HidePanel<UIDiscoverPanel>();

                            NavBarState = NavBarBtnState.Scan;
                            SetBtnImg(m_DisCoverBtn, false);
                            SetBtnImg(m_ScanningBTn, true);

                        }
                        else if (NavBarState == NavBarBtnState.Me)
                        {
                            MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal, _jsonClass);
                            MonoSingleton<UIManager>.Instance.HidePanel<UIMePanel>();

                            NavBarState = NavBarBtnState.Scan;
                            SetBtnImg(m_ScanningBTn, true);
                            SetBtnImg(m_MeBtn, false);
                        }
                    }, null, null);
                }
            }
            else
            {
                // After the first load, the scan panel opens without banner data being passed
                // again.
                if (NavBarState == NavBarBtnState.DisCover)
                {
                    MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal);
                    MonoSingleton<UIManager>.Instance.HidePanel<UIDiscoverPanel>();

                    NavBarState = NavBarBtnState.Scan;
                    SetBtnImg(m_DisCoverBtn, false);
                    SetBtnImg(m_ScanningBTn, true);
                }
                else if (NavBarState == NavBarBtnState.Me)
                {
                    MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal);
                    MonoSingleton<UIManager>.Instance.HidePanel<UIMePanel>();


                    NavBarState = NavBarBtnState.Scan;
                    SetBtnImg(m_ScanningBTn, true);
                    SetBtnImg(m_MeBtn, false);
                }
            }
        }

        /// <summary>
        /// 底部导航栏点击我
        /// </summary>
        void MeOnClickEvent()
        {
            // Unlike the other handlers there is no network check; clicking Me while on Me matches
            // neither branch and does nothing.
            if (NavBarState == NavBarBtnState.DisCover)
            {
                MonoSingleton<UIManager>.Instance.OpenPanel<UIMePanel>(UIType.Normal);
                MonoSingleton<UIManager>.Instance.HidePanel<UIDiscoverPanel>();

                NavBarState = NavBarBtnState.Me;
                SetBtnImg(m_DisCoverBtn, false);
                SetBtnImg(m_MeBtn, true);
            }
            else if (NavBarState == NavBarBtnState.Scan)
            {
                MonoSingleton<UIManager>.Instance.OpenPanel<UIMePanel>(UIType.Normal);
                MonoSingleton<UIManager>.Instance.HidePanel<UIScanPanel>();

                NavBarState = NavBarBtnState.Me;
                SetBtnImg(m_ScanningBTn, false);
                SetBtnImg(m_MeBtn, true);
            }
        }

        /// <summary>
        /// 设置按钮图标
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="isShow"></param>
        void SetBtnImg(Button btn, bool isShow)
        {
            // Children are looked up by name on every call; if a child is missing, Find returns
            // null and reading .gameObject throws.
            GameObject ImgDefault = btn.transform.Find("ImgDefault").gameObject;
            GameObject ImgSelect = btn.transform.Find("ImgSelect").gameObject;

            // Exactly one of the two images ends up active: true shows the selected image, false
            // shows the default one.
            ImgDefault.gameObject.SetActive(!isShow);
            ImgSelect.gameObject.SetActive(isShow);
        }



    }
}
