/*
 * A search popup that filters the app's project list by name and shows the matches in a recycled
 * scroll list. Ending an edit with text tweens the input field to the end position at 0.8 scale,
 * and only when that scale tween finishes does it run the search and set isTopModle. A click on
 * the input while isTopModle is set clears the results and text and tweens the field back. The
 * filtered list is shared by the search and the row callback, whose buttons open the sub-project
 * panel, start the AR scene or show a tip, depending on how many sub entries a project has.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public class UISearchPop : UIPanel
    {
        [SerializeField] private Button m_ReturnBtn;
        [SerializeField] private InputField m_InputField;
        [SerializeField] private Transform m_StartPos;
        [SerializeField] private Transform m_EndPos;
        [SerializeField] private MonitorInputEvent monitorInput;
        [SerializeField] private LoopListView2 loopListView2;
        /// <summary>
        /// Matches of the last search; a row's index is used directly as an index into this list,
        /// including inside its button listener.
        /// </summary>
        private List<PostProjectList.HomeProjectList> lists;
        /// <summary>
        /// True once results are shown at the top position; it is cleared only when the return
        /// tween completes.
        /// </summary>
        private bool isTopModle;
        private readonly float m_TweenTime = 0.5f;
        private readonly string ItemPrefabName = "HomePageItem";
        /// <summary>
        /// Base row height, to which each row adds the extra height its name needs.
        /// </summary>
        private float ItemDefaultHeight;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            // Read once from the prefab itself, so resizing live rows never changes this base.
            ItemDefaultHeight = loopListView2.GetItemPrefabConfData(ItemPrefabName).mItemPrefab.GetComponent<RectTransform>().rect.height;
            lists = new List<PostProjectList.HomeProjectList>();
            m_InputField.ActivateInputField();
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();

            m_ReturnBtn.onClick.AddListener(() =>
            {
                // While the input field has focus, this button does nothing.
                if (!this.m_InputField.isFocused)
                {
                    MonoSingleton<UIManager>.Instance.OpenPanel<UIDiscoverPanel>(UIType.Normal);
                    this.CloseSelf();
                }              
            });
            monitorInput.PointerClickEvent += OnSelectInputEvnet;
            m_InputField.onEndEdit.AddListener(OnEndEditEvent);
        }

        /// <summary>
        /// 点下input事件
        /// </summary>
        private void OnSelectInputEvnet()
        {
            // Clicks are ignored unless the results are showing.
            if (isTopModle)
            {
                OnClearSearchContent();
                m_InputField.text = string.Empty;
                m_InputField.transform.DOMove(m_StartPos.position, m_TweenTime);
                m_InputField.transform.DOScale(1f, m_TweenTime).OnComplete(() =>
                {
                    isTopModle = false;
                });
            }
        }

        /// <summary>
        /// 搜索内容输入结束事件
        /// </summary>
        /// <param name="inputStr"></param>
        private void OnEndEditEvent(string inputStr)
        {
            // Empty text ends the edit without moving the field or searching.
            if (!string.IsNullOrEmpty(inputStr))
            {
                m_InputField.transform.DOMove(m_EndPos.position, m_TweenTime);
                // Both tweens last m_TweenTime, and the search runs in OnComplete, so the list
                // fills after the field has settled.
                m_InputField.transform.DOScale(0.8f, m_TweenTime).OnComplete(() =>
                {                 
                    OnShowSearchContent();
                    //显示搜索内容数据
                    isTopModle = true;
                });
            }
        }

        /// <summary>
        /// 展示搜索内容
        /// </summary>
        private void OnShowSearchContent()
        {
            // Rebuilt from scratch on every search.
            lists.Clear();
            foreach (var item in MonoSingleton<AppManager>.Instance.ProjectJson.data)
            {
                // string.Contains is ordinal and case-sensitive: typing "art" matches "Smart AR",
                // but "Art" does not.
                if (item.name.Contains(m_InputField.text))
                {
                    lists.Add(item);
                }
            }
            Log.ICatching(lists.Count, 0);
            // The first search initialises the list view with the row callback; later searches
            // only reset its count, which makes it request rows again.
            if (loopListView2.IsListViewInited)
            {
                loopListView2.SetListItemCount(lists.Count);
            }
            else
            {
                loopListView2.InitListView(lists.Count, OnGetItemByIndex);
            }
        }
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index > lists.Count)
            {
                return null;
            }
            LoopListViewItem2 item = listView.NewListViewItem(ItemPrefabName);
            Text Name = item.GetComponentInChildren<Text>();
            Button enterBtn = item.GetComponentInChildren<Button>();
            // Rows are reused, so old listeners are removed first; otherwise one click would fire
            // the actions of every earlier project shown in that row.
            enterBtn.onClick.RemoveAllListeners();
            enterBtn.onClick.AddListener(() =>
            {
                // With several sub entries the sub-project panel opens with the Search route, so
                // its return button reopens this popup; with exactly one, that entry is loaded
                // straight into AR; with none, a tip is shown.
                if (lists[index].subInfo.Count > 1)
                {
                    MonoSingleton<UIManager>.Instance.OpenPanel<UISubProjectPanel>(UIType.PopUp).InitPanel(lists[index], EnterByPanel.Search);
                    Hide();
                }
                else if (lists[index].subInfo.Count > 0)
                {  
                    MonoSingleton<ARManager>.Instance.SetLoadBase(lists[index].subInfo[0]);
                    MonoSingleton<AppManager>.Instance.GotoARScenesEvent(this);
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("暂无数据", 1f);
                }
            });

            Name.text = lists[index].name;
            // Extra height beyond one line; for example, a name whose preferred height is 90 adds
            // 45 to the default height.
            float height = Name.preferredHeight - 45;

            RawImage img = item.transform.Find("ViewPanel").GetComponentInChildren<RawImage>();
            // The image address is the download address joined to the project's main_image path.
            img.LoadCacheSaveMemory(AppConst.Download_Address + lists[index].main_image);
            // Set on every row, so a reused row drops the height of its last name; a negative
            // value shrinks the row.
            RectTransform itemRect = item.GetComponent<RectTransform>();
            itemRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ItemDefaultHeight + height);
            return item;
        }
        /// <summary>
        /// 清除搜索内容
        /// </summary>
        private void OnClearSearchContent()
        {
            // Before the list view exists there is nothing to clear, and lists is left unchanged.
            if (loopListView2.IsListViewInited)
            {
                loopListView2.SetListItemCount(0);
                lists.Clear();
            }
        }
    }
}
