// Stand-in for SuperScrollView's LoopListView2: a list that builds and recycles rows from its item
// prefabs through the app's callback, for as many rows as fit in its viewport; a count of -1 is
// endless; dragging scrolls it and snapping keeps CurSnapNearestItemIndex. A shown row is named
// after its prefab and index, e.g. HomePageItem#0. Not SuperScrollView; written from the app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SuperScrollView
{
    public enum ListItemArrangeType { TopToBottom, LeftToRight }
    public enum ItemCornerEnum { LeftBottom, LeftTop, RightTop, RightBottom }

    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab;
    }

    public class LoopListViewItem2 : MonoBehaviour
    {
        internal int ItemIndex;
        internal string ItemPrefabName;
        public float DistanceWithViewPortSnapCenter { get; internal set; }
        internal float Size(bool horizontal) { var r = ((RectTransform)transform).rect; return horizontal ? r.width : r.height; }
    }

    public class LoopListView2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public List<ItemPrefabConfData> mItemPrefabDataList = new List<ItemPrefabConfData>();
        public ListItemArrangeType mArrangeType = ListItemArrangeType.TopToBottom;
        public bool mItemSnapEnable;
        [SerializeField] ScrollRect mScrollRect;

        public Action mOnEndDragAction;
        public Action<LoopListView2, LoopListViewItem2> mOnSnapNearestChanged;

        Func<LoopListView2, int, LoopListViewItem2> getItem;
        readonly List<LoopListViewItem2> shown = new List<LoopListViewItem2>();
        readonly List<LoopListViewItem2> pool = new List<LoopListViewItem2>();
        readonly Dictionary<int, float> sizes = new Dictionary<int, float>();
        float pos, lastDelta;
        int? snapTarget;

        public bool IsListViewInited { get; private set; }
        public int ItemTotalCount { get; private set; }
        public int CurSnapNearestItemIndex { get; private set; } = -1;
        public ScrollRect ScrollRect => mScrollRect ? mScrollRect : mScrollRect = GetComponent<ScrollRect>();
        public int ShownItemCount => shown.Count;
        bool Horizontal => mArrangeType == ListItemArrangeType.LeftToRight;
        RectTransform Container => ScrollRect != null && ScrollRect.content != null ? ScrollRect.content : (RectTransform)transform;
        float Viewport { get { var r = (ScrollRect?.viewport ?? (RectTransform)transform).rect; return Horizontal ? r.width : r.height; } }

        public ItemPrefabConfData GetItemPrefabConfData(string prefabName) => mItemPrefabDataList.FirstOrDefault(d => d.mItemPrefab.name == prefabName);

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex)
        {
            foreach (var d in mItemPrefabDataList) d.mItemPrefab.SetActive(false);
            getItem = onGetItemByIndex;
            IsListViewInited = true;
            SetListItemCount(itemTotalCount);
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            ItemTotalCount = itemCount;
            if (resetPos) pos = 0;
            Layout();
        }

        public void RefreshAllShownItem() => Layout();
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            pos = Start(itemIndex) - offset;
            Layout();
        }

        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            var item = pool.FirstOrDefault(i => i.ItemPrefabName == itemPrefabName);
            if (item != null) pool.Remove(item);
            else
            {
                var go = Instantiate(GetItemPrefabConfData(itemPrefabName).mItemPrefab, Container);
                item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
                item.ItemPrefabName = itemPrefabName;
            }
            item.gameObject.SetActive(true);
            return item;
        }

        float SizeOf(int index)
        {
            if (sizes.TryGetValue(index, out float s)) return s;
            var r = ((RectTransform)mItemPrefabDataList[0].mItemPrefab.transform).rect;
            return Horizontal ? r.width : r.height;
        }
        float Start(int index)
        {
            float s = 0;
            for (int i = 0; i < index; i++) s += SizeOf(i);
            for (int i = index; i < 0; i++) s -= SizeOf(i);
            return s;
        }

        /// <summary>Rebuilds the rows that the viewport shows at the current position.</summary>
        void Layout()
        {
            // Every call returns all shown rows to the pool and calls the app's callback again for
            // each visible row, on every drag and snap frame. SuperScrollView keeps rows that stay
            // in view.
            foreach (var item in shown) { item.gameObject.SetActive(false); pool.Add(item); }
            shown.Clear();
            if (!IsListViewInited) return;
            if (ItemTotalCount >= 0) pos = Mathf.Clamp(pos, 0, Math.Max(0, Start(ItemTotalCount) - Viewport));
            int index = 0;
            float start = 0;
            while (ItemTotalCount < 0 && start > pos) start -= SizeOf(--index);
            while (start + SizeOf(index) <= pos && (ItemTotalCount < 0 || index < ItemTotalCount)) start += SizeOf(index++);
            for (; start < pos + Viewport && (ItemTotalCount < 0 || index < ItemTotalCount); index++)
            {
                var item = getItem(this, index);
                if (item == null) break;
                item.ItemIndex = index;
                item.name = item.ItemPrefabName + "#" + index;
                shown.Add(item);
                float size = sizes[index] = item.Size(Horizontal);
                var rt = (RectTransform)item.transform;
                rt.localPosition = Horizontal ? new Vector3(start - pos, 0, 0) : new Vector3(0, pos - start, 0);
                start += size;
            }
            UpdateAllShownItemSnapData();
        }

        public LoopListViewItem2 GetShownItemByIndex(int index) => index >= 0 && index < shown.Count ? shown[index] : null;
        public LoopListViewItem2 GetShownItemByItemIndex(int itemIndex) => shown.FirstOrDefault(i => i.ItemIndex == itemIndex);

        float Center(int index) => Start(index) + SizeOf(index) / 2;

        public void UpdateAllShownItemSnapData()
        {
            float center = pos + Viewport / 2;
            foreach (var item in shown) item.DistanceWithViewPortSnapCenter = Center(item.ItemIndex) - center;
            var nearest = shown.Where(i => i.gameObject.activeSelf).OrderBy(i => Math.Abs(i.DistanceWithViewPortSnapCenter)).FirstOrDefault();
            if (nearest == null || nearest.ItemIndex == CurSnapNearestItemIndex) return;
            CurSnapNearestItemIndex = nearest.ItemIndex;
            mOnSnapNearestChanged?.Invoke(this, nearest);
        }

        /// <summary>
        /// The corner argument is ignored here. This gives the row's offset from the viewport
        /// centre along the scroll axis, while SuperScrollView gives the position of the named
        /// corner in the viewport.
        /// </summary>
        public Vector3 GetItemCornerPosInViewPort(LoopListViewItem2 item, ItemCornerEnum corner) =>
            Horizontal ? new Vector3(item.DistanceWithViewPortSnapCenter, 0, 0) : new Vector3(0, -item.DistanceWithViewPortSnapCenter, 0);

        public void SetSnapTargetItemIndex(int itemIndex) => snapTarget = itemIndex;
        public void ClearSnapData() => snapTarget = null;
        public void UpdateSnapHorizontal()
        {
            UpdateAllShownItemSnapData();
            if (mItemSnapEnable && CurSnapNearestItemIndex != -1) SetSnapTargetItemIndex(CurSnapNearestItemIndex);
        }

        /// <summary>Moves toward the snap target, a third of the way each frame.</summary>
        void Update()
        {
            if (snapTarget == null) return;
            float target = Center(snapTarget.Value) - Viewport / 2;
            pos = Math.Abs(target - pos) < 1 ? target : pos + (target - pos) / 3;
            if (pos == target) snapTarget = null;
            Layout();
        }

        bool CanScroll => ScrollRect == null || (Horizontal ? ScrollRect.horizontal : ScrollRect.vertical);
        public void OnBeginDrag(PointerEventData eventData) => snapTarget = null;
        /// <summary>
        /// Moves the list by the drag delta itself and lays the rows out again, while
        /// SuperScrollView scrolls through the ScrollRect's content.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!CanScroll) return;
            lastDelta = Horizontal ? eventData.delta.x : eventData.delta.y;
            pos += Horizontal ? -lastDelta : lastDelta;
            Layout();
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (ScrollRect != null) ScrollRect.velocity = Horizontal ? new Vector2(lastDelta * 30, 0) : new Vector2(0, lastDelta * 30);
            lastDelta = 0;
            mOnEndDragAction?.Invoke();
            if (mItemSnapEnable && snapTarget == null) SetSnapTargetItemIndex(CurSnapNearestItemIndex);
        }
    }
}
