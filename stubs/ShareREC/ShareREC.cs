// Stand-in for ShareREC (a screen recorder): always available; start and stop a recording, and
// the stopped handler fires on stop. Not ShareREC; written from the app's calls.
using System;
using UnityEngine;

namespace cn.sharerec
{
    public static class ShareREC
    {
        public static Action OnRecorderStoppedHandler;
        public static bool IsAvailable() => true;
        public static void StartRecorder() => Player.Print("recorder: started");
        public static void StopRecorder()
        {
            Player.Print("recorder: stopped");
            OnRecorderStoppedHandler?.Invoke();
        }
        public static void ClearCache() => Player.Print("recorder: recording discarded");
    }
}
