/*
 * Overlay panel for the AR scene. It shows a title from the current ARManager entry and has a
 * return button that tears down AR state and loads Main. A second button switches between the
 * front and back cameras, keeping the AR child of the main camera, its enlarge component and
 * ARManager in agreement on whether the view is flipped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

namespace garmeLin
{
    public class UIARMainPanel : UIPanel
    {
        [SerializeField]
        private Text mTitle;

        [SerializeField]
        private Button mReturnBtn;
        [SerializeField]
        private Button mReversalCameraBtn;      // 相机翻转按键

        /// <summary>
        /// Read-only view of the title text, which SetTitleText may have replaced.
        /// </summary>
        public string GetTitleString
        {
            get
            {
                return mTitle.text;
            }
        }

        /// <summary>
        /// Runs from UIPanel.Init before RegisterUIEvent; with no current entry, a fixed app title
        /// is shown.
        /// </summary>
        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);       // 父类

            if (MonoSingleton<ARManager>.Instance.CurSubInfo != null)      // 获取当前资源信息
            {
                mTitle.text = MonoSingleton<ARManager>.Instance.CurSubInfo.name;
            }
            else
            {
                mTitle.text = "幻眼浏览器";
            }
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();      // 父类
            mReturnBtn.onClick.AddListener(ReturnScenesEvent);          // 按下返回键
            mReversalCameraBtn.onClick.AddListener(ReversalCameraEvent);    // 按下翻转相机键
        }

        public void SetTitleText(string _title)         // 只有video类扫描到时能设置
        {
            mTitle.text = _title;
        }

        private void ReturnScenesEvent()    // 从ar场景返回
        {
            // Stops the coroutines on AppManager, including any pending ScreenShoot capture,
            // before the scene change.
            MonoSingleton<AppManager>.Instance.StopAllCoroutines();     // 停止所有现成
            // The async load completes on a later frame, so the cleanup below runs while the AR
            // scene is still loaded.
            SceneManager.LoadSceneAsync("Main");      // 异步载入主场景

            MonoSingleton<UIManager>.Instance.ClosePanel<UIOnTrackingFound>();      // 关闭目标丢失UI面板

            MonoSingleton<UIManager>.Instance.HideAllUI();              // 隐藏所有UI

            MonoSingleton<ARManager>.Instance.ClearDataSet();           // 清除数据集

            CloseSelf();            // 关闭父类
            // Only one cleanup runs: a live trackable handler takes precedence, and ClearAction is
            // used only when there is none.
            if (MonoSingleton<ARManager>.Instance.CurTrackableEventHandler != null)    //ar扫描之后返回的包中所有信息的 
            {
                MonoSingleton<ARManager>.Instance.CurTrackableEventHandler.CloseTrackable();    // 对应引用：ARManager 扫描丢失时将引用赋值null，关闭扫描到的跟踪
                MonoSingleton<ARManager>.Instance.CurTrackableEventHandler = null;
            }
            else if (MonoSingleton<ARManager>.Instance.ClearAction != null)     // 创作之后的资源
            {
                MonoSingleton<ARManager>.Instance.ClearAction();                // 清除方法执行
            }
        }

        /// <summary>
        /// The direction is read before switching, so each press moves to the other camera: DEFAULT
        /// and BACK go to FRONT, and FRONT goes to BACK.
        /// </summary>
        private void ReversalCameraEvent()      // 按下相机翻转按键
        {                                       // （)----是左边   (-|||)---是右边
            Transform _tf = Camera.main.transform.Find("AR");
            enlarge _en = _tf.GetComponent<enlarge>();

            // Centres the AR child on x and y while keeping its depth, before the new angle is
            // set.
            _tf.localPosition = new Vector3(0, 0, _tf.localPosition.z);

            switch (CameraDevice.Instance.GetCameraDirection())         // 返回当前的相机面向   
            {
                case CameraDevice.CameraDirection.CAMERA_DEFAULT:       // 当在手机上启动相机时它会成为默认的方向，此前为默认的默认
                    MonoSingleton<ARManager>.Instance.CameraDirection(CameraDevice.CameraDirection.CAMERA_FRONT);  // 设置为前摄像头
                    _tf.localEulerAngles = Vector3.zero;        // 不翻
                    // The chained assignment gives ARManager and enlarge the same flag in one
                    // step.
                    MonoSingleton<ARManager>.Instance.IsCameraReversal = _en.Reversal = false; // 同时翻转状态禁用 三处同调
                    break;
                case CameraDevice.CameraDirection.CAMERA_BACK:     // 下面两只是用的时候动态变化一下 保证用户体验  此外initoperate中将前后都做了初始化
                    MonoSingleton<ARManager>.Instance.CameraDirection(CameraDevice.CameraDirection.CAMERA_FRONT);   // 设为前
                    // Only the switch from BACK to FRONT rotates the content 180 degrees about z
                    // and marks it reversed; the switch from DEFAULT to FRONT does not.
                    _tf.localEulerAngles = new Vector3(0, 0, 180); // （-|||）
                    MonoSingleton<ARManager>.Instance.IsCameraReversal = _en.Reversal = true;
                    break;
                case CameraDevice.CameraDirection.CAMERA_FRONT:         
                    MonoSingleton<ARManager>.Instance.CameraDirection(CameraDevice.CameraDirection.CAMERA_BACK);   // 设为后
                    _tf.localEulerAngles = Vector3.zero;        // 不翻
                    MonoSingleton<ARManager>.Instance.IsCameraReversal = _en.Reversal = false;
                    break;
            }

            // InitXY runs for every direction, including any not matched above, after the position
            // and flag are set.
            _en.InitXY();
        }
    }
}
