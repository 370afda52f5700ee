using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    /// <summary>
    /// 显示识别图
    /// </summary>
    public class UIShowImagePanel : UIPanel
    {
        [SerializeField]
        private RawImage mImage;
        [SerializeField]
        private Button mReturnBtn;

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            mReturnBtn.onClick.AddListener(CloseSelf);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Read on every show, so the panel shows ARManager's current image each time it opens.
            mImage.texture = MonoSingleton<ARManager>.Instance.ShowImage;
        }
    }
}
