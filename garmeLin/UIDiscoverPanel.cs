/*
 * Shows two horizontally swapped scrolling lists of projects. The recommend page lists every
 * project from the project-list JSON, and the collection page lists only the projects, and their
 * sub-items, that Util.GetCollectionData marks as collected. The JSON comes from AppManager's
 * cached ProjectJson, else from PlayerPrefs, else from an HTTP fetch, and whichever source answers
 * initializes ListView2 and then calls RefreshCollection to build mCollectiondata for
 * ListView2page. Both lists build rows on demand through item callbacks that size each row to its
 * title text and wire its button to the sub-project panel or the AR scene.
 */
namespace garmeLin
{
    using DG.Tweening;
    using SuperScrollView;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIDiscoverPanel : UIPanel
    {
        [SerializeField]
        private Button Recommend;
        [SerializeField]
        private Button Collection;
        [SerializeField]
        private Button SearchBtn;
        [SerializeField]
        private LoopListView2 ListView2;
        [SerializeField]
        private LoopListView2 ListView2page;
        [SerializeField]
        private RectTransform RctSign;
        /// <summary>
        /// Base row height; both row factories add the title's height beyond 45 to it.
        /// </summary>
        private float ItemDefaultHeight = 494.4f;
        private string ItemPrefabName = "HomePageItem";
        /// <summary>
        /// Number of collected projects; 0 makes the collection page show one placeholder row.
        /// </summary>
        private int PageTwoCount;
        /// <summary>
        /// Panel width, read once in OnInit; SetPageView shifts the lists by this much to swap
        /// pages.
        /// </summary>
        private float mWidth;
        private PostProjectList.PostProjectListJson jsonClass;
        private SaveCollectionJson mCollectionJson;
        private List<PostProjectList.HomeProjectList> mCollectiondata = new List<PostProjectList.HomeProjectList>();
        /// <summary>
        /// Starts true and only OnHide clears it, so OnShow does nothing until the panel has been
        /// hidden at least once.
        /// </summary>
        private bool IsRefresh = true;
        private float TweenTime = 0.5f;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            this.mWidth = base.GetComponent<RectTransform>().rect.width;
            // Data sources are tried in order: the copy AppManager already holds, the JSON saved
            // in PlayerPrefs by an earlier fetch, then the network.
            if (MonoSingleton<AppManager>.Instance.ProjectJson != null)
            {
                this.jsonClass = MonoSingleton<AppManager>.Instance.ProjectJson;
                this.ListView2.InitListView(this.jsonClass.data.Count, this.OnGetItemByIndex);
                this.RefreshCollection();
            }
            else
            {
                string jsonStr = PlayerPrefs.GetString("PlayerKeysProjectList");
                if (!string.IsNullOrEmpty(jsonStr))
                {
                    // The parsed PlayerPrefs copy is stored back into AppManager, so the next
                    // OnInit takes the first branch and skips parsing.
                    MonoSingleton<AppManager>.Instance.ProjectJson = this.jsonClass = JsonUtility.FromJson<PostProjectList.PostProjectListJson>(jsonStr);
                    this.ListView2.InitListView(this.jsonClass.data.Count, this.OnGetItemByIndex);
                    this.RefreshCollection();
                }
                else
                {
                    this.PostData();
                }
            }
        }

        /// <summary>
        /// Without network nothing happens and jsonClass stays null, so OnShow calls this again
        /// after a hide. On success the response is cached in AppManager and saved as JSON in
        /// PlayerPrefs before the lists are built.
        /// </summary>
        private void PostData()
        {
            if (MonoSingleton<AppManager>.Instance.curIsHaveNet)
            {
                HttpHelper.GetRequest<PostProjectList.PostProjectListJson>(AppConst.Post_ProjectList, delegate (PostProjectList.PostProjectListJson _jsonClass) {
                    MonoSingleton<AppManager>.Instance.ProjectJson = this.jsonClass = _jsonClass;
                    PlayerPrefs.SetString("PlayerKeysProjectList", _jsonClass.ToJson());
                    this.ListView2.InitListView(_jsonClass.data.Count, this.OnGetItemByIndex);
                    this.RefreshCollection();
                }, delegate {
                    Log.I("still Not net");
                }, null);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (!this.IsRefresh)
            {
                // With data already loaded, only the collection page is rebuilt; ListView2 keeps
                // its rows.
                if (this.jsonClass == null)
                {
                    this.PostData();
                }
                else
                {
                    this.RefreshCollection();
                }
            }
        }

        /// <summary>
        /// Builds mCollectiondata by matching every project in jsonClass against every collected
        /// entry. A match copies the project's fields and keeps only the subInfo entries whose id
        /// is in that entry's SubIdList. Results follow the server list order, and a project id
        /// collected twice appears twice. For example, a project with sub ids 1, 2 and 3 collected
        /// with SubIdList [3] yields one row holding only sub 3.
        /// </summary>
        private void RefreshCollection()
        {
            if (this.jsonClass != null)
            {
                this.mCollectionJson = Util.GetCollectionData();
                this.mCollectiondata.Clear();
                for (int i = 0; i < this.jsonClass.data.Count; i++)
                {
                    foreach (ProjectId id in this.mCollectionJson.data)
                    {
                        if (id.projectId == this.jsonClass.data[i].id)
                        {
                            PostProjectList.HomeProjectList item = new PostProjectList.HomeProjectList();
                            item.id = this.jsonClass.data[i].id;
                            item.version = this.jsonClass.data[i].version;
                            item.status = this.jsonClass.data[i].status;
                            item.name = this.jsonClass.data[i].name;
                            item.download_address = this.jsonClass.data[i].download_address;
                            item.main_image = this.jsonClass.data[i].main_image;
                            item.subInfo = new List<PostProjectList.SubInfoArray>();
                            for (int j = 0; j < this.jsonClass.data[i].subInfo.Count; j++)
                            {
                                if (id.SubIdList.FindIndex(x => x == this.jsonClass.data[i].subInfo[j].id) >= 0)
                                {
                                    item.subInfo.Add(this.jsonClass.data[i].subInfo[j]);
                                }
                            }
                            this.mCollectiondata.Add(item);
                        }
                    }
                }
                this.PageTwoCount = this.mCollectiondata.Count;
                // At least one row is requested, so an empty collection still shows the
                // NullPageItem placeholder from PageTwoOnGetItemByIndex.
                int itemCount = 1;
                if (this.PageTwoCount > 0)
                {
                    itemCount = this.PageTwoCount;
                }
                // After the first build, the existing list is resized and its visible rows are
                // redrawn rather than initialized again.
                if (this.ListView2page.IsListViewInited)
                {
                    this.ListView2page.SetListItemCount(itemCount, true);
                    this.ListView2page.RefreshAllShownItem();
                }
                else
                {
                    this.ListView2page.InitListView(itemCount, this.PageTwoOnGetItemByIndex);
                }
            }
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            this.Recommend.onClick.AddListener(this.ToggleRecommendEvent);
            this.Collection.onClick.AddListener(this.ToggleCollectionEvent);
            this.SearchBtn.onClick.AddListener(this.SearchBtnEvent);
        }

        /// <summary>
        /// Row factory for the recommend list; index maps straight into jsonClass.data.
        /// </summary>
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if ((index < 0) || (index > this.ListView2.ItemTotalCount))
            {
                return null;
            }
            LoopListViewItem2 item = listView.NewListViewItem(this.ItemPrefabName);
            PostProjectList.HomeProjectList datas = this.jsonClass.data[index];
            Text text = item.GetComponentInChildren<Text>();
            Button btn = item.GetComponentInChildren<Button>();
            // The list hands back reused row objects, so old listeners are removed first;
            // otherwise one tap would also fire handlers for earlier projects.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate {
                // More than one sub-item opens the sub-project chooser and hides this panel.
                // Exactly one loads that sub-item and goes straight to the AR scene. None shows a
                // tip.
                if (datas.subInfo.Count > 1)
                {
                    MonoSingleton<UIManager>.Instance.OpenPanel<UISubProjectPanel>(UIType.PopUp).InitPanel(datas, EnterByPanel.DiscoverPanel);
                    this.Hide();
                }
                else if (datas.subInfo.Count > 0)
                {
                    MonoSingleton<ARManager>.Instance.SetLoadBase(datas.subInfo[0]);
                    MonoSingleton<AppManager>.Instance.GotoARScenesEvent(this);
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("暂无数据", 1f);
                }
            });
            text.text = datas.name;
            // Title height over 45 is added to the default: preferredHeight 90 gives 45 and a
            // 539.4 row, and preferredHeight 30 gives -15 and a 479.4 row.
            float height = text.preferredHeight - 45f;
            RawImage rImgIcon = item.transform.Find("ViewPanel").GetComponentInChildren<RawImage>();
            rImgIcon.LoadCacheSaveMemory(AppConst.Download_Address + datas.main_image, null);
            RectTransform itemRect = item.GetComponent<RectTransform>();
            // A zero difference falls to the else branch, which sets the same default height.
            if (height != 0f)
            {
                itemRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.ItemDefaultHeight + height);
            }
            else
            {
                itemRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.ItemDefaultHeight);
            }
            return item;
        }

        /// <summary>
        /// Scrolls both lists back to their first row without animation. It is skipped while more
        /// than one finger touches the screen, and lists not yet built are left alone.
        /// </summary>
        public void MoveToTop()
        {
            if (Input.touchCount <= 1)
            {
                if (this.ListView2.IsListViewInited)
                {
                    this.ListView2.MovePanelToItemIndex(0, 0f);
                }
                if (this.ListView2page.IsListViewInited)
                {
                    this.ListView2page.MovePanelToItemIndex(0, 0f);
                }
            }
        }

        /// <summary>
        /// Row factory for the collection list. It mirrors OnGetItemByIndex but reads
        /// mCollectiondata, and any collected project with sub-items opens the sub-project panel,
        /// even when it has only one.
        /// </summary>
        private LoopListViewItem2 PageTwoOnGetItemByIndex(LoopListView2 listView, int index)
        {
            if ((index < 0) || (index > this.PageTwoCount))
            {
                return null;
            }
            LoopListViewItem2 item = null;
            // PageTwoCount 0 means RefreshCollection asked for one row, which becomes the
            // placeholder prefab.
            if (this.PageTwoCount == 0)
            {
                return listView.NewListViewItem("NullPageItem");
            }
            item = listView.NewListViewItem(this.ItemPrefabName);
            PostProjectList.HomeProjectList datas = this.mCollectiondata[index];
            Text text = item.GetComponentInChildren<Text>();
            Button btn = item.GetComponentInChildren<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate {
                if (datas.subInfo.Count > 0)
                {
                    MonoSingleton<UIManager>.Instance.OpenPanel<UISubProjectPanel>(UIType.PopUp).InitPanel(datas, EnterByPanel.DiscoverPanel);
                    this.Hide();
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("暂无数据", 1f);
                }
            });
            text.text = datas.name;
            float height = text.preferredHeight - 45f;
            RawImage rImgIcon = item.transform.Find("ViewPanel").GetComponentInChildren<RawImage>();
            rImgIcon.LoadCacheSaveMemory(AppConst.Download_Address + datas.main_image, null);
            RectTransform itemRect = item.GetComponent<RectTransform>();
            if (height != 0f)
            {
                itemRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.ItemDefaultHeight + height);
            }
            else
            {
                itemRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.ItemDefaultHeight);
            }
            return item;
        }

        private void ToggleRecommendEvent()
        {
            this.SetPageView(true);
        }

        private void ToggleCollectionEvent()
        {
            this.SetPageView(false);
        }

        private void SearchBtnEvent()
        {
            MonoSingleton<UIManager>.Instance.OpenPanel<UISearchPop>(UIType.PopUp);
            this.Hide();
        }

        /// <summary>
        /// Highlights a tab with a tween of TweenTime seconds. With isRecommend false, the
        /// Recommend label gets the darker color and RctSign slides under Recommend; with true, the
        /// same happens for Collection.
        /// </summary>
        public void SetSignImg(bool isRecommend)
        {
            if (!isRecommend)
            {
                this.Recommend.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#4A4A4AFF");
                this.Collection.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#AAAAAAFF");
                this.RctSign.DOLocalMoveX(this.Recommend.transform.localPosition.x, this.TweenTime, false);
            }
            else
            {
                this.Recommend.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#AAAAAAFF");
                this.Collection.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#4A4A4AFF");
                this.RctSign.DOLocalMoveX(this.Collection.transform.localPosition.x, this.TweenTime, false);
            }
        }

        /// <summary>
        /// Swaps pages instantly. isOne true puts ListView2 at x 0 and ListView2page one panel
        /// width to the right; false moves ListView2 one width to the left and brings the
        /// collection page to 0. Colors and the marker are set without the tween that SetSignImg
        /// uses.
        /// </summary>
        private void SetPageView(bool isOne)
        {
            if (isOne)
            {
                this.ListView2.transform.LocalPositionX(0f);
                this.ListView2page.transform.LocalPositionX(this.mWidth);
                this.Recommend.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#4A4A4AFF");
                this.Collection.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#AAAAAAFF");
                this.RctSign.LocalPositionX(this.Recommend.transform.localPosition.x);
            }
            else
            {
                this.ListView2.transform.LocalPositionX(-this.mWidth);
                this.ListView2page.transform.LocalPositionX(0f);
                this.Recommend.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#AAAAAAFF");
                this.Collection.GetComponentInChildren<Text>().color = Util.GetColorHtmlStr("#4A4A4AFF");
                this.RctSign.LocalPositionX(this.Collection.transform.localPosition.x);
            }
        }

        protected override void OnHide()
        {
            base.OnHide();
            this.IsRefresh = false;
        }
    }
}
