/*
 * Shows one project's sub entries two per row in a recycled scroll list. InitPanel has to be
 * called after the panel opens, as the search popup does, to supply the project, the route it was
 * opened from and the row count. The row callback reads the stored project. The return button uses
 * the stored route to reopen the panel that led here before closing itself.
 */
using System;
using SuperScrollView;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace garmeLin
{
    public class UISubProjectPanel : UIPanel
    {
        [SerializeField] private Text ProjectName;
        [SerializeField] private Button ReturnBtn;
        [SerializeField] private LoopListView2 loopListView2;
        /// <summary>
        /// A count of rows, each row holding two sub entries.
        /// </summary>
        private int ItemCount;

        private readonly string ItemPrefabName = "SubProjectItem";
        private PostProjectList.HomeProjectList m_homeProjectList;
        /// <summary>
        /// Set by InitPanel and read by the return button to pick the panel to go back to.
        /// </summary>
        private EnterByPanel EnterState;

        public void InitPanel(PostProjectList.HomeProjectList homeProjectList, EnterByPanel enterByPanel)
        {
            m_homeProjectList = homeProjectList;
            EnterState = enterByPanel;
            ProjectName.text = homeProjectList.name;
            // OnGetItemByIndex reads entries index*2 and index*2+1, so this value is used as the
            // number of two-entry rows.
            ItemCount = homeProjectList.subInfo.Count.GetItemCount(2);
            // With no rows, the list view is not touched.
            if (ItemCount > 0)
            {
                // The first call initialises the list view; later calls only change its count.
                if (!loopListView2.IsListViewInited)
                {
                    loopListView2.InitListView(ItemCount, OnGetItemByIndex);
                }
                else
                {
                    loopListView2.SetListItemCount(ItemCount);
                }
            }
        }
        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();

            ReturnBtn.onClick.AddListener(() =>
            {
                // Any other route opens nothing, but the panel still closes.
                switch (EnterState)
                {
                    case EnterByPanel.DiscoverPanel:
                        MonoSingleton<UIManager>.Instance.OpenPanel<UIDiscoverPanel>(UIType.Normal);
                        break;                 
                    case EnterByPanel.ScanPanel:
                        MonoSingleton<UIManager>.Instance.OpenPanel<UIScanPanel>(UIType.Normal);
                        break;
                    case EnterByPanel.Search:
                        MonoSingleton<UIManager>.Instance.OpenPanel<UISearchPop>(UIType.PopUp);
                        break;
                }
                this.CloseSelf();
            });
        }
        /// <summary>
        /// 滚动条提供调用的数据
        /// </summary>
        /// <param name="listView"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index > ItemCount)
            {
                return null;
            }
            LoopListViewItem2 item = listView.NewListViewItem(ItemPrefabName);
            SubProjectItem tItem = item.GetComponent<SubProjectItem>();

            // Row 2 takes entries 4 and 5.
            int leftIndex = index * 2;
            int rightIndex = leftIndex + 1;

            PostProjectList.SubInfoArray leftInfo = m_homeProjectList.subInfo[leftIndex];

            // This checks that rightIndex is inside the list: with 5 entries, row 2 has rightIndex
            // 5, and 6 <= 5 fails, so its right side is null.
            if (rightIndex + 1 <= m_homeProjectList.subInfo.Count)
            {
                tItem.InitItem(leftInfo, m_homeProjectList.subInfo[rightIndex], index);
            }
            else
            {
                tItem.InitItem(leftInfo, null, index);
            }         
            return item;
        }
    }
}
