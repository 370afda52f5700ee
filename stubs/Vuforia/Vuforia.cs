// Stand-in for Vuforia (a camera device and its image tracker): the camera keeps its direction;
// datasets are read from the unpacked .xml (its ImageTarget names) and activated on the object
// tracker, which puts a trackable object in the scene for each target; a target is seen only when
// the host says so (track/lose), and only while its dataset is active and the tracker runs.
// Not Vuforia; written from the app's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    /// <summary>One device per run of the player: a reset starts it afresh.</summary>
    static class PerRun<T> where T : new()
    {
        static T instance;
        static int generation = -1;
        internal static T Get()
        {
            if (generation != Player.Generation) { instance = new T(); generation = Player.Generation; }
            return instance;
        }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }
        public static CameraDevice Instance => PerRun<CameraDevice>.Get();
        CameraDirection direction = CameraDirection.CAMERA_DEFAULT;
        bool started = true;
        public CameraDirection GetCameraDirection() => direction;
        /// <summary>The direction changes only while the camera is stopped.</summary>
        public bool Init(CameraDirection cameraDirection) { if (started) return false; direction = cameraDirection; return true; }
        public bool Deinit() => !started;
        public bool Start() => started = true;
        public bool Stop() { started = false; return true; }
    }

    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, DETECTED, TRACKED, EXTENDED_TRACKED }
        public string TrackableName { get; internal set; }
        Status status;
        internal DataSet dataSet;
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);
        internal void SetStatus(Status status)
        {
            var previous = this.status;
            this.status = status;
            foreach (var h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour { }

    public class DataSet
    {
        internal readonly List<string> targets = new List<string>();
        internal readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();
        /// <summary>Reads the ImageTarget names of a database's .xml; its .dat must lie beside it.</summary>
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (!File.Exists(path) || !File.Exists(Path.ChangeExtension(path, ".dat"))) return false;
            targets.AddRange(XDocument.Load(path).Descendants("ImageTarget").Select(t => (string)t.Attribute("name")));
            return true;
        }
    }

    public abstract class Tracker
    {
        internal bool IsActive { get; private set; }
        public bool Start() => IsActive = true;
        public void Stop() => IsActive = false;
    }

    public class ObjectTracker : Tracker
    {
        internal readonly List<DataSet> dataSets = new List<DataSet>();
        internal readonly List<DataSet> active = new List<DataSet>();
        public DataSet CreateDataSet() { var d = new DataSet(); dataSets.Add(d); return d; }
        public IEnumerable<DataSet> GetDataSets() => dataSets.ToArray();
        public bool ActivateDataSet(DataSet dataSet)
        {
            if (active.Contains(dataSet)) return true;
            active.Add(dataSet);
            foreach (var name in dataSet.targets)
            {
                var tb = new GameObject(name).AddComponent<ImageTargetBehaviour>();
                tb.TrackableName = name;
                tb.dataSet = dataSet;
                dataSet.behaviours.Add(tb);
            }
            return true;
        }
        internal bool DeactivateDataSet(DataSet dataSet) => active.Remove(dataSet);
        public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables)
        {
            DeactivateDataSet(dataSet);
            if (destroyTrackables) foreach (var tb in dataSet.behaviours) Object.Destroy(tb.gameObject);
            dataSet.behaviours.Clear();
            return dataSets.Remove(dataSet);
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() =>
            TrackerManager.Instance.GetTracker<ObjectTracker>().active.SelectMany(d => d.behaviours).Where(b => b).ToArray();
    }

    public class TrackerManager
    {
        public static TrackerManager Instance => PerRun<TrackerManager>.Get();
        readonly ObjectTracker tracker = new ObjectTracker();
        readonly StateManager state = new StateManager();
        public T GetTracker<T>() where T : Tracker => tracker as T;
        public StateManager GetStateManager() => state;

        /// <summary>The host's track and lose commands: the camera sees or loses a target.</summary>
        public static void SetSeen(string targetName, bool seen)
        {
            var tracker = Instance.tracker;
            var tb = Instance.state.GetTrackableBehaviours().FirstOrDefault(b => b.TrackableName == targetName);
            if (tb == null || (seen && !tracker.IsActive)) { Player.Print("camera: no active target " + targetName); return; }
            tb.SetStatus(seen ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NO_POSE);
        }
    }
}
