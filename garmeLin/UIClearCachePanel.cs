/*
 * Confirmation dialog: the close and background buttons only dismiss it, while the confirm button
 * wipes local data, empties the three cache directories, shows a tip and closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    /// <summary>
    /// 清理缓存文件对话框；
    /// </summary>
    public class UIClearCachePanel : UIPanel
    {

        [SerializeField]
        Button closeBtn, backGroundBtn, enterBtn;

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            closeBtn.onClick.AddListener(CloseSelf);
            backGroundBtn.onClick.AddListener(CloseSelf);
            enterBtn.onClick.AddListener(() =>
            {
                // DeleteAll removes every PlayerPrefs key, including the cached banner JSON, not
                // just cache entries.
                PlayerPrefs.DeleteAll();
                IOExtension.EmptyDirIfExists(AppConst.Cache_AB_Path);
                IOExtension.EmptyDirIfExists(AppConst.Cache_Video_Path);
                IOExtension.EmptyDirIfExists(AppConst.Cache_Image_Path);
                MonoSingleton<UIManager>.Instance.ShowTips("清理成功", 1.5f);
                CloseSelf();
            });
        }
    }
}
