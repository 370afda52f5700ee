/*
 * Base class for UI panels. Init runs OnInit and then RegisterUIEvent, and Show and Hide toggle
 * the GameObject and call their hooks. Closing through IUIPanel fires a one-shot callback, then
 * runs OnClose, stops coroutines and destroys the object.
 */
using UnityEngine;

namespace garmeLin
{
    /// <summary>
    /// ui基类
    /// </summary>
    public class UIPanel : MonoBehaviour, IUIPanel
    {
        /// <summary>
        /// A single slot: OnClosed replaces any earlier callback rather than adding to it.
        /// </summary>
        private System.Action mOnClosed;

        /// <summary>
        /// An explicit interface member, so it can be called only through an IUIPanel reference.
        /// </summary>
        void IUIPanel.Close()
        {
            if (mOnClosed != null)
            {
                mOnClosed();
                // Cleared after firing, so the callback runs at most once.
                mOnClosed = null;
            }

            OnClose();
            StopAllCoroutines();
            Destroy(gameObject);


        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide();
        }

        public void Init(params object[] uiData)
        {
            OnInit(uiData);
            // Data is applied before listeners are added.
            RegisterUIEvent();
        }


        public void Show()
        {
            gameObject.SetActive(true);
            OnShow();
        }

        protected virtual void RegisterUIEvent()
        {

        }

        protected virtual void OnInit(params object[] uiData)
        {

        }
        protected virtual void OnShow()
        {

        }
        protected virtual void OnHide()
        {

        }
        protected virtual void OnClose()
        {

        }

        protected virtual void Update()
        {

        }

        /// <summary>
        /// 关闭自身
        /// </summary>
        protected void CloseSelf()
        {
            // The panel is identified by its GameObject name.
            MonoSingleton<UIManager>.Instance.ClosePanel(name);
        }


        public void OnClosed(System.Action onPanelClosed)
        {
            mOnClosed = onPanelClosed;
        }
    }
}
