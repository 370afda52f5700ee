/*
 * A panel whose enter button opens the event mask popup, passing it the asynchronous load of
 * "ARScene". Progress fills the slider from a done/total pair, and when the two are equal it shows
 * the finished text and reveals the enter button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace garmeLin
{
    public class UITestPanel : UIPanel
    {
        [SerializeField] private Button EnterBtn;
        [SerializeField] private Slider ProgressSlider;
        [SerializeField] private Text TipTex;
        [SerializeField] private Text ProgressTex;
        private int NetAtlasVer = 1;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
        }

        private void Progress(long all, long now)
        {
            // The cast avoids integer division; 50 of 200 gives 0.25.
            float progress = (float)now / all;
            ProgressSlider.value = progress;
            if (all == now)
            {
                TipTex.text = "解压完毕";
                EnterBtn.gameObject.SetActive(true);
            }
        }

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            EnterBtn.onClick.AddListener(() =>
            {        
                // The scene load starts at click time, and its AsyncOperation is handed to the
                // mask panel as data.
                MonoSingleton<UIManager>.Instance.OpenPanel<UIEventMaskPanel>(UIType.PopUp, SceneManager.LoadSceneAsync("ARScene"));
            });
        }
    }
}
