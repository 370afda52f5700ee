/*
 * Connects UI buttons to a ShareSDK component on the same GameObject, which handles authorization,
 * user-info requests and share editors for several platforms. Start assigns the three result
 * handlers, so it must run before any button method is used. Results come back later through those
 * handlers, which write status text to two labels or print to the console. A successful
 * authorization immediately requests the user's info for the same platform.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using UnityEngine.UI;


//文件名要和脚本名相同
public class InterfaceSDK : MonoBehaviour {
    /// <summary>
    /// Found in Start; every method below calls through it, so it must be present on this
    /// GameObject.
    /// </summary>
    private ShareSDK _ShareSDK;
    [SerializeField]
    private Text _Userinfotext;
    [SerializeField]
    private Text _Userinfotexta;
    // Use this for initialization
    private void Start()
    {
        _ShareSDK = GetComponent<ShareSDK>();
        // Plain assignment replaces any handler already set on the component.
        _ShareSDK.shareHandler = ShareHandler;
        _ShareSDK.authHandler = AuthHandler;
        _ShareSDK.showUserHandler = ShowUserHandler;
    }

    //更新函数
    private void Update ()
    {
    }
    public void OnBtnAuthorize()
    {
        // No result is returned here; the outcome arrives in AuthHandler.
        _ShareSDK.Authorize(PlatformType.SinaWeibo);
    }

    public void OnBtnGetUserMessage()
    {
        // The reply arrives in ShowUserHandler.
        _ShareSDK.GetUserInfo(PlatformType.SinaWeibo);
    }
    //自定义属性分享方法
    public void Shareinformation(string m_Title,string m_Text,string m_ImageUrl,string m_Url, PlatformType type)
    {
        // Builds the content object and opens the platform's share editor; the outcome is reported
        // to ShareHandler.
        ShareContent content = new ShareContent();
        content.SetTitle(m_Title);
        content.SetText(m_Text);
        content.SetImageUrl(m_ImageUrl);
        content.SetUrl(m_Url);
        // The title link is fixed here and does not follow m_Url.
        content.SetTitleUrl("http://www.baidu.com");
        //自动选择分享类型
        content.SetShareType((int)ContentType.Auto);
        _ShareSDK.ShowShareContentEditor(type, content);
    }
    //分享微信
    public void WechatShare()
    {
        // The four share methods pass identical content, and only the platform argument differs.
        Shareinformation("幻眼浏览器", "幻眼浏览器分享你的趣事", "https://f1.webshare.mob.com/code/demo/img/1.jpg", "http://www.baidu.com", PlatformType.WeChat);
    }
    //微信朋友圈
    public void WechatMomentsShare()
    {
        Shareinformation("幻眼浏览器", "幻眼浏览器分享你的趣事", "https://f1.webshare.mob.com/code/demo/img/1.jpg", "http://www.baidu.com", PlatformType.WeChatMoments);
    }
    //分享QQ
    public void QQShare()
    {
        Shareinformation("幻眼浏览器", "幻眼浏览器分享你的趣事", "https://f1.webshare.mob.com/code/demo/img/1.jpg", "http://www.baidu.com", PlatformType.QQ);
    }
    //分享新浪微博
    public void Sina_WeiboShare()
    {
        Shareinformation("幻眼浏览器", "幻眼浏览器分享你的趣事", "https://f1.webshare.mob.com/code/demo/img/1.jpg", "http://www.baidu.com", PlatformType.SinaWeibo);

    }

    /// <summary>
    /// Success updates the label, while Fail and Cancel only print; a missing "stack" or "msg" key
    /// reads as null and prints empty.
    /// </summary>
    void ShareHandler(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        if (state == ResponseState.Success)
        {
            print("authorize success !");
            _Userinfotext.text = "分享成功";
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + data["stack"] + "; error msg = " + data["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    //授权功能
    void AuthHandler(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        if (state == ResponseState.Success)
        {
            print("authorize success !");
            // Chains a user-info request for the platform just authorized; its result arrives
            // later in ShowUserHandler.
            _ShareSDK.GetUserInfo(type);
            _Userinfotexta.text = "授权成功";
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + data["stack"] + "; error msg = " + data["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
    //用户授信息
    void ShowUserHandler(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        if (state == ResponseState.Success)
        {
            print("get user info result :");
            // Serialises the returned user data to JSON so it can be logged.
            print(MiniJSON.jsonEncode(data));
            _Userinfotext.text = "获取用户信息";
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + data["stack"] + "; error msg = " + data["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !");
        }
    }
}
