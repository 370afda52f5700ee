/*
 * Fills one row of the sub-project list with up to two tiles; each tile shows an entry's image and
 * name and leads into the AR scene when clicked. InitItem can run again on the same row, so it
 * clears old listeners and reloads an image only when its path changes. After setting the text it
 * resizes the row so the taller name fits.
 */
using UnityEngine;
using UnityEngine.UI;
using garmeLin.PostProjectList;
namespace garmeLin
{
    public class SubProjectItem : MonoBehaviour     // 板块（child projects）
    {
        [SerializeField]
        private Button LeftBtn;
        [SerializeField]
        private Button RightBtn;
        [SerializeField]
        private RawImage LeftRawImg;
        [SerializeField]
        private RawImage RightRawImg;
        [SerializeField]
        private Text LeftText;
        [SerializeField]
        private Text RightText;

        /// <summary>
        /// Last image path loaded for each tile; a repeat call with the same path skips the reload.
        /// </summary>
        private string leftDownLoad;
        private string rightDownLoad;

        private bool isLeftRegister = false;
        private bool isRightRegister = false;

        /// <summary>
        /// Set in InitItem: 42 is the text height at which the row keeps its 407 default height.
        /// </summary>
        float InitHeight;
        float ItemDefaultHeight;

        public void InitItem(SubInfoArray LeftInfo, SubInfoArray RightInfo, int index)
        {
            InitHeight = 42;
            ItemDefaultHeight = 407;

            // Listeners are removed first so a reused row does not keep the previous entry's
            // handler and fire both.
            LeftBtn.onClick.RemoveAllListeners();
            LeftBtn.onClick.AddListener(() =>
            {
                // The lambda reads LeftInfo when clicked; an empty Android download name means
                // there is nothing to load, so a tip is shown and AR is not entered.
                if (string.IsNullOrEmpty(LeftInfo.getdownLoadFile))
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("暂无数据",1);
                }
                else
                {
                    // SetLoadBase runs before GotoARScenesEvent, whose offline check reads
                    // ARManager.CurTrackableName; UISubProjectPanel is passed as the panel to hand
                    // to the loading screen.
                    MonoSingleton<ARManager>.Instance.SetLoadBase(LeftInfo);

                    MonoSingleton<AppManager>.Instance.GotoARScenesEvent(MonoSingleton<UIManager>.Instance.GetPanel<UISubProjectPanel>());    // 拿到uisubppm面板  传入当前走ar
                }
            });

            if (leftDownLoad != LeftInfo.main_image)
            {
                leftDownLoad = LeftInfo.main_image;
                // LoadCacheSaveMemory receives the full URL, built from Download_Address plus the
                // relative image path.
                LeftRawImg.LoadCacheSaveMemory(AppConst.Download_Address + LeftInfo.main_image);       // 加载缓存
            }
            LeftText.text = LeftInfo.name;

            // A null RightInfo means the row has one entry: the right tile is hidden and its text
            // cleared, so the old name does not count in the height check.
            if (RightInfo != null)
            {
                RightBtn.gameObject.SetActive(true);        // 启动按键

                RightBtn.onClick.RemoveAllListeners();
                RightBtn.onClick.AddListener(() =>
                {
                    if (string.IsNullOrEmpty(RightInfo.getdownLoadFile))
                    {
                        MonoSingleton<UIManager>.Instance.ShowTips("暂无数据",1);
                    }
                    else
                    {
                        MonoSingleton<ARManager>.Instance.SetLoadBase(RightInfo);
                        MonoSingleton<AppManager>.Instance.GotoARScenesEvent(MonoSingleton<UIManager>.Instance.GetPanel<UISubProjectPanel>());

                    }
                });

                if (rightDownLoad != RightInfo.main_image)
                {
                    rightDownLoad = RightInfo.main_image;
                    RightRawImg.LoadCacheSaveMemory(AppConst.Download_Address + RightInfo.main_image);
                }
                RightText.text = RightInfo.name;
            }
            else
            {
                RightBtn.gameObject.SetActive(false);
                RightText.text = string.Empty;
            }



            //板块  如果两个板块的文字长度超过了指定长度 那么就增加高度

            if (index == 0)             //第一个 
            {
                Log.I("leftTextPreferred:" + LeftText.preferredHeight);
                Log.I("rightTextPreferred:" + RightText.preferredHeight);
                Log.I("InitHeight:" + InitHeight);
            }

            // The taller text decides the growth. For example, text 84 high gives 407 + (84 − 42)
            // = 449. A hidden right tile has no text, so it adds no height.
            if (LeftText.preferredHeight != InitHeight || RightText.preferredHeight != InitHeight)
            {
                // Heights under 42 also take this branch: left 21 and right 0 give 407 + (21 − 42)
                // = 386, a row shorter than the default.
                if (LeftText.preferredHeight >= RightText.preferredHeight)
                {
                    var height = LeftText.preferredHeight - InitHeight;                               // 规定高度

                    GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ItemDefaultHeight + height);
                }
                else
                {
                    var height = RightText.preferredHeight - InitHeight;
                    GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ItemDefaultHeight + height);
                }
            }
            else
            {
                // Both texts at exactly 42 keep the row at its default 407.
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ItemDefaultHeight);
            }


        }

    }
}
