/*
 * A panel whose back button closes it and loads the "Main" scene asynchronously. A one-shot
 * sceneLoaded handler then closes every panel UIManager counts as not inherited, and removes
 * itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace garmeLin
{
    public class UITestTowPanel : UIPanel
    {
        [SerializeField] private Button BackBtn;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
        }
        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            BackBtn.onClick.AddListener(() => {

                this.CloseSelf();
                // Subscribed before the load starts, so the event from this load is caught.
                SceneManager.sceneLoaded += SceneManager_sceneLoaded;
                SceneManager.LoadSceneAsync("Main");
            });
        }
        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            MonoSingleton<UIManager>.Instance.CloseAllNotInheritUIPanel();
            // Unsubscribing makes the handler run only for the first scene load after the click.
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        }
    }
}
