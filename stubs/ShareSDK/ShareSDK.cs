// Stand-in for ShareSDK (a share and sign-in service): each call is answered at once through the
// handler that the app set, from the content the app gave; it signs nobody in, so authorize and
// user info answer Fail. Not ShareSDK; written from the app's calls.
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { SinaWeibo = 1, WeChat = 22, WeChatMoments = 23, QQ = 24 }
    public enum ResponseState { Begin, Success, Fail, Cancel }
    public enum ContentType { Auto = 0 }

    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public class ShareContent
    {
        internal readonly Hashtable fields = new Hashtable();
        public void SetTitle(string title) => fields["title"] = title;
        public void SetText(string text) => fields["text"] = text;
        public void SetImageUrl(string imageUrl) => fields["imageUrl"] = imageUrl;
        public void SetUrl(string url) => fields["url"] = url;
        public void SetTitleUrl(string titleUrl) => fields["titleUrl"] = titleUrl;
        public void SetShareType(int shareType) => fields["type"] = shareType;
    }

    public class ShareSDK : MonoBehaviour
    {
        public EventHandler shareHandler;
        public EventHandler authHandler;
        public EventHandler showUserHandler;
        int reqID;

        public int ShowShareContentEditor(PlatformType platform, ShareContent content)
        {
            Player.Print("share: " + platform + " " + MiniJSON.jsonEncode(content.fields));
            shareHandler?.Invoke(++reqID, ResponseState.Success, platform, new Hashtable(content.fields) { ["platform"] = platform.ToString() });
            return reqID;
        }

        public int Authorize(PlatformType platform)
        {
            authHandler?.Invoke(++reqID, ResponseState.Fail, platform, NotSignedIn());
            return reqID;
        }

        public int GetUserInfo(PlatformType platform)
        {
            showUserHandler?.Invoke(++reqID, ResponseState.Fail, platform, NotSignedIn());
            return reqID;
        }

        static Hashtable NotSignedIn() => new Hashtable { ["msg"] = "no account is signed in", ["stack"] = "ShareSDK stand-in" };
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json) => JsonConvert.SerializeObject(json);
    }
}
