// The AR scene: entering it, its main panel, tracking, the tracking panel, sharing and
// AppManager's calls on the project list.
using garmeLin;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Each test builds its own App, drives it with Player commands and checks the screen text, scene
/// objects or singletons. App turns off test parallelization, so no two tests use the shared Player
/// and singletons at once.
/// </summary>
public class ARTests
{
    const string Bar = "UIRoot/Fixed_Panel/UIBottomNavigationBar/";
    const string Normal = "UIRoot/Normal_Panel/";
    const string PopUp = "UIRoot/PopUp_Panel/";
    /// <summary>
    /// Row ends in "#", so callers append a row index and a child. Row + "1/Button" is the second
    /// Discover row, which the tests treat as Gamma Project because Content.Standard lists Alpha,
    /// Gamma and Empty in that order.
    /// </summary>
    const string Row = Normal + "UIDiscoverPanel/ListView2/Content/HomePageItem#";
    const string Main = Normal + "UIARMainPanel/";
    const string Found = Normal + "UIOnTrackingFound/";
    const string Share = Normal + "UISharePanel/";

    /// <summary>
    /// A property rather than a cached field, so every use reads
    /// MonoSingleton&lt;ARManager&gt;.Instance anew.
    /// </summary>
    static ARManager AR => MonoSingleton<ARManager>.Instance;
    /// <summary>
    /// The tests use this to tell which sub-project the AR scene opened: either a sub-project's
    /// name or the scan panel's default title.
    /// </summary>
    static string Title(App app) => app.Find(Main + "mTitle").GetComponent<Text>().text;

    /// <summary>Online, enters Gamma from its Discover row and sees its target.</summary>
    static App Gamma()
    {
        var app = new App(Content.Standard);
        // The first wait lets ARScene load and activate its datasets. Tracking sooner would reach
        // TrackerManager.SetSeen with no active Gamma target, which only prints "camera: no active
        // target Gamma". The last wait gives the content time to load.
        app.Do("click " + Row + "1/Button", "wait 1", "track Gamma", "wait 1");
        return app;
    }

    [Fact]
    public void EnteringFromATileASearchResultOrTheScanButtonAndOfflineOnlyWhenFetched()
    {
        using var app = Gamma();
        app.Do("click " + Main + "mReturnBtn", "wait 1");
        // Alpha Project has three sub-projects, so its row opens the sub-project popup, and
        // LeftBtn on item 0 enters Alpha.
        app.Do("click " + Row + "0/Button", "click " + PopUp + "UISubProjectPanel/loopListView2/Content/SubProjectItem#0/LeftBtn", "wait 1");
        Assert.Equal("Alpha", Title(app));
        app.Do("click " + Main + "mReturnBtn", "wait 1");
        // Leaving an AR scene entered from the popup returns to the popup.
        Assert.True(app.Shown(PopUp + "UISubProjectPanel"));
        app.Do("click " + PopUp + "UISubProjectPanel/ReturnBtn", "click " + Normal + "UIDiscoverPanel/SearchBtn", "type " + PopUp + "UISearchPop/m_InputField Gamma", "wait 1");
        app.Do("click " + PopUp + "UISearchPop/loopListView2/Content/HomePageItem#0/Button", "wait 1");
        Assert.Equal("Gamma", Title(app));
        app.Do("click " + Main + "mReturnBtn", "wait 1", "click " + PopUp + "UISearchPop/m_ReturnBtn");

        // Gamma was tracked, and so fetched, inside Gamma(), so offline its row still reaches
        // ARScene.
        app.Do("net off", "click " + Row + "1/Button", "wait 1");
        Assert.Contains("scene ARScene", app.Screen);
        // Alpha was entered online but never tracked, so offline its sub-project leaves the app on
        // Main with the quoted message.
        app.Do("click " + Main + "mReturnBtn", "wait 1", "click " + Row + "0/Button", "click " + PopUp + "UISubProjectPanel/loopListView2/Content/SubProjectItem#0/LeftBtn", "wait 1");
        Assert.Contains("scene Main", app.Screen);
        Assert.Contains("\"无网络连接，请检查配置\"", app.Screen);
    }

    [Fact]
    public void MainPanelTitleCameraAndReturn()
    {
        using var app = new App(Content.Standard);
        app.Do("click " + Bar + "m_ScanningBTn", "click " + Normal + "UIScanPanel/m_GotoARScenes", "wait 1");
        // Entered from the scan button with no sub-project, the panel shows the default title.
        Assert.Equal("幻眼浏览器", Title(app));
        var root = app.Find("ARCamera/AR").transform;
        // Starting from CAMERA_DEFAULT, three clicks give FRONT, BACK, then FRONT again, and only
        // the third turns the root to z 180 with both reversal flags set. CameraDevice.Init
        // changes direction only while the camera is stopped, so each direction check also
        // requires the button to stop the camera first.
        var steps = new[] { (CameraDevice.CameraDirection.CAMERA_FRONT, 0f, false), (CameraDevice.CameraDirection.CAMERA_BACK, 0f, false), (CameraDevice.CameraDirection.CAMERA_FRONT, 180f, true) };
        foreach (var (direction, z, reversed) in steps)
        {
            app.Do("click " + Main + "mReversalCameraBtn");
            Assert.Equal(direction, CameraDevice.Instance.GetCameraDirection());
            // One tuple compares the root's z angle, ARManager's flag and enlarge's flag together.
            Assert.Equal((z, reversed, reversed), (root.localEulerAngles.z, AR.IsCameraReversal, root.GetComponent<enlarge>().Reversal));
        }
        app.Do("track Alpha", "wait 1");
        Assert.NotNull(app.Find("ARCamera/AR/Alpha"));
        app.Do("click " + Main + "mReturnBtn", "wait 1");
        Assert.Contains("scene Main", app.Screen);
        Assert.True(app.Shown(Bar) && app.Shown(Normal + "UIScanPanel"));
        // StateManager lists only behaviours of active datasets whose objects still exist. An
        // empty list therefore means that leaving deactivated the datasets or destroyed their
        // trackables.
        Assert.Empty(TrackerManager.Instance.GetStateManager().GetTrackableBehaviours());
        Assert.True(AR.ClearAction == null && AR.ShowImage == null);
    }

    [Fact]
    public void TrackingShowsTheContentDownloadedOnceAndLosingKeepsIt()
    {
        using var app = Gamma();
        // Kept across the lose and the return. Unity's overloaded == makes this reference equal
        // null once the object is destroyed.
        var content = app.Find("ARCamera/AR/Gamma");
        // Content.Scene builds "Open" inactive, so seeing it shown means ABMain.Init opened it
        // through InitOpenObj.
        Assert.True(app.Shown("ARCamera/AR/Gamma/Open"));
        Assert.Equal(AppConst.Cache_Video_Path + "Gamma", content.GetComponent<ABMain>().VideoPath);
        Assert.True(app.Shown(Found));
        Assert.True(File.Exists(AppConst.Cache_AB_Path + "Gamma") && File.Exists(AppConst.Cache_Video_Path + "Gamma/clip.mp4"));

        // lose sets NO_POSE: the content stays, while ARManager drops its current handler.
        app.Do("lose Gamma");
        Assert.True(content != null && AR.CurTrackableEventHandler == null);
        app.Do("click " + Main + "mReturnBtn");
        Assert.True(content == null && AR.ClearAction == null);

        // With the server stopped, entering and tracking Gamma again can succeed only from what
        // the first visit cached.
        app.Server.Stop();
        app.Do("wait 1", "click " + Row + "1/Button", "wait 1", "track Gamma", "wait 1");
        Assert.True(app.Shown("ARCamera/AR/Gamma/Open"));
    }

    [Fact]
    public void BookmarkShotAndRecordingFromTheTrackingPanel()
    {
        using var app = Gamma();
        app.Do("click " + Found + "CollectionBtn");
        // Content.Gamma gives project 2 and sub-project 21. The first click bookmarks it and the
        // second removes it.
        Assert.Contains(Util.GetCollectionData().data, p => p.projectId == 2 && p.SubIdList.Contains(21));
        app.Do("click " + Found + "CollectionBtn");
        Assert.DoesNotContain(21, Util.GetCollectionData().data.SelectMany(p => p.SubIdList));

        // In its default mode CarrOut takes a screenshot. The wait lets the file appear and the
        // share panel replace the tracking panel.
        app.Do("click " + Found + "CarrOut", "wait 0.5");
        Assert.True(File.Exists(AppConst.Tem_ScreenShoot_Path));
        Assert.True(app.Shown(Share + "ShareImg") && !app.Shown(Found));
        Assert.Equal(Screen.width, app.Find(Share + "ShareImg").GetComponent<RawImage>().texture.width);
        app.Do("click " + Share + "ReturnBtn");
        Assert.True(app.Shown(Found) && app.Find(Share) == null);

        // SwitchBtn turns CarrOut into a record button. Stopping after half a second prints
        // "recording discarded" and opens no share panel.
        app.Do("click " + Found + "SwitchBtn", "click " + Found + "CarrOut", "wait 0.5");
        Assert.Contains("recording discarded", app.Do("click " + Found + "CarrOut", "wait 0.5"));
        Assert.Null(app.Find(Share));
        // A 1.5 s recording is kept and opens the video tip.
        app.Do("click " + Found + "CarrOut", "wait 1.5", "click " + Found + "CarrOut");
        Assert.True(app.Shown(Share + "VideoTip") && !app.Shown(Found));
        app.Do("click " + Share + "ReturnBtn", "click " + Found + "CarrOut");
        // A recording left running stops by itself within 11 s and still opens the video tip.
        Assert.Contains("recorder: stopped", app.Do("wait 11"));
        Assert.True(app.Shown(Share + "VideoTip"));
    }

    [Fact]
    public void FailedDownloadRecoveryImagesAndCloseInScanMode()
    {
        using var app = new App(Content.Standard);
        // Delta names pkg/Delta.zip, but Content.Standard writes no such package, so its download
        // fails; Alpha must still track and load afterwards.
        app.Do("click " + Bar + "m_ScanningBTn", "click " + Normal + "UIScanPanel/m_GotoARScenes", "wait 1", "track Delta", "wait 1", "track Alpha", "wait 1");
        var root = app.Find("ARCamera/AR").transform;
        app.Do("touch move 300 0", "touch pinch 400");
        Assert.NotEqual(Vector3.one, root.localScale);
        app.Do("click " + Found + "RecoveryBtn");
        // Recovery comes from Alpha's ABMain fields: Vec3StartExPos (1,2,3) gives position
        // (1,2,0), Vec3StartExRot gives (0,90,0), and scale returns to one.
        Assert.Equal((new Vector3(1, 2, 0), new Vector3(0, 90, 0), Vector3.one), (root.localPosition, root.localEulerAngles, root.localScale));

        app.Do("click " + Found + "ShowImageBtn");
        // The panel shows the very texture ARManager holds.
        Assert.Same(AR.ShowImage, app.Find(Normal + "UIShowImagePanel/mImage").GetComponent<RawImage>().texture);
        app.Do("click " + Normal + "UIShowImagePanel/mReturnBtn");
        Assert.Null(app.Find(Normal + "UIShowImagePanel"));
        app.Do("click " + Found + "HideImageBtn");
        Assert.False(app.Shown("ARCamera/AR/Alpha/Map"));
        app.Do("click " + Found + "HideImageBtn");
        Assert.True(app.Shown("ARCamera/AR/Alpha/Map"));

        app.Do("track Gamma");
        // While Alpha's content is shown, tracking a second target loads nothing.
        Assert.Null(app.Find("ARCamera/AR/Gamma"));
        app.Do("click " + Found + "CloseTrackableBtn");
        Assert.Null(app.Find("ARCamera/AR/Alpha"));
        // CloseTrackableBtn destroys the content and restores the scan-mode title, after which
        // Gamma can be tracked and the drag and image buttons work on it.
        Assert.Equal("幻眼浏览器", Title(app));
        app.Do("track Gamma", "wait 1");
        Assert.NotNull(app.Find("ARCamera/AR/Gamma"));
        var angles = root.localEulerAngles;
        app.Do("touch move 100 0");
        Assert.NotEqual(angles, root.localEulerAngles);
        app.Do("click " + Found + "ShowImageBtn");
        Assert.NotNull(app.Find(Normal + "UIShowImagePanel"));
    }

    [Fact]
    public void ShowImageWithoutATargetImageTellsSo()
    {
        // File.Delete removes the zip that Content.Package wrote, and the rewrite leaves a bundle
        // holding only Gamma.json, with no Gamma.png and no video.
        using var app = new App(c => { Content.Standard(c); c.Package("Gamma", Content.Scene("Gamma")); File.Delete(Path.Combine(c.Dir, "files/pkg/Gamma.zip")); c.File("pkg/Gamma.zip", Content.Zip(("bundle", Content.Zip(("Gamma.json", System.Text.Encoding.UTF8.GetBytes(Content.Scene("Gamma"))))))); });
        app.Do("click " + Row + "1/Button", "wait 1", "track Gamma", "wait 1", "click " + Found + "ShowImageBtn");
        Assert.Contains("\"当前未上传识别图图片\"", app.Screen);
    }

    [Fact]
    public void SharingAnswersSharesAndRefusesSignIn()
    {
        using var app = Gamma();
        app.Do("click " + Found + "CarrOut", "wait 0.5");
        // Each share button's own output must name its platform after "share: ".
        foreach (var (button, platform) in new[] { ("WechatBtn", "WeChat"), ("WechatMomentsBtn", "WeChatMoments"), ("QQBtn", "QQ"), ("SinaBtn", "SinaWeibo") })
            Assert.Contains("share: " + platform + " ", app.Do("click " + Share + button));
        Assert.Contains("\"分享成功\"", app.Screen);
        // The sign-in button is expected to fail with a printed stack trace.
        Assert.Contains("fail! throwable stack", app.Do("click " + Share + "AuthorizeBtn"));
    }

    [Fact]
    public void AppManagerLooksUpTrackablesAndClearsTheFetchedPackages()
    {
        using var app = Gamma();
        var manager = MonoSingleton<AppManager>.Instance;
        // Download_Address followed by the sub-project's downLoadAndFile. An unknown name adds
        // nothing, leaving just the address.
        Assert.Equal(AppConst.Download_Address + "pkg/Gamma.zip", manager.GetDownloadABPath("Gamma"));
        Assert.Equal(AppConst.Download_Address, manager.GetDownloadABPath("Nope"));
        Assert.True(manager.IsHaveTraName(manager.ProjectJson, "Delta"));
        Assert.False(manager.IsHaveTraName(manager.ProjectJson, "Nope"));
        Assert.Equal("Alpha Project", manager.ByTraNameReturnXmlName(manager.ProjectJson, "Delta"));
        // Delta's ids come back as project id, then sub-project id.
        Assert.Equal(new[] { 1, 13 }, manager.ByTraNameReturnProjectId("Delta"));

        app.Do("click " + Main + "mReturnBtn", "wait 1");
        // Once the cached packages are cleared, Gamma offline stays on Main, unlike in the first
        // test.
        AppManager.CleaARabPathAndPlayerSet();
        Assert.False(File.Exists(AppConst.Cache_AB_Path + "Gamma"));
        app.Do("net off", "click " + Row + "1/Button", "wait 1");
        Assert.Contains("scene Main", app.Screen);
    }
}
