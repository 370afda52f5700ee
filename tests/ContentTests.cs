// The components that content packages carry, inside content that the AR scene loaded, and the
// gestures on the AR root.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using garmeLin;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Every test starts from Start(), where Gamma's scene holds the Parts objects under Open.
/// Component fields name other objects by paths from the content root, such as "Open/Panel".
/// </summary>
public class ContentTests
{
    const string Open = "ARCamera/AR/Gamma/Open/";

    /// <summary>
    /// extra is spliced right after the name, so it must begin with a comma, as in
    /// ",\"active\":false". Obj("One", "") gives {"name":"One","components":[],"children":[]}.
    /// </summary>
    static string Obj(string name, string components, string children = "", string extra = "") =>
        $"{{\"name\":\"{name}\"{extra},\"components\":[{components}],\"children\":[{children}]}}";
    /// <summary>
    /// fields is spliced verbatim, so its keys and values must already be JSON-quoted.
    /// </summary>
    static string Btn(string fields) => $"{{\"type\":\"garmeLin.ABButton\",\"fields\":{{{fields}}}}}";
    static string Sprite(string name) => Obj(name, "{\"type\":\"SpriteRenderer\"}");
    /// <summary>
    /// When arg is null, the "arg" key is left out entirely rather than written as null.
    /// </summary>
    static string Call(string target, string component, string method, string arg = null) =>
        $"{{\"target\":\"{target}\",\"component\":\"{component}\",\"method\":\"{method}\"" + (arg != null ? $",\"arg\":\"{arg}\"" : "") + "}";

    /// <summary>
    /// Each entry is a fixture for the tests below. Two starts inactive, Grip carries the
    /// GameController tag and a collider, and references such as OpenCloseObj or audioSource are
    /// paths into these same objects.
    /// </summary>
    static readonly string Parts = string.Join(",",
        Obj("Panel", ""),
        Obj("Toggle", Btn("\"btnType\":\"OpenClose\",\"OpenCloseObj\":\"Open/Panel\"")),
        Obj("Sprites", "", Sprite("A") + "," + Sprite("B")),
        Obj("Fader", Btn("\"btnType\":\"OpenClose\",\"EOpenCloseType\":\"Fade\",\"OpenCloseObj\":\"Open/Sprites\",\"DefOpen\":true,\"Ocduration\":0.5")),
        Obj("AwakeTarget", ""),
        Obj("Awake", Btn("\"btnType\":\"OpenClose\",\"IsAwakeInvoke\":true,\"OpenCloseObj\":\"Open/AwakeTarget\"")),
        Obj("Url", Btn("\"btnType\":\"OpenUrl\",\"UrlPath\":\"https://example.com/page\"")),
        Obj("Link", "{\"type\":\"garmeLin.ABOpenUrl\",\"fields\":{\"Url\":\"https://example.com/link\"}}"),
        Obj("Music", "{\"type\":\"AudioSource\",\"fields\":{\"clip\":\"Music\"}}"),
        Obj("Audio", Btn("\"btnType\":\"PlayAudioClip\",\"audioSource\":\"Open/Music\",\"audioPlayType\":\"PlayAndPause\"")),
        Obj("Clip", "{\"type\":\"garmeLin.ABPlayAudioClip\",\"fields\":{\"mAudioClip\":\"Music\"}}"),
        Obj("Model", "{\"type\":\"Animator\",\"fields\":{\"states\":[{\"name\":\"Idle\"},{\"name\":\"Spin\",\"length\":1,\"events\":[{\"time\":0.3,\"functionName\":\"StartEvent\"},{\"time\":0.6,\"functionName\":\"StopAnimator\"}]}]}}," +
            "{\"type\":\"garmeLin.AnimatorEvent\",\"fields\":{\"Source\":\"Open/Music\"}},{\"type\":\"AnimatorStopEvent\"}"),
        Obj("Anim", Btn("\"btnType\":\"PlayModeAnimator\",\"ModleAnim\":\"Open/Model\",\"animPlayType\":\"Play\",\"PlayAnimName\":\"Spin\"")),
        Obj("One", ""), Obj("Two", "", "", ",\"active\":false"),
        Obj("Sprites2", "{\"type\":\"ABToggle\",\"fields\":{\"Type\":\"sprite\",\"mSprRender\":[\"Open/Sprites/A\",\"Open/Sprites/B\"],\"OnSpr\":[\"On\",\"On\"],\"OffSpr\":[\"Off\",\"Off\"]}}"),
        Obj("Meshes", "{\"type\":\"ABToggle\",\"fields\":{\"Type\":\"Mesh\",\"mRenderer\":[\"Open/Meshes/M0\",\"Open/Meshes/M1\"],\"OnTex\":[\"On\",\"On\"],\"OffTex\":[\"Off\",\"Off\"]}}",
            Obj("M0", "{\"type\":\"MeshRenderer\"}") + "," + Obj("M1", "{\"type\":\"MeshRenderer\"}")),
        Obj("Switch", Btn("\"btnType\":\"SwitchOpenClose\",\"swtichObjType\":\"Two\",\"OneObj\":\"Open/One\",\"TwoObj\":\"Open/Two\",\"ToggleAction\":[" +
            Call("Open/Sprites2", "ABToggle", "SetButtonToggleSprite", "1") + "," + Call("Open/Meshes", "ABToggle", "SetButtonToggleSprite", "0") + "]")),
        Obj("Tint", Btn("\"btnTransition\":\"ColorTint\"") + ",{\"type\":\"SpriteRenderer\"}"),
        Obj("Screen", ""),
        Obj("Video", "{\"type\":\"garmeLin.AwakeVideoPlay\",\"fields\":{\"VideoName\":\"clip.mp4\"}}",
            Obj("Close", "{\"type\":\"garmeLin.CloseVideoBtn\",\"fields\":{\"CloseTargetObj\":\"Open/Screen\"}},{\"type\":\"BoxCollider\"}")),
        Obj("Common", "{\"type\":\"ABCommon\"}"),
        Obj("HideUI", Btn("\"btnType\":\"SwitchOpenClose\",\"ToggleAction\":[" + Call("Open/Common", "ABCommon", "HideAllUI") + "]")),
        Obj("ShowUI", Btn("\"btnType\":\"SwitchOpenClose\",\"ToggleAction\":[" + Call("Open/Common", "ABCommon", "ShowAllUI") + "]")),
        Obj("Grip", "{\"type\":\"BoxCollider\"}", "", ",\"tag\":\"GameController\""));

    /// <summary>
    /// Read from the test output folder, so OnClick.wav must be copied there. The same bytes are
    /// packaged as the Music clip.
    /// </summary>
    static readonly byte[] Wav = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/AudioClip/OnClick.wav"));
    /// <summary>
    /// A UI prefab shipped in the bundle as Menu.json, whose CloseBtn carries BehaviorBtnModule in
    /// Close mode. Only the behaviour test loads it.
    /// </summary>
    static readonly string Menu = "{\"name\":\"Menu\",\"rect\":{},\"children\":[" + Obj("CloseBtn", "{\"type\":\"Button\"},{\"type\":\"garmeLin.BehaviorBtnModule\",\"fields\":{\"mModuleType\":\"Close\",\"mUIRoot\":\"\"}}") + "]}";

    static App Start()
    {
        var app = new App(c =>
        {
            Content.Standard(c);
            // Besides Parts, the bundle gets Music.wav, On.png (4×4) and Off.png (2×2), the names
            // the toggles refer to, plus Menu.json.
            c.Package("Gamma", Content.Scene("Gamma", Parts), ("Music.wav", Wav), ("On.png", Content.Png()), ("Off.png", Content.Png(2, 2)), ("Menu.json", Encoding.UTF8.GetBytes(Menu)));
        });
        // The first wait lets the scene activate its datasets before the track, and the second
        // lets Gamma's content load.
        app.Do("click UIRoot/Normal_Panel/UIDiscoverPanel/ListView2/Content/HomePageItem#1/Button", "wait 1", "track Gamma", "wait 1");
        return app;
    }

    static T Get<T>(App app, string path) => app.Find(Open + path).GetComponent<T>();

    [Fact]
    public void OpenCloseTogglesFadesAndRunsAtStart()
    {
        using var app = Start();
        // AwakeTarget is built active, so seeing it hidden shows that IsAwakeInvoke ran the Awake
        // button's open-close once at start.
        Assert.False(app.Shown(Open + "AwakeTarget"));
        app.Do("click " + Open + "Toggle");
        Assert.False(app.Shown(Open + "Panel"));
        app.Do("click " + Open + "Toggle");
        Assert.True(app.Shown(Open + "Panel"));

        // Fader starts open (DefOpen) with a 0.5 s fade, so this click fades Sprites out. At 0.25
        // s A's alpha lies strictly between 0 and 1; by 0.75 s both alphas are 0 and DefOpen has
        // flipped, so the next click fades them back in.
        app.Do("click " + Open + "Fader", "wait 0.25");
        var a = Get<SpriteRenderer>(app, "Sprites/A").color.a;
        Assert.InRange(a, 0.01f, 0.99f);
        app.Do("wait 0.5");
        Assert.Equal((0f, 0f), (Get<SpriteRenderer>(app, "Sprites/A").color.a, Get<SpriteRenderer>(app, "Sprites/B").color.a));
        Assert.False(Get<ABButton>(app, "Fader").DefOpen);
        app.Do("click " + Open + "Fader", "wait 1");
        Assert.Equal(1f, Get<SpriteRenderer>(app, "Sprites/B").color.a);
    }

    [Fact]
    public void UrlsAudioClipsAndTheClickSound()
    {
        using var app = Start();
        Assert.Contains("open: https://example.com/page", app.Do("click " + Open + "Url"));
        Assert.Contains("open: https://example.com/link", app.Do("click " + Open + "Link"));

        // Returns the Music object's playback seconds from a screen line such as "Music [audio
        // Music playing 0.12s]", or -1 when no such line exists.
        float Music() { var m = Regex.Match(app.Screen, @"Music \[audio Music playing ([\d.]+)s\]"); return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : -1; }
        // With PlayAndPause the first click plays, the second pauses, and the third resumes, so
        // the position passes the earlier reading instead of restarting.
        app.Do("click " + Open + "Audio", "wait 0.1");
        var played = Music();
        Assert.True(played > 0);
        app.Do("click " + Open + "Audio");
        Assert.Equal(-1, Music());
        app.Do("click " + Open + "Audio");
        Assert.True(Music() > played);
        // Each step sets the type, then clicks. RePlay restarts under 0.05 s, the first Stop
        // silences the clip, and a second Stop starts it again from the beginning.
        foreach (var (type, playing) in new[] { (AudioPlayType.RePlay, true), (AudioPlayType.Stop, false), (AudioPlayType.Stop, true) })
        {
            Get<ABButton>(app, "Audio").audioPlayType = type;
            app.Do("click " + Open + "Audio");
            Assert.Equal(playing, Music() is > 0 and < 0.05f);
        }

        // ABPlayAudioClip plays on a pooled AudioSource. By 0.3 s no source is playing and the
        // pool's child count is back to what it was before the click.
        var pool = app.Find("PoolManager").transform;
        int idle = pool.childCount;
        app.Do("click " + Open + "Clip");
        Assert.Contains("AudioSource [audio Music playing", app.Screen);
        app.Do("wait 0.3");
        Assert.DoesNotContain("AudioSource [audio", app.Screen);
        Assert.Equal(idle, pool.childCount);

        bool clicked = false;
        var button = new GameObject("B").AddComponent<UnityEngine.UI.Button>();
        // The listener reads the screen while it runs, so clicked is true only if AddListenerAudio
        // starts the OnClick sound before calling the action.
        button.onClick.AddListenerAudio(() => clicked = app.Screen.Contains("[audio OnClick playing"));
        button.onClick.Invoke();
        Assert.True(clicked);
    }

    [Fact]
    public void AnimatorModesAndAnimationEvents()
    {
        using var app = Start();
        var anim = Get<Animator>(app, "Model");
        var button = Get<ABButton>(app, "Anim");
        // Spin lasts 1 s, with StartEvent at 0.3 and StopAnimator at 0.6. At 0.4 s Spin is playing
        // and Music has started; by 0.7 s speed is 0, and stopped records where Spin halted.
        app.Do("click " + Open + "Anim", "wait 0.4");
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Spin"));
        Assert.Contains("Music [audio Music playing", app.Screen);
        app.Do("wait 0.3");
        Assert.Equal(0f, anim.speed);
        var stopped = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;

        // Each mode is set on the button before its click: Continue resumes past stopped, Stop
        // halts, and StopContinue resumes from the halt.
        button.animPlayType = AnimPlayType.Continue;
        app.Do("click " + Open + "Anim", "wait 0.1");
        Assert.True(anim.speed == 1 && anim.GetCurrentAnimatorStateInfo(0).normalizedTime > stopped);
        button.animPlayType = AnimPlayType.Stop;
        app.Do("click " + Open + "Anim");
        Assert.Equal(0f, anim.speed);
        button.animPlayType = AnimPlayType.StopContinue;
        app.Do("click " + Open + "Anim");
        Assert.True(anim.speed == 1 && anim.GetCurrentAnimatorStateInfo(0).normalizedTime > stopped);
        // The first RePlay click leaves speed at 0. The second restarts Spin at speed 1 with a
        // normalized time under 0.1.
        button.animPlayType = AnimPlayType.RePlay;
        app.Do("click " + Open + "Anim");
        Assert.Equal(0f, anim.speed);
        app.Do("click " + Open + "Anim");
        Assert.True(anim.speed == 1 && anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.1f);

        // Condition sets the Animator bool named ConditionName to true, and InvertCondition sets
        // it back to false.
        button.animPlayType = AnimPlayType.Condition;
        button.ConditionName = "Open";
        app.Do("click " + Open + "Anim");
        Assert.True(anim.GetBool("Open"));
        button.animPlayType = AnimPlayType.InvertCondition;
        app.Do("click " + Open + "Anim");
        Assert.False(anim.GetBool("Open"));
    }

    [Fact]
    public void SwitchTogglesAndColorTint()
    {
        using var app = Start();
        // With type Two, the click hides One, shows Two and runs both ToggleAction calls.
        // SetButtonToggleSprite's argument picks which renderer turns On: "1" gives A Off and B
        // On, and "0" gives M0 On and M1 Off.
        app.Do("click " + Open + "Switch");
        Assert.False(app.Shown(Open + "One"));
        Assert.True(app.Shown(Open + "Two"));
        Assert.Equal(new[] { "Off", "On" }, new[] { "A", "B" }.Select(s => Get<SpriteRenderer>(app, "Sprites/" + s).sprite.name));
        Assert.Equal(new[] { "On", "Off" }, new[] { "M0", "M1" }.Select(m => Get<MeshRenderer>(app, "Meshes/" + m).material.mainTexture.name));
        app.Do("click " + Open + "Switch");
        Assert.True(app.Shown(Open + "One") && !app.Shown(Open + "Two"));
        // After the second click restores One, the Self type makes the next click hide One again.
        Get<ABButton>(app, "Switch").swtichObjType = SwtichObjType.Self;
        app.Do("click " + Open + "Switch");
        Assert.False(app.Shown(Open + "One"));

        var tint = Get<ABButton>(app, "Tint");
        // Player.Send calls the message method directly, with no pointer. ColorTint shows
        // PressedColor while pressed and white after release.
        Player.Send(tint, "OnMouseDown");
        Assert.Equal(tint.PressedColor, Get<SpriteRenderer>(app, "Tint").color);
        Player.Send(tint, "OnMouseUp");
        Assert.Equal(Color.white, Get<SpriteRenderer>(app, "Tint").color);
    }

    [Fact]
    public void VideoPlaysFromThePackageAndItsCloseButtonStopsIt()
    {
        using var app = Start();
        Assert.Contains("[video file:///" + AppConst.Cache_Video_Path + "Gamma/clip.mp4 playing]", app.Screen);
        // CloseVideoBtn stops the video and hides its CloseTargetObj, Open/Screen.
        app.Do("click " + Open + "Video/Close");
        Assert.Contains("clip.mp4 stopped]", app.Screen);
        Assert.False(app.Shown(Open + "Screen"));
    }

    [Fact]
    public void BehaviorButtonClosesItsUIAndCommonHidesAndShowsTheRoot()
    {
        using var app = Start();
        var bundle = app.Find("ARCamera/AR/Gamma").GetComponent<ABMain>().MainBundle;
        // The menu prefab comes from the bundle that the content's ABMain holds, and it is shown
        // under Normal_Panel.
        var menu = MonoSingleton<UIManager>.Instance.ShowNotInheritUIPanel(bundle.LoadAsset<GameObject>("Menu"));
        Assert.True(app.Shown("UIRoot/Normal_Panel/Menu"));
        app.Do("click UIRoot/Normal_Panel/Menu/CloseBtn");
        // Unity's overloaded == makes a destroyed object equal null, so this checks that the close
        // button destroyed the menu rather than hiding it.
        Assert.True(menu == null);

        // After HideAllUI, clicks on the tracking panel print "blocked"; ShowAllUI lets them
        // through again.
        app.Do("click " + Open + "HideUI");
        Assert.Contains("blocked", app.Do("click UIRoot/Normal_Panel/UIOnTrackingFound/CollectionBtn"));
        app.Do("click " + Open + "ShowUI");
        Assert.DoesNotContain("blocked", app.Do("click UIRoot/Normal_Panel/UIOnTrackingFound/CollectionBtn"));
    }

    [Fact]
    public void GesturesSpinMovePinchAndIgnoreUI()
    {
        using var app = Start();
        var root = app.Find("ARCamera/AR").transform;
        // Each 100-pixel horizontal drag turns the root by −44° about y: 0 becomes 316, then 272.
        app.Do("touch move 100 0");
        Assert.Equal(new Vector3(0, 316, 0), root.localEulerAngles);
        app.Do("touch move 100 0");
        Assert.Equal(new Vector3(0, 272, 0), root.localEulerAngles);
        // After InitXY, the same drag under Reversal ends at y 44 and z 180 instead.
        root.GetComponent<enlarge>().InitXY();
        root.GetComponent<enlarge>().Reversal = true;
        app.Do("touch move 100 0");
        Assert.Equal(new Vector3(0, 44, 180), root.localEulerAngles);

        // A drag that starts on a UI panel leaves the root untouched.
        app.Do("touch move 100 0 UIRoot/Normal_Panel/UIARMainPanel");
        Assert.Equal(new Vector3(0, 44, 180), root.localEulerAngles);
        root.GetComponent<enlarge>().Reversal = false;
        var before = root.localPosition;
        // A drag that starts on the GameController-tagged Grip moves the root along x without
        // rotating it.
        app.Do("touch move 100 0 " + Open + "Grip");
        Assert.True(root.localPosition.x > before.x);
        Assert.Equal(new Vector3(0, 44, 180), root.localEulerAngles);

        // Scale is compared to three decimals: a negative pinch shrinks the root, and a positive
        // one grows it.
        app.Do("touch pinch -190");
        Assert.Equal(0.848f, root.localScale.x, 3);
        app.Do("touch pinch 400");
        Assert.Equal(1.648f, root.localScale.x, 3);
    }
}
