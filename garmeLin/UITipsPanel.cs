/*
 * A short notice panel: it fades in when shown, and ShowTips sets the text and schedules a delayed
 * fade-out followed by Hide. The pending fade-out is kept in m_CloseTween, so a new notice
 * replaces the old one's timer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public class UITipsPanel : UIPanel
    {
        [SerializeField] private Text m_TipsTex;
        [SerializeField] private CanvasGroup m_Group;
        private float m_Duration = 0.18f;
        private Tweener m_CloseTween;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            // Starts fully transparent, so the fade-in on show begins from zero.
            m_Group.alpha = 0f;
        }

        protected override void OnShow()
        {
            base.OnShow();
            m_Group.DOFade(1f, m_Duration);
        }

        public Tweener ShowTips(string Tips, float CloseTime = 2.2f)
        {
            Tweener t=null;
            m_TipsTex.text = Tips;
            // An earlier notice's fade-out is stopped, so it does not cut this one short.
            if (m_CloseTween != null) m_CloseTween.Kill();
            // With a CloseTime of zero or less, no fade-out is scheduled, the notice stays, and
            // null is returned.
            if (CloseTime > 0)
            {
                // With the default value, the fade starts after 2.2 s, lasts 0.18 s, and Hide runs
                // at about 2.38 s.
                t = m_CloseTween = m_Group.DOFade(0, m_Duration).SetDelay(CloseTime).OnComplete(() => {
                    Hide();
                });
            }
            return t;
        }
    }
}
