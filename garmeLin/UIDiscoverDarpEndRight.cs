/*
 * Mirror of the left-swipe controller: drags to the right pull this page right while PageTwo, one
 * parent width to its left, follows. A drag picks an axis after 50 units; vertical fixes upDown
 * and stops the sibling scrolling, horizontal freezes vertical scrolling on both. On release, an
 * offset past 100 tweens this page one width right with PageTwo arriving at 0 and calls
 * SetSignImg(false); otherwise both snap back. The tween completion restores scrolling and clears
 * direction and isDrag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace garmeLin
{
    /// <summary>
    /// 发现页滑动到终点从右往左滑动到第一页控制器
    /// </summary>
    public class UIDiscoverDarpEndRight : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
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
        /// Distance the page must be off its rest position on release to commit the switch back.
        /// </summary>
        float SlidingDistance = 100f;

        Sequence m_Sequence;

        float MoveTime = 0.5f;

        [SerializeField]
        MoveDirection direction;

        /// <summary>
        /// Dead zone before a drag picks an axis; vertical is tested first below.
        /// </summary>
        float darpDistance = 50;
        void Start()
        {
            m_ScrollRect = GetComponent<ScrollRect>();
            rT = transform as RectTransform;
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
        /// 拖动中事件；
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            // Drag input is ignored while a snap tween is playing.
            if (m_Sequence != null && m_Sequence.IsPlaying()) return;

            // x is negative when the finger moves right; press at 200, now at 330 gives -130, so
            // the page goes to 130.
            Vector2 _vec = VecOr - eventData.position;
            if (direction == MoveDirection.None)
            {
                if (Mathf.Abs(_vec.y) >= darpDistance)
                {
                    direction = MoveDirection.upDown;
                    m_OtherScrollRect.vertical = false;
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
                if (Mathf.Abs(rT.localPosition.x) > SlidingDistance)
                {
                    // Passing -ParentWith sends this page to +ParentWith and PageTwo to
                    // -ParentWith + ParentWith, which is 0.
                    DoTwenLocalPosX(-ParentWith);
                    discoverPanel.SetSignImg(false);
                }
                else
                {
                    DoTwenLocalPosX(0);
                }
            }
            else
            {
                // Only for upDown or no axis; a leftRight drag is cleared in the tween's
                // completion.
                isDrag = false;
                m_OtherScrollRect.vertical = true;
                direction = MoveDirection.None;
            }
        }


        void SetLocalPosX(float x)
        {
            // A leftward drag is ignored unless the page already sits left of zero, so from rest
            // it cannot be pushed left.
            if (x <= 0 || rT.localPosition.x < 0)
            {
                rT.LocalPositionX(-x);
                // Keeps PageTwo exactly one parent width to the left of this page.
                PageTwo.LocalPositionX(-ParentWith - x);
            }
        }

        void DoTwenLocalPosX(float x)
        {
            // Both tweens are joined, so they run in parallel over MoveTime.
            m_Sequence = DOTween.Sequence();
            m_Sequence.Join(rT.DOLocalMoveX(-x, MoveTime).OnComplete(() =>
            {
                m_ScrollRect.vertical = true;
                m_OtherScrollRect.vertical = true;
                direction = MoveDirection.None;
                isDrag = false;
            }));

            m_Sequence.Join(PageTwo.DOLocalMoveX(-ParentWith - x, MoveTime));
        }

        UIDiscoverPanel discoverPanel;
    }
}
