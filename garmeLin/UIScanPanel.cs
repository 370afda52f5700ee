/*
 * Shows an endless horizontal banner carousel built on SuperScrollView's LoopListView2. It adds
 * one page dot per banner and a blurred background taken from the centred banner's image. Banner
 * data comes as uiData[0] in OnInit. If none was passed, OnShow requests it over HTTP and also
 * stores it in PlayerPrefs. Both paths set BannerCount, build the dots, hook the drag-end and
 * snap-change callbacks, and start the list with a count of -1, so item indices run past both ends
 * and are folded back by modulo. LateUpdate scales items by their distance from the snap centre; a
 * banner click opens its sub-projects or goes straight to AR.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{

    /// <summary>
    /// Pairs the small and big sprite of one page dot. Setting IsShow to true shows the big one and
    /// hides the small one; false does the reverse.
    /// </summary>
    public class DotElem
    {
        public Transform mDotSamll;
        public Transform mDotBig;
        public bool IsShow
        {
            set
            {
                mDotSamll.gameObject.SetActive(!value);
                mDotBig.gameObject.SetActive(value);
            }
        }
    }
    public class UIScanPanel : UIPanel
    {
        [SerializeField]
        private Button m_GotoARScenes;
        [SerializeField]
        private LoopListView2 m_LoopListView;
        [SerializeField]
        private Transform m_TrDotElem;

        [SerializeField]
        private Transform m_BlurPanel;
        [SerializeField]
        private RawImage m_BlurImg;

        private System.Collections.Generic.List<DotElem> m_DotElems = new System.Collections.Generic.List<DotElem>();
        private int BannerCount;

        /// <summary>
        /// Set once the first banner image has loaded into the blur background. From then on, each
        /// snap change copies the centred banner's texture into the blur.
        /// </summary>
        private bool isCache;

        private PostProjectList.BannerInfoJson jsonClass;

        /// <summary>
        /// Lets OnShow fetch data only after OnInit has run and only when OnInit received none.
        /// </summary>
        private bool isInit;
        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            // Without data here, jsonClass stays null and the fetch in OnShow supplies it.
            if (uiData != null && uiData.Length > 0)
            {
                jsonClass = (PostProjectList.BannerInfoJson)uiData[0];
                // BannerCount is the number of banners and is the modulus that maps the endless
                // list's indices back onto the data.
                BannerCount = jsonClass.data.Length;
                InitDots();
                m_LoopListView.mOnEndDragAction = OnEndDrag;
                m_LoopListView.mOnSnapNearestChanged = OnSnapNearestChanged;
                // A total count of -1 leaves the list unbounded, which is why OnGetItemByIndex and
                // UpdateAllDots wrap indices.
                m_LoopListView.InitListView(-1, OnGetItemByIndex);
                // A single banner turns off horizontal dragging, so the one page cannot be swiped
                // away.
                if (BannerCount == 1)
                {
                    m_LoopListView.ScrollRect.horizontal = false;
                }
                m_LoopListView.UpdateSnapHorizontal();
            }
            isInit = true;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Fetches only when init ran without data. When the network is unreachable, nothing is
            // requested and the carousel stays empty.
            if (isInit && jsonClass == null)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    HttpHelper.GetRequest<PostProjectList.BannerInfoJson>(AppConst.Post_BannerInfo, (_jsonClass) =>
                    {
                        jsonClass = _jsonClass;
                        BannerCount = _jsonClass.data.Length;
                        InitDots();
                        PlayerPrefs.SetString("PlayerKeysBannerList", _jsonClass.ToJson());
                        m_LoopListView.mOnEndDragAction = OnEndDrag;
                        m_LoopListView.mOnSnapNearestChanged = OnSnapNearestChanged;
                        m_LoopListView.InitListView(-1, OnGetItemByIndex);
                        if (BannerCount == 1)
                        {
                            m_LoopListView.ScrollRect.horizontal = false;
                        }
                        m_LoopListView.UpdateSnapHorizontal();
                    });
                }
            }
        }
        /// <summary>
        /// 初始化小圆点
        /// </summary>
        private void InitDots()
        {
            // The first child is the dot template. It is cloned once per banner and then hidden;
            // with 3 banners the container holds 3 clones plus the inactive template.
            Transform tr = m_TrDotElem.GetChild(0);
            for (int i = 0; i < BannerCount; i++)
            {
                var m_dotTr = GameObject.Instantiate(tr, m_TrDotElem);
                DotElem dotElem = new DotElem();
                dotElem.mDotSamll = m_dotTr.Find("Small");
                dotElem.mDotBig = m_dotTr.Find("Big");
                dotElem.IsShow = false;
                m_DotElems.Add(dotElem);
            }
            tr.gameObject.SetActive(false);
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();

            m_GotoARScenes.onClick.AddListener(GotoARScenesEvent);
        }



        void LateUpdate()
        {
            m_LoopListView.UpdateAllShownItemSnapData();
            var count = m_LoopListView.ShownItemCount;
            for (int i = 0; i < count; ++i)
            {
                var item = m_LoopListView.GetShownItemByIndex(i);
                // Items shrink with distance from the snap centre. At 375 units the scale is 1 -
                // 0.1 = 0.9, and from 562.5 units on the clamp holds it at 0.85.
                float scale = 1.0f - Mathf.Abs(item.DistanceWithViewPortSnapCenter) / 3750f;
                scale = Mathf.Clamp(scale, 0.85f, 1.0f);
                // Only the item's first child is scaled, so the item's own size in the list stays
                // the same.
                item.transform.GetChild(0).localScale = new Vector3(scale, scale, 1);
            }
        }


        void OnEndDrag()
        {
            // Picks the snap target from the fling velocity and from where the nearest item's
            // left-top corner sits in the viewport.
            float speed = m_LoopListView.ScrollRect.velocity.x;
            int index = m_LoopListView.CurSnapNearestItemIndex;
            LoopListViewItem2 item = m_LoopListView.GetShownItemByItemIndex(index);
            // If the nearest item is not shown, snap data is cleared and no target is set.
            if (item == null)
            {
                m_LoopListView.ClearSnapData();
                return;
            }
            // Below a speed of 20 in either direction, the list settles on the nearest item.
            if (Mathf.Abs(speed) < 20)
            {
                m_LoopListView.SetSnapTargetItemIndex(index);
                return;
            }
            //判断当前最近的item和速度方向，设置下一个要停止的item
            var itemCenterPos = m_LoopListView.GetItemCornerPosInViewPort(item, ItemCornerEnum.LeftTop);
            // With the corner right of 0, positive speed targets the previous item and negative
            // speed keeps the nearest. Left of 0 does the mirror. Exactly 0 moves one item in the
            // direction of the speed.
            if (itemCenterPos.x > 0)
            {
                if (speed > 0)
                {
                    m_LoopListView.SetSnapTargetItemIndex(index - 1);
                }
                else
                {
                    m_LoopListView.SetSnapTargetItemIndex(index);
                }
            }
            else if (itemCenterPos.x < 0)
            {
                if (speed > 0)
                {
                    m_LoopListView.SetSnapTargetItemIndex(index);
                }
                else
                {
                    m_LoopListView.SetSnapTargetItemIndex(index + 1);
                }
            }
            else
            {
                if (speed > 0)
                {
                    m_LoopListView.SetSnapTargetItemIndex(index - 1);
                }
                else
                {
                    m_LoopListView.SetSnapTargetItemIndex(index + 1);
                }
            }
        }

        void OnSnapNearestChanged(LoopListView2 listView, LoopListViewItem2 item)
        {
            UpdateAllDots();
        }

        void UpdateAllDots()
        {
            int index = m_LoopListView.CurSnapNearestItemIndex;
            var count = m_DotElems.Count;
            int totalCount = BannerCount;
            int itemIndex;
            var realIndex = Mathf.Abs(index) % totalCount;
            // Maps any index to 0..BannerCount-1. With 3 banners, index -1 gives realIndex 1 and so
            // item 2; index -3 gives 0.
            itemIndex = realIndex == 0 ? 0 : index >= 0 ? realIndex : totalCount - realIndex;
            // Exactly one dot is lit, the one for the folded index. When isCache is set, the blur
            // background is also refreshed from the centred banner.
            for (int i = 0; i < count; i++)
            {
                DotElem elem = m_DotElems[i];
                if (i != itemIndex)
                {
                    elem.IsShow = false;
                }
                else
                {
                    elem.IsShow = true;
                    if (isCache)
                    {
                        OpenBlurPanel();
                    }
                }
            }
        }

        private void OpenBlurPanel()
        {

            m_BlurPanel.gameObject.SetActive(true);

            // Reuses the texture already loaded into the centred banner, so no new download is
            // made.
            m_BlurImg.texture = m_LoopListView.GetShownItemByItemIndex(m_LoopListView.CurSnapNearestItemIndex).GetComponentInChildren<RawImage>().texture;
        }
        LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            // With no banners the carousel stays empty.
            if (BannerCount == 0)
            {
                return null;
            }
            int itemIndex;
            var realIndex = Mathf.Abs(index) % BannerCount;
            itemIndex = realIndex == 0 ? 0 : index >= 0 ? realIndex : BannerCount - realIndex;
            LoopListViewItem2 item = listView.NewListViewItem("Item");
            // With one banner, only index 0 gets content. Any other index of the endless list gets
            // a hidden item, so the single banner is not repeated.
            if (BannerCount == 1 && index != 0)
            {
                item.gameObject.SetActive(false);
                return item;
            }

            var m_Button = item.GetComponentInChildren<Button>();
            // List items are reused, so old click handlers are removed before adding the one for
            // this banner.
            m_Button.onClick.RemoveAllListeners();
            var datas = jsonClass.data[itemIndex].projectInfo;
            m_Button.onClick.AddListener(() =>
            {
                // More than one sub-project opens a picker and hides this panel. Exactly one is
                // loaded straight into AR. None shows a tip.
                if (datas.subInfo.Count > 1)
                {
                    var m_SubProjectPanel = MonoSingleton<UIManager>.Instance.OpenPanel<UISubProjectPanel>(UIType.PopUp);
                    m_SubProjectPanel.InitPanel(datas, EnterByPanel.ScanPanel);
                    Hide();
                }
                else if (datas.subInfo.Count > 0)
                {
                    MonoSingleton<ARManager>.Instance.SetLoadBase(datas.subInfo[0]);
                    MonoSingleton<AppManager>.Instance.GotoARScenesEvent(this);
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("暂无数据", 1.5f);

                }
            });

            var url = AppConst.Download_Address + jsonClass.data[itemIndex].image;
            // Only index 0, and only before any image has been cached, loads with a callback that
            // copies its texture to the blur background and sets isCache. Every other load has no
            // callback.
            if (!isCache && index == 0)
            {
                item.GetComponentInChildren<RawImage>().LoadCacheSaveMemory(url, (tex) =>
                {
                    m_BlurPanel.gameObject.SetActive(true);
                    m_BlurImg.texture = tex;
                    isCache = true;
                });
            }
            else
            {
                item.GetComponentInChildren<RawImage>().LoadCacheSaveMemory(url);
            }

            return item;
        }

        /// <summary>
        /// 跳转识别界面按钮
        /// </summary>
        private void GotoARScenesEvent()
        {
            // Passes this panel so the loading panel records it as the last UI before switching to
            // ARScene.
            MonoSingleton<UIManager>.Instance.OpenPanel<UILoadingPanel>(UIType.PopUp).LoadSenceName("ARScene",this);
        }
    }
}
