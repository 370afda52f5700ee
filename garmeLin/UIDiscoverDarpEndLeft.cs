/*
 * Swipes a ScrollRect page left to reveal the second discover page. A drag first has to travel 50
 * units on one axis: vertical fixes the gesture as upDown and stops the sibling scrolling,
 * horizontal fixes it as leftRight and freezes vertical scrolling on both, after which this page
 * and PageTwo follow the finger. On release, a page offset past 100 tweens to the second page and
 * calls SetSignImg(true); a smaller offset snaps back. The tween's completion restores scrolling
 * and clears direction and isDrag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace garmeLin
{
    /// <summary>
    /// 发现页从第一页向左滑动到第二页控制器；
    /// </summary>
    public class UIDiscoverDarpEndLeft : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        //记录鼠标按下时的坐标；
        Vector2 VecOr;
        float speed = 0.2f;

        private ScrollRect m_ScrollRect;
        //兄弟ScrollRect 父级
        public ScrollRect m_OtherScrollRect;

        RectTransform rT;

        public bool isDrag { get; private set; }

        //第二界面
        public RectTransform PageTwo;

        //页面滑动距离
        private float ParentWith;

        /// <summary>
        /// Distance the page must be off its rest position on release to commit to the second page.
        /// </summary>
        float SlidingDistance = 100f;

        Sequence m_Sequence;

        float MoveTime = 0.5f;

        [SerializeField]
        MoveDirection direction;

        void Start()
        {
            m_ScrollRect = GetComponent<ScrollRect>();
            rT = transform as RectTransform;
            // One parent width is the gap kept between this page and PageTwo.
            ParentWith = transform.parent.GetComponent<RectTransform>().rect.width;

            discoverPanel = MonoSingleton<UIManager>.Instance.GetPanel<UIDiscoverPanel>();
        }

        /// <summary>
        ///开始鼠标拖拽事件；
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            isDrag = true;
            VecOr = eventData.position;
        }

        /// <summary>
        /// Dead zone before a drag picks an axis.
        /// </summary>
        float darpDistance = 50;
        /// <summary>
        /// 拖动中事件；
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            // Drag input is ignored while a snap tween is playing.
            if (m_Sequence != null && m_Sequence.IsPlaying()) return;

            // x is positive when the finger moves left; press at 500, now at 380 gives 120, so the
            // page sits at -120.
            Vector2 _vec = VecOr - eventData.position;

            if (direction == MoveDirection.None)
            {
                // Vertical is tested first, so a diagonal drag past 50 on both axes counts as
                // upDown.
                if (Mathf.Abs(_vec.y) >= darpDistance)
                {
                    direction = MoveDirection.upDown;
                    m_OtherScrollRect.vertical = false;
                    // Nothing moves on this event; from the next one the page takes the full
                    // offset since the press.
                    return;
                }

                if (Mathf.Abs(_vec.x) >= darpDistance)
                {
                    m_ScrollRect.vertical = false;
                    m_OtherScrollRect.vertical = false;
                    direction = MoveDirection.leftRight;
                    return;
                }
            }
            else if (direction == MoveDirection.leftRight)
            {
                SetLocalPosX(_vec.x);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (direction == MoveDirection.leftRight)
            {
                // Example: the page at -150 has an absolute offset of 150, past 100, so it
                // commits.
                if (Mathf.Abs(rT.localPosition.x) > SlidingDistance)
                {
                    DoTwenLocalPosX(ParentWith);
                    discoverPanel.SetSignImg(true);
                }
                else
                {
                    DoTwenLocalPosX(0);
                }
            }
            else
            {
                // For leftRight, isDrag and direction are instead cleared in the tween's
                // completion.
                isDrag = false;
                m_OtherScrollRect.vertical = true;
                direction = MoveDirection.None;
            }
        }


        void SetLocalPosX(float x)
        {

            // A rightward drag (x below 0) is ignored unless the page already sits right of zero,
            // so from rest the first page cannot be pulled right.
            if (x >= 0 || rT.localPosition.x > 0)
            {
                rT.LocalPositionX(-x);
                // Keeps PageTwo exactly one parent width to the right of this page.
                PageTwo.LocalPositionX(ParentWith - x);
            }
        }


        void DoTwenLocalPosX(float x)
        {
            // Both tweens are joined, so they run together over MoveTime.
            m_Sequence = DOTween.Sequence();
            // A target of ParentWith moves this page one width left; 0 puts it back.
            m_Sequence.Join(rT.DOLocalMoveX(-x, MoveTime).OnComplete(() =>
            {
                m_ScrollRect.vertical = true;
                m_OtherScrollRect.vertical = true;
                direction = MoveDirection.None;
                isDrag = false;
            }));

            m_Sequence.Join(PageTwo.DOLocalMoveX(ParentWith - x, MoveTime));
        }

        UIDiscoverPanel discoverPanel;
    }
}
