using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vuforia;
using garmeLin.PostProjectList;

namespace garmeLin
{
    /// <summary>
    /// AR场景管理：识别库加载、相机方向、当前识别内容
    /// </summary>
    public class ARManager : MonoSingleton<ARManager>
    {
        /// <summary>
        /// 当前选择的子项目，扫描模式下为null
        /// </summary>
        public SubInfoArray CurSubInfo { get; private set; }
        public string CurTrackableName;
        public bool isInitDatabase;
        public List<string> TotalXmlName = new List<string>();
        public bool IsCameraReversal;
        /// <summary>
        /// 是否正在扫描；扫描模式下识别到目标后关闭
        /// </summary>
        public bool OpenSanEffect = true;
        public Transform TrAr { get; private set; }
        public Texture2D ShowImage;
        public GameObject CurMapObj;
        public Action ClearAction;
        public TrackableEventHandler CurTrackableEventHandler;

        public bool GetIsLoadALl
        {
            get
            {
                return CurSubInfo == null;
            }
        }

        public void SetLoadBase(SubInfoArray info)
        {
            CurSubInfo = info;
            CurTrackableName = info.TrackableName;
        }

        /// <summary>
        /// 进入AR场景时执行
        /// </summary>
        public void Init()
        {
            TrAr = Camera.main.transform.Find("AR");
            MonoSingleton<UIManager>.Instance.HideAllUI();
            MonoSingleton<UIManager>.Instance.OpenPanel<UIARMainPanel>();
            OpenSanEffect = true;

            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            // Scan mode loads every unpacked database; a chosen sub-project loads only its own.
            List<string> names = GetIsLoadALl ? TotalXmlName : new List<string> { Path.GetFileNameWithoutExtension(CurSubInfo.databaseName) };
            foreach (string xmlName in names)
            {
                DataSet dataSet = tracker.CreateDataSet();
                if (dataSet.Load(AppConst.Atlas_DataPath + xmlName + ".xml", VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
                {
                    tracker.ActivateDataSet(dataSet);
                }
                else
                {
                    Log.ICatching("识别库加载失败：" + xmlName);
                }
            }
            foreach (TrackableBehaviour tb in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
            {
                if (tb.GetComponent<TrackableEventHandler>() == null)
                {
                    tb.gameObject.AddComponent<TrackableEventHandler>();
                }
            }
            tracker.Start();
        }

        /// <summary>
        /// 清除数据集
        /// </summary>
        public void ClearDataSet()
        {
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            tracker.Stop();
            foreach (DataSet dataSet in tracker.GetDataSets())
            {
                tracker.DestroyDataSet(dataSet, true);
            }
            CurSubInfo = null;
        }

        public void CameraDirection(CameraDevice.CameraDirection direction)
        {
            CameraDevice.Instance.Stop();
            CameraDevice.Instance.Deinit();
            CameraDevice.Instance.Init(direction);
            CameraDevice.Instance.Start();
        }

        public void OnStopTracker()
        {
            TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
        }
    }
}
