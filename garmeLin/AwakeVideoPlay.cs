/*
 * In Awake, points the required VideoPlayer at VideoName inside the VideoPath of the nearest
 * parent ABMain and starts playback. It does nothing when there is no ABMain or the file is not
 * found.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace garmeLin
{
    [RequireComponent(typeof(VideoPlayer))]
    public class AwakeVideoPlay : MonoBehaviour
    {
        public string VideoName;
        public bool isPlayOnAwake = false;
        void Awake()
        {
            VideoPlayer mVideoPlayer = GetComponent<VideoPlayer>();
            ABMain aBMain = GetComponentInParent<ABMain>();
            if (aBMain != null)
            {
                string url = aBMain.VideoPath + "/" + VideoName;
                if (File.Exists(url))
                {
                    mVideoPlayer.url = "file:///" + url;
                    mVideoPlayer.Play();
                    mVideoPlayer.playOnAwake = isPlayOnAwake;
                }
            }
        }
    }
}
