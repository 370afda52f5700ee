/*
 * Sets up the UI root on Awake: it reuses the scene's EventSystem or creates one under this
 * object, finds five layer containers by child name, and scales the drag threshold with screen
 * density.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace garmeLin
{
    /// <summary>
    /// 管理ui根节点
    /// </summary>
    public class UIRoot : MonoBehaviour
    {
        public EventSystem UIEventSystem { get; private set; }

        /// <summary>
        /// 底部ui
        /// </summary>
        public RectTransform UIBottomPanel { get; private set; }
        /// <summary>
        ///普通ui
        /// </summary>
        public RectTransform UINormalPanel { get; private set; }
        /// <summary>
        /// 固定ui
        /// </summary>
        public RectTransform UIFixedPanel { get; private set; }
        /// <summary>
        /// 弹出ui
        /// </summary>
        public RectTransform UIPopUpPanel { get; private set; }
        /// <summary>
        /// 顶级ui
        /// </summary>
        public RectTransform UITopPanel { get; private set; }

        /// <summary>
        /// 是否IphoneX适配框
        /// </summary>
        bool isIphoneXRect;

        private void Awake()
        {
            // 查找EventSystem
            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            // Reusing an existing EventSystem avoids running two at once; a newly created one gets
            // a StandaloneInputModule so it can take pointer and keyboard input.
            if (eventSystem != null)
            {
                UIEventSystem = eventSystem;
            }
            else
            {
                GameObject gameObject = new GameObject("EventSystem");
                gameObject.transform.SetParent(transform);
                gameObject.transform.LocalIdentity();
                UIEventSystem =gameObject.AddComponent<EventSystem>();
                gameObject.AddComponent<StandaloneInputModule>();
            }

            // 丛子控件找对象

            UIBottomPanel = transform.Find("Bottom_Panel") as RectTransform;
            // Each layer must be a direct child with this exact name; a missing child, or one
            // without a RectTransform, leaves its property null.
            UINormalPanel = transform.Find("Normal_Panel") as RectTransform;
            UIFixedPanel = transform.Find("Fixed_Panel") as RectTransform;
            UIPopUpPanel = transform.Find("PopUp_Panel") as RectTransform;
            UITopPanel = transform.Find("Top_Panel") as RectTransform;

            // The threshold is the dpi divided by ten, rounded up: 326 dpi gives 32.6, so 33
            // pixels, and a device reporting 0 dpi gets a threshold of 0.
            int distance = (int)Mathf.Ceil(Screen.dpi / (10f * 1));       // dpi除十倍 再除灵敏度
            // A drag starts only after the pointer moves this many pixels; shorter moves still
            // count as clicks.
            EventSystem.current.pixelDragThreshold = distance;   // 拖动判定的像素阈值

            //drag作 拖动 它是判定移动了一定距离  touch是碰触 只要触摸就响应事件 松手不动即响应事件


            Log.I("Screen.dpi:" + Screen.dpi + " Threshold :"+ distance);
        }
    }
}
