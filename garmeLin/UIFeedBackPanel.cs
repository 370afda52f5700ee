/*
 * Feedback screen: the return button and both outcomes of a submit go back to UIMePanel and close
 * this panel.
 */
using garmeLin;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    /// <summary>
    /// 意见反馈
    /// </summary>
    public class UIFeedBackPanel : UIPanel
    {
        [SerializeField]
        private Button mReturnBtn;
        [SerializeField]
        private Button mSureBtn;
        [SerializeField]
        private InputField mInput;

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();
            mReturnBtn.onClick.AddListener(()=> {
                MonoSingleton<UIManager>.Instance.OpenPanel<UIMePanel>(UIType.Normal);
                CloseSelf();
            });
            mSureBtn.onClick.AddListener(() =>
            {
                // Empty text is ignored and the panel stays open. Otherwise the device identifier
                // and the text are sent as form fields equId and text through
                // HttpHelper.GetRequest.
                if (!string.IsNullOrEmpty(mInput.text))
                {
                    WWWForm form = new WWWForm();
                    form.AddField("equId", SystemInfo.deviceUniqueIdentifier);
                    form.AddField("text", mInput.text);

                    HttpHelper.GetRequest<SendSuggestJson>(AppConst.Post_SendSuggest, (SendSuggestJson json) =>
                    {
                        MonoSingleton<UIManager>.Instance.ShowTips("提交成功", 1.5f);
                        MonoSingleton<UIManager>.Instance.OpenPanel<UIMePanel>(UIType.Normal);
                        CloseSelf();
                    }, () =>
                    {
                        MonoSingleton<UIManager>.Instance.ShowTips("无网络连接，请检查配置", 1.5f);
                        MonoSingleton<UIManager>.Instance.OpenPanel<UIMePanel>(UIType.Normal);
                        CloseSelf();
                    }, form);
                }

            });
        }
    }
}
