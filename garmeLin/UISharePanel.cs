using System;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    /// <summary>
    /// 分享界面：截图或录像完成后打开
    /// </summary>
    public class UISharePanel : UIPanel
    {
        [SerializeField]
        private Button ReturnBtn;
        [SerializeField]
        private RawImage ShareImg;
        [SerializeField]
        private GameObject VideoTip;

        /// <summary>
        /// 打开分享内容后执行
        /// </summary>
        public Action ShowEnd;

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            ReturnBtn.onClick.AddListener(() =>
            {
                // The tracking panel is opened before this one closes.
                MonoSingleton<UIManager>.Instance.OpenPanel<UIOnTrackingFound>();
                CloseSelf();
            });
        }

        /// <summary>
        /// The image and the video tip are never shown together; each open method shows one and
        /// hides the other.
        /// </summary>
        public void OpenShareImage(Texture2D tex)
        {
            ShareImg.gameObject.SetActive(true);
            VideoTip.SetActive(false);
            ShareImg.texture = tex;
            // ShowEnd runs after the content is set; null means nothing follows.
            if (ShowEnd != null)
            {
                ShowEnd();
            }
        }

        public void OpenShareVideo()
        {
            ShareImg.gameObject.SetActive(false);
            VideoTip.SetActive(true);
            if (ShowEnd != null)
            {
                ShowEnd();
            }
        }
    }
}
