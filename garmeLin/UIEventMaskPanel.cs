/*
 * Overlay panel for scene changes; it keeps the AsyncOperation passed as the first UI data item
 * and logs whether it is done.
 */
using UnityEngine;
using System.Collections;

namespace garmeLin
{
    /// <summary>
    /// 场景切换事件遮挡层
    /// </summary>
    public class UIEventMaskPanel : UIPanel
    {
        private AsyncOperation async;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);
            // uiData[0] must be an AsyncOperation; any other type makes this cast throw.
            async = (AsyncOperation)uiData[0];
            Debug.Log(async.isDone);
        }

        private IEnumerator SceneAsyncOperation()
        {
            while (!async.isDone)
            {
                Debug.Log(async.progress);
                yield return null;
            }
            yield return null;
        }
    }
}
