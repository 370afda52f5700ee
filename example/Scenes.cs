// The host's part of starting the app, as Unity's scenes would hold it: which scene holds which
// of the app's scripts, with the values an Inspector would give them.
using System.Reflection;
using garmeLin;
using UnityEngine;
using Vuforia;

public static class Scenes
{
    /// <summary>Registers the three scenes and the camera's track and lose commands.</summary>
    public static void Register(bool showLog, int logLevel)
    {
        Player.AddScene("StartUpPage", () => new GameObject("StartUpPageControl").AddComponent<StartUpPageControl>());
        Player.AddScene("Main", () =>
        {
            var startUp = new GameObject("StartUp").AddComponent<StartUp>();
            Set(startUp, "isShowLog", showLog);
            Set(startUp, "logLevel", logLevel);
        });
        Player.AddScene("ARScene", () =>
        {
            var camera = new GameObject("ARCamera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var ar = new GameObject("AR");
            ar.transform.SetParent(camera.transform);
            ar.AddComponent<enlarge>().cube = ar;
            new GameObject("ARStartUp").AddComponent<ARStartUp>();
        });
        Player.Commands["track"] = a => TrackerManager.SetSeen(a[0], true);
        Player.Commands["lose"] = a => TrackerManager.SetSeen(a[0], false);
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
