/*
 * Loads a scene asynchronously but holds back its activation. Update then lets the switch happen
 * once loading reaches 0.9. It also stores the calling panel in UIManager's SaveLastUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace garmeLin
{
    public class UILoadingPanel : UIPanel
    {
        /// <summary>
        /// 当前场景资源
        /// </summary>
        private AsyncOperation op;

        public void LoadSenceName(string name,IUIPanel uIPanel)
        {
            StartCoroutine(Loading(name));
            MonoSingleton<UIManager>.Instance.SaveLastUI = uIPanel;
        }

        protected override void Update()
        {
            if (op != null)
            {
                if(op.progress >=0.9f)
                {
                    op.allowSceneActivation = true;
                }
            }
            
        }

        IEnumerator Loading(string scenceName)
        {
            op = SceneManager.LoadSceneAsync(scenceName);
            // Held false so loading stops at progress 0.9. Update flips it to true at that point,
            // and only then does the new scene replace the current one.
            op.allowSceneActivation = false;
            yield return op;
        }
    }
}
