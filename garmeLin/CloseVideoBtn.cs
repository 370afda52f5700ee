/*
 * On a click released over its collider, stops the VideoPlayer that Start found on this object or
 * its parents, then deactivates CloseTargetObj.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace garmeLin
{
    public class CloseVideoBtn : MonoBehaviour
    {
        public GameObject CloseTargetObj; private VideoPlayer videoPlayer;
        private void Start()
        {
            videoPlayer = GetComponentInParent<VideoPlayer>();
        }
        void OnMouseUpAsButton()
        {
            videoPlayer.Stop();
            CloseTargetObj.gameObject.SetActive(false);
        }
    }
}
