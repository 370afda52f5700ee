/*
 * Wires three buttons: clear cache, feedback and about-us. Each logs a yellow message and opens
 * its own pop-up panel through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public class UIMePanel : UIPanel
    {
        [SerializeField]
        private Button m_ClearCacheBtn;
        [SerializeField]
        private Button m_FeedBackBtn;
        [SerializeField]
        private Button m_AboutUsBtn;
        /// <summary>
        /// Adds one click listener per serialized button after the base registration has run.
        /// </summary>
        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            m_ClearCacheBtn.onClick.AddListener(ClearCacheBtnEvent);
            m_FeedBackBtn.onClick.AddListener(FeedBackBtnEvent);
            m_AboutUsBtn.onClick.AddListener(AboutUsBtnEvent);
        }

        /// <summary>
        /// 点击清理缓存
        /// </summary>
        private void ClearCacheBtnEvent()
        {
            Log.IColor("点击了清理缓存",Color.yellow);
            MonoSingleton<UIManager>.Instance.OpenPanel<UIClearCachePanel>(UIType.PopUp);
        }

        /// <summary>
        /// 点击反馈
        /// </summary>
        private void FeedBackBtnEvent()
        {
            Log.IColor("点击了反馈", Color.yellow);
            MonoSingleton<UIManager>.Instance.OpenPanel<UIFeedBackPanel>(UIType.PopUp);
            // Only the feedback path hides this panel after opening its pop-up. Clear cache and
            // about-us leave this panel shown beneath their pop-ups.
            Hide();
        }

        /// <summary>
        /// 点击关于我们
        /// </summary>
        private void AboutUsBtnEvent()
        {
            Log.IColor("点击了关于我们", Color.yellow);
            MonoSingleton<UIManager>.Instance.OpenPanel<UIAboutUsPanel>(UIType.PopUp);
        }
    }
}
