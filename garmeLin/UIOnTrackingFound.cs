/*
 * Runs the overlay shown over a tracked AR target. It has a capture button that takes a screenshot
 * or records video through ShareREC, a collection toggle saved through Util, a model reset, and
 * buttons to close or show the tracked image. OnInit needs the tracked image name in uiData[0] and
 * resolves it to a project id and sub id pair. The collection toggle reads and writes that pair in
 * the cached SaveCollectionJson. IsEvent is the shared busy flag: it stops a second press from
 * starting another capture, and during recording it routes a press to stopping instead.
 * OnPointerClick, OnPointerDown and OnPointerUp are public and take BaseEventData, the shape an
 * EventTrigger entry calls.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

namespace garmeLin
{
    public class UIOnTrackingFound : UIPanel
    {
        /// <summary>
        /// 返回按钮
        /// </summary>
        [SerializeField]
        private Button ReturnBtn;
        /// <summary>
        /// 模型镜像按钮
        /// </summary>
        [SerializeField]
        private Button ReversalCameraBtn;
        /// <summary>
        /// 模型恢复按钮
        /// </summary>
        [SerializeField]
        private Button RecoveryBtn;

        /// <summary>
        /// 拍照/录像按钮
        /// </summary>
        [SerializeField]
        private EventTrigger CarrOutEventTrigger;

        /// <summary>
        /// 拍照/录像按钮图片
        /// </summary>
        [SerializeField]
        private ImageExtend CarrOutImg;

        /// <summary>
        /// 切换按钮
        /// </summary>
        [SerializeField]
        private Button SwitchBtn;
        /// <summary>
        /// 切换按钮图片
        /// </summary>
        [SerializeField]
        private ImageExtend SwitchImg;
        /// <summary>
        /// 收藏按钮
        /// </summary>
        [SerializeField]
        private Button CollectionBtn;
        /// <summary>
        /// 收藏按钮图片
        /// </summary>
        [SerializeField]
        private ImageExtend CollectionImg;

        /// <summary>
        /// 关闭加载识别图按钮
        /// </summary>
        [SerializeField]
        private Button CloseTrackableBtn;

        /// <summary>
        /// 圆圈打印
        /// </summary>
        [SerializeField]
        private Image ProgressImg;

        /// <summary>
        /// 捕捉标位
        /// </summary>
        [SerializeField]
        private GameObject ObjPattern;

        /// <summary>
        /// 显示图片按钮
        /// </summary>
        [SerializeField]
        private Button ShowImageBtn;
        /// <summary>
        /// 隐藏图片按钮
        /// </summary>
        [SerializeField]
        private Button HideImageBtn;
        /// <summary>
        /// 点击替换图片
        /// </summary>
        [SerializeField]
        private ImageExtend HideImage;

        /// <summary>
        /// 当前录像进度动画
        /// </summary>
        private Tweener DoFillAmount;

        /// <summary>
        /// 录像时间
        /// </summary>
        private float RecordingTimes = 10.5f;

        /// <summary>
        /// 截图/录像状态
        /// </summary>
        private ScreenshotsRecording m_CurBtnState;

        /// <summary>
        /// 开始录像时间
        /// </summary>
        private float StartRecordTimes;

        /// <summary>
        /// 最小录制时间
        /// </summary>
        private float MinRecordTime = 1.0f;

        /// <summary>
        /// 按钮中的图片
        /// </summary>
        private Graphic[] m_BtnGraphics;

        /// <summary>
        /// 当前识别图名称
        /// </summary>
        private string TrName;

        /// <summary>
        /// 当前缓存
        /// </summary>
        private SaveCollectionJson CacheCollection;
        /// <summary>
        /// 当前点击识别图
        /// </summary>
        private int[] CurId;

        /// <summary>
        /// 截图录像与收藏的互斥事件
        /// </summary>
        private bool IsEvent;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            // uiData must hold at least one element; the string form of the first element is the
            // tracked image name used for the id lookup below.
            TrName = uiData[0].ToString();
            CacheCollection = Util.GetCollectionData();
            // CurId is used as a pair: index 0 is the project id and index 1 is the sub id within
            // that project.
            CurId = MonoSingleton<AppManager>.Instance.ByTraNameReturnProjectId(TrName);
            // Shows the collection icon as selected only when the stored data has an entry with
            // this project id whose SubIdList contains this sub id.
            if (CacheCollection.data.FindIndex(x=>x.projectId == CurId[0] && x.SubIdList.FindIndex(w=>w == CurId[1])>=0) >= 0)
            {
                CollectionImg.OnReplaceSelectImage();
            }

            RectTransform recoveryRect = RecoveryBtn.GetComponent<RectTransform>();
            Vector2 v = Vector2.one;
            // When GetIsLoadALl is set, the close button replaces the capture marker, and the
            // recovery button is anchored at top centre (0.5, 1). Otherwise v stays Vector2.one,
            // the top-right corner (1, 1).
            if (MonoSingleton<ARManager>.Instance.GetIsLoadALl)
            {
                CloseTrackableBtn.gameObject.SetActive(true);
                ObjPattern.gameObject.SetActive(false);
                v = new Vector2(0.5f,1.0f);
            }
            else
            {
                CloseTrackableBtn.gameObject.SetActive(false);
                ObjPattern.gameObject.SetActive(true);
            }
            recoveryRect.pivot = v;
            recoveryRect.anchorMin = v;
            recoveryRect.anchorMax = v;
            // Pivot and both anchors share the same point, so the button sits 20 units below that
            // point whichever case was chosen.
            recoveryRect.anchoredPosition = new Vector2(0, -20);
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();

            // Resets the tracked model. It calls enlarge.InitXY, then takes x and y position and
            // the rotation from the child ABMain's start values, keeps the current z position, and
            // sets scale back to 1.
            RecoveryBtn.onClick.AddListener(() =>
            {
                enlarge m_enlarge = MonoSingleton<ARManager>.Instance.TrAr.GetComponent<enlarge>();
                m_enlarge.InitXY();

                ABMain mABMain = MonoSingleton<ARManager>.Instance.TrAr.GetComponentInChildren<ABMain>();
                Vector3 v3 = mABMain.Vec3StartExPos;
                MonoSingleton<ARManager>.Instance.TrAr.localPosition = new Vector3(v3.x, v3.y, MonoSingleton<ARManager>.Instance.TrAr.localPosition.z);
                Vector3 rot = mABMain.Vec3StartExRot;
                // With the camera reversed, the start rotation's z is replaced by 180 while its x
                // and y are kept.
                if (MonoSingleton<ARManager>.Instance.IsCameraReversal)
                {
                    MonoSingleton<ARManager>.Instance.TrAr.localEulerAngles = new Vector3(rot.x, rot.y, 180);
                }
                else
                {
                    MonoSingleton<ARManager>.Instance.TrAr.localEulerAngles = rot;
                }
                
                MonoSingleton<ARManager>.Instance.TrAr.localScale = Vector3.one;
            });

            SwitchBtn.onClick.AddListener(SwitchBtnEvent);
            CollectionBtn.onClick.AddListener(CollectionBtnEvent);
            CloseTrackableBtn.onClick.AddListener(CloseBtnEvent);

            // Collected once here and reused by OnPointerDown and OnPointerUp. The false argument
            // skips inactive children, so graphics that are inactive at this moment are never
            // tinted.
            m_BtnGraphics = CarrOutEventTrigger.GetComponentsInChildren<Graphic>(false);

            ShowImageBtn.onClick.AddListener(ShowImageBtnEvent);
            HideImageBtn.onClick.AddListener(HideImageBtnEvent);
        }

        /// <summary>
        /// 按钮点击时执行
        /// </summary>
        /// <param name="baseEventData"></param>
        public void OnPointerClick(BaseEventData baseEventData)
        {
            Log.I("OnPointerClick");
            // With no capture running, screenshot mode captures and opens the share panel, and
            // recording mode starts the recorder and the progress ring. With a capture running, a
            // press only does something in recording mode, where it stops the recording early.
            if (!IsEvent)
            {
                if (m_CurBtnState == ScreenshotsRecording.Screenshots)
                {
                    // Set before the asynchronous screenshot so further taps are ignored until the
                    // callback clears the flag.
                    IsEvent = true;
                    MonoSingleton<AppManager>.Instance.CamerMainScreenShoot((tex) =>
                    {
                        var m_ShareImagePanel = MonoSingleton<UIManager>.Instance.OpenPanel<UISharePanel>(UIType.Normal);
                        // Hands this panel's Hide to the share panel as its ShowEnd callback.
                        m_ShareImagePanel.ShowEnd = Hide;

                        m_ShareImagePanel.OpenShareImage(tex);

                        IsEvent = false;
                    });
                }
                else if (m_CurBtnState == ScreenshotsRecording.Recording)
                {
                    IsEvent = true;

                    cn.sharerec.ShareREC.StartRecorder();

                    // Start time is kept so a later tap can measure how long the recording has
                    // run.
                    StartRecordTimes = Time.time;

                    // Empties the progress ring linearly to 0 over RecordingTimes (10.5 s). When
                    // it completes, the recording stops through the same handler path as a manual
                    // stop that was long enough.
                    DoFillAmount = ProgressImg.DOFillAmount(0.0f, RecordingTimes).SetEase(Ease.Linear).OnComplete(()=>
                    {

                        // The handler is attached right before stopping and detaches itself when
                        // it runs, so it does not pile up across recordings.
                        cn.sharerec.ShareREC.OnRecorderStoppedHandler += StoppingHanderEvent;

                        cn.sharerec.ShareREC.StopRecorder();

                    });
                }
            }
            else
            {
                if (m_CurBtnState == ScreenshotsRecording.Recording)
                {
                    // Killing the tween stops the ring and keeps its OnComplete from issuing a
                    // second stop.
                    DoFillAmount?.Kill();
                    //判断是否大于最小录像时间
                    if ((Time.time - StartRecordTimes) >= MinRecordTime)
                    {
                        // At least MinRecordTime (1 s) has passed. For example, a tap 3.2 s after
                        // the start stops the recorder and reaches StoppingHanderEvent, which
                        // opens the video share panel.
                        cn.sharerec.ShareREC.OnRecorderStoppedHandler += StoppingHanderEvent;

                        cn.sharerec.ShareREC.StopRecorder();
                    }
                    else
                    {
                        // Under 1 s, the recording is stopped and its cache cleared without
                        // opening a share panel. No stop handler was attached, so the state is
                        // reset right here.
                        cn.sharerec.ShareREC.StopRecorder();

                        cn.sharerec.ShareREC.ClearCache();

                        IsEvent = false;
                        StartRecordTimes = 0;
                        // Refills the ring so the next recording starts from a full circle.
                        ProgressImg.fillAmount = 1.0f;
                    }
                    
                }
            }
        }

        /// <summary>
        /// 按钮点击时执行
        /// </summary>
        /// <param name="baseEventData"></param>
        public void OnPointerDown(BaseEventData baseEventData)
        {
            Log.I("OnPointerDown");
            // m_BtnGraphics stays null until RegisterUIEvent has run, so presses before that
            // change nothing.
            if (m_BtnGraphics != null)
            {
                for (int i = 0; i < m_BtnGraphics.Length; i++)
                {
                    // Fades every collected graphic to light grey over 0.1 s as pressed feedback;
                    // OnPointerUp fades them back to white.
                    m_BtnGraphics[i].DOColor(Util.GetColorHtmlStr("#C8C8C8FF"), 0.1f);
                }
            }
        }

        /// <summary>
        /// 按钮离开时执行
        /// </summary>
        /// <param name="baseEventData"></param>
        public void OnPointerUp(BaseEventData baseEventData)
        {
            Log.I("OnPointerUp");
            if (m_BtnGraphics != null)
            {
                for (int i = 0; i < m_BtnGraphics.Length; i++)
                {
                    m_BtnGraphics[i].DOColor(Color.white, 0.1f);
                }
            }
        }

        /// <summary>
        /// 录制完成后事件
        /// </summary>
        private void StoppingHanderEvent()
        {
            // Unsubscribes first so this handler runs once for each stop it was attached for.
            cn.sharerec.ShareREC.OnRecorderStoppedHandler -= StoppingHanderEvent;

            var m_ShareImagePanel = MonoSingleton<UIManager>.Instance.OpenPanel<UISharePanel>(UIType.Normal);

            m_ShareImagePanel.ShowEnd = Hide;

            // Opens the share panel in video mode and passes Hide as ShowEnd, the same way the
            // screenshot path does.
            m_ShareImagePanel.OpenShareVideo();

            MonoSingleton<ARManager>.Instance.OnStopTracker();

            // Clears the busy flag and resets the start time and the ring, so the capture button
            // is ready for the next press.
            IsEvent = false;

            StartRecordTimes = 0;
            ProgressImg.fillAmount = 1.0f;
        }

        /// <summary>
        /// 返回AR识别场景
        /// </summary>
        private void ReturnScenesEvent()
        {
            // The scene load is started without waiting for it; the data set is cleared and the
            // panel closed in the same call.
            SceneManager.LoadSceneAsync("Main");
            MonoSingleton<ARManager>.Instance.ClearDataSet();
            CloseSelf();
        }

        /// <summary>
        /// 点击AR上下相机
        /// </summary>
        private void ReversalCameraEvent()
        {
            // Back switches to front and front to back. The default direction also goes to front.
            // Any other direction leaves the camera as it is.
            if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_BACK)
            {
                MonoSingleton<ARManager>.Instance.CameraDirection(CameraDevice.CameraDirection.CAMERA_FRONT);
            }
            else if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_FRONT)
            {
                MonoSingleton<ARManager>.Instance.CameraDirection(CameraDevice.CameraDirection.CAMERA_BACK);
            }
            else if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_DEFAULT)
            {
                MonoSingleton<ARManager>.Instance.CameraDirection(CameraDevice.CameraDirection.CAMERA_FRONT);
            }
        }

        /// <summary>
        /// 点击切换按钮
        /// </summary>
        private void SwitchBtnEvent()
        {
            // Switching modes is allowed only when ShareREC reports that recording is available.
            // Otherwise the current mode stays and a tip is shown for 1.5 s.
            if (cn.sharerec.ShareREC.IsAvailable())
            {
                // Both icons swap together with the state, so they follow m_CurBtnState, which
                // starts at the enum's default value.
                CarrOutImg.OnReplaceSelectImage();
                SwitchImg.OnReplaceSelectImage();
                if(m_CurBtnState == ScreenshotsRecording.Screenshots)
                {
                    m_CurBtnState = ScreenshotsRecording.Recording;
                }
                else
                {
                    m_CurBtnState = ScreenshotsRecording.Screenshots;
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowTips("当前设备不支持录像", 1.5f);
            }
        }

        /// <summary>
        /// 点击收藏按钮
        /// </summary>
        private void CollectionBtnEvent()
        {
            // The default sprite on the collection icon means not yet collected, so IsDefSpr
            // chooses between adding and removing.
            if (CollectionImg.IsDefSpr)
            {
                MonoSingleton<UIManager>.Instance.ShowTips("收藏成功",1.2f);
                // Adds the sub id to the existing project entry, or creates a new entry that holds
                // only this sub id. Example: ids (5, 2) with an entry for 5 holding [1] gives [1,
                // 2].
                if (CacheCollection.data.FindIndex(x => x.projectId == CurId[0])>=0)
                {
                    CacheCollection.data.Find(x => x.projectId == CurId[0]).SubIdList.Add(CurId[1]);
                }
                else
                {
                    Log.I(CurId[0]);
                    Log.I(CurId[1]);
                    CacheCollection.data.Add(new ProjectId() { projectId = CurId[0], SubIdList = new List<int>()
                    {
                        CurId[1]
                    }});

                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowTips("取消收藏", 1.2f);
                // Removal drops only the sub id; the project entry stays even when its SubIdList
                // becomes empty.
                CacheCollection.data.Find(x => x.projectId == CurId[0]).SubIdList.Remove(CurId[1]);
            }
            
            // The whole cached collection is saved after every toggle. The icon is then flipped to
            // match the new state.
            Util.SaveCollectionData(CacheCollection);
            Log.I("当前数据：" + CacheCollection.data.Count);
            Log.I("本地数据：" + Util.GetCollectionData().data.Count);
            CollectionImg.OnReplaceSelectImage();
        }

        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        private void CloseBtnEvent()
        {
            // Before clearing the tracked target, this sets the AR main panel title, turns
            // OpenSanEffect on and disables enlarge on the model.
            MonoSingleton<UIManager>.Instance.GetPanel<UIARMainPanel>().SetTitleText("幻眼浏览器");
            MonoSingleton<ARManager>.Instance.OpenSanEffect = true;
            // Requires the main camera to have a child named AR.
            var m_TrAr = Camera.main.transform.Find("AR");
            m_TrAr.GetComponent<enlarge>().enabled =false;

            // Closes the current trackable handler and clears its reference when one is set. Only
            // when there is none does it fall back to ClearAction, and only if that is set.
            if (MonoSingleton<ARManager>.Instance.CurTrackableEventHandler != null)
            {
                MonoSingleton<ARManager>.Instance.CurTrackableEventHandler.CloseTrackable();
                MonoSingleton<ARManager>.Instance.CurTrackableEventHandler = null;
            }
            else if (MonoSingleton<ARManager>.Instance.ClearAction != null)
            {
                MonoSingleton<ARManager>.Instance.ClearAction();
            }

            CloseSelf();
        }

        /// <summary>
        /// 点击展示识别图
        /// </summary>
        private void ShowImageBtnEvent()
        {
            // The image panel opens only when ARManager holds a ShowImage. Otherwise a tip says no
            // image has been uploaded.
            if (MonoSingleton<ARManager>.Instance.ShowImage != null)
            {
                MonoSingleton<UIManager>.Instance.OpenPanel<UIShowImagePanel>(UIType.Normal);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowTips("当前未上传识别图图片", 1.5f);
            }
        }

        /// <summary>
        /// 点击隐藏识别图
        /// </summary>
        private void HideImageBtnEvent()
        {
            // The icon is flipped first, so IsDefSpr afterwards decides visibility: back on the
            // default sprite shows the map object, and the alternate sprite hides it.
            HideImage.OnReplaceSelectImage();
            if (MonoSingleton<ARManager>.Instance.CurMapObj != null)
            {
                MonoSingleton<ARManager>.Instance.CurMapObj.SetActive(HideImage.IsDefSpr);
            }
        }
    }
}
