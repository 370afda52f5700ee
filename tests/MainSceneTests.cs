// The jobs of the Main scene, offline: start, bottom navigation, the Me page, low memory, logging
// and the test panels.
using garmeLin;
using UnityEngine;

public class MainSceneTests
{
    /// <summary>
    /// Each path ends with a slash so that a child name can be added directly, as in Bar +
    /// "m_MeBtn".
    /// </summary>
    const string Bar = "UIRoot/Fixed_Panel/UIBottomNavigationBar/";
    const string Normal = "UIRoot/Normal_Panel/";
    const string PopUp = "UIRoot/PopUp_Panel/";

    [Fact]
    public void StartOfflineGoesToMainWithTheBarDiscoverAndTheNoNetworkTip()
    {
        using var app = new App();
        Assert.Contains("scene Main", app.Screen);
        Assert.True(app.Shown(Bar));
        Assert.True(app.Shown(Normal + "UIDiscoverPanel"));
        Assert.Contains("\"无网络连接，请检查配置\"", app.Screen);
        app.Do("wait 2");
        Assert.False(app.Shown("UIRoot/Top_Panel/UITipsPanel"));
    }

    [Fact]
    public void BottomNavigationShowsOnePageAndSwapsTheIcons()
    {
        using var app = new App();
        // Page checks all three pages and all three buttons on every call. Exactly the named page
        // must be shown. The selected button must show ImgSelect, and every other button must show
        // ImgDefault, so an icon left stale on the button selected before makes the test fail.
        void Page(string shown, string selected)
        {
            foreach (var (page, btn) in new[] { ("UIDiscoverPanel", "m_DisCoverBtn"), ("UIScanPanel", "m_ScanningBTn"), ("UIMePanel", "m_MeBtn") })
            {
                Assert.Equal(page == shown, app.Shown(Normal + page));
                Assert.Equal(btn == selected, app.Shown(Bar + btn + "/ImgSelect"));
                Assert.Equal(btn != selected, app.Shown(Bar + btn + "/ImgDefault"));
            }
        }
        // The clicks go back to Me after Scan and end on Discover, so each page is checked both
        // after another page replaced it and after it was opened again.
        app.Do("click " + Bar + "m_MeBtn");
        Page("UIMePanel", "m_MeBtn");
        app.Do("click " + Bar + "m_ScanningBTn");
        Page("UIScanPanel", "m_ScanningBTn");
        app.Do("click " + Bar + "m_MeBtn");
        Page("UIMePanel", "m_MeBtn");
        app.Do("click " + Bar + "m_DisCoverBtn");
        Page("UIDiscoverPanel", "m_DisCoverBtn");
    }

    [Fact]
    public void TappingDiscoverWhileOnItMovesTheListsToTheTop()
    {
        using var app = new App();
        // Nine projects named P1 to P9 are written as the cached project list before Start(false)
        // runs, so the Discover list is built from PlayerPrefs and needs no server.
        PlayerPrefs.SetString("PlayerKeysProjectList", "{\"code\":1,\"data\":[" + string.Join(",", Enumerable.Range(1, 9).Select(i => Content.Project(i, "P" + i))) + "]}");
        app.Start(false);
        var content = Normal + "UIDiscoverPanel/ListView2/Content/";
        Assert.True(app.Shown(content + "HomePageItem#0"));
        // The drag scrolls far enough that P1 leaves the screen. Tapping Discover again while
        // already on it must bring P1 back into view.
        app.Do("drag " + Normal + "UIDiscoverPanel/ListView2 0 1500");
        Assert.DoesNotContain("\"P1\"", app.Screen);
        app.Do("click " + Bar + "m_DisCoverBtn");
        Assert.Contains("\"P1\"", app.Screen);
    }

    [Fact]
    public void MePageOpensAboutUsClearsTheCacheAndOpensFeedback()
    {
        using var app = new App();
        // Do runs its commands in the order given.
        app.Do("click " + Bar + "m_MeBtn", "click " + Normal + "UIMePanel/m_AboutUsBtn");
        Assert.True(app.Shown(PopUp + "UIAboutUsPanel"));
        app.Do("click " + PopUp + "UIAboutUsPanel/ReturnBtn");
        // Return removes the panel rather than hiding it, because Find gives null.
        Assert.Null(app.Find(PopUp + "UIAboutUsPanel"));

        // A marker preference and a cached image file show whether the cache was really cleared.
        PlayerPrefs.SetString("kept", "1");
        var image = Directory.CreateDirectory(AppConst.Cache_Image_Path).FullName + "a.png";
        File.WriteAllText(image, "x");
        // Both the close button and the background must close the dialog without clearing
        // anything, which the next assertion checks after both tries.
        foreach (var close in new[] { "closeBtn", "backGroundBtn" })
        {
            app.Do("click " + Normal + "UIMePanel/m_ClearCacheBtn", "click " + PopUp + "UIClearCachePanel/" + close);
            Assert.Null(app.Find(PopUp + "UIClearCachePanel"));
        }
        Assert.True(PlayerPrefs.GetString("kept") == "1" && File.Exists(image));
        // Confirming deletes the preference and the image file but must keep the image directory
        // itself.
        app.Do("click " + Normal + "UIMePanel/m_ClearCacheBtn", "click " + PopUp + "UIClearCachePanel/enterBtn");
        Assert.False(PlayerPrefs.GetString("kept") == "1" || File.Exists(image));
        Assert.True(Directory.Exists(AppConst.Cache_Image_Path));
        Assert.Contains("\"清理成功\"", app.Screen);
        Assert.Null(app.Find(PopUp + "UIClearCachePanel"));

        app.Do("click " + Normal + "UIMePanel/m_FeedBackBtn");
        Assert.False(app.Shown(Normal + "UIMePanel"));
        // With nothing typed, the sure button leaves the feedback panel open.
        app.Do("click " + PopUp + "UIFeedBackPanel/mSureBtn");
        Assert.True(app.Shown(PopUp + "UIFeedBackPanel"));
        app.Do("click " + PopUp + "UIFeedBackPanel/mReturnBtn");
        Assert.True(app.Shown(Normal + "UIMePanel"));
        Assert.Null(app.Find(PopUp + "UIFeedBackPanel"));
    }

    [Fact]
    public void LowMemoryShowsItsTip()
    {
        using var app = new App();
        app.Do("wait 3", "lowmemory");
        Assert.Contains("\"内存不足\"", app.Screen);
    }

    [Fact]
    public void LogPrintsOnlyWhenShownAndAtItsLevel()
    {
        const string Clicked = "点击了关于我们";
        // Do returns the output printed while its commands ran. With the default App the about-us
        // click message appears in that output.
        using (var app = new App())
            Assert.Contains(Clicked, app.Do("click " + Bar + "m_MeBtn", "click " + Normal + "UIMePanel/m_AboutUsBtn"));
        // With log level 1 the same message is filtered out.
        using (var app = new App(showLog: true, logLevel: 1))
            Assert.DoesNotContain(Clicked, app.Do("click " + Bar + "m_MeBtn", "click " + Normal + "UIMePanel/m_AboutUsBtn"));
        // The level set through the earlier App carries over, so it is put back to 0 here. That
        // way showLog: false is the only reason nothing with "log:" is printed.
        Log.SetLogLevel(0);
        using (var app = new App(showLog: false))
            Assert.DoesNotContain("log:", app.Do("click " + Bar + "m_MeBtn", "click " + Normal + "UIMePanel/m_AboutUsBtn"));
    }

    [Fact]
    public void TestPanelsLoadARSceneAndBackToMainClosingNonInheritPanels()
    {
        using var app = new App();
        // The test panel is not reached by any navigation button, so it is opened directly through
        // the UIManager singleton.
        MonoSingleton<UIManager>.Instance.OpenPanel<UITestPanel>();
        app.Do("click " + Normal + "UITestPanel/EnterBtn");
        // The event mask panel is up right after the click, before the scene change that follows a
        // second later.
        Assert.True(app.Shown(PopUp + "UIEventMaskPanel"));
        app.Do("wait 1");
        Assert.Contains("scene ARScene", app.Screen);

        MonoSingleton<UIManager>.Instance.OpenPanel<UITestTowPanel>();
        // A panel shown through ShowNotInheritUIPanel must still be destroyed when the app returns
        // to Main. Unity's overloaded == reports a destroyed object as null, and that is how extra
        // is checked.
        var extra = MonoSingleton<UIManager>.Instance.ShowNotInheritUIPanel(Resources.Load<GameObject>("Prefabs/UI/UIAboutUsPanel"));
        app.Do("click " + Normal + "UITestTowPanel/BackBtn");
        Assert.Null(app.Find(Normal + "UITestTowPanel"));
        // The extra panel still exists right after the back click and is gone only after the scene
        // switch.
        Assert.True(extra != null);
        app.Do("wait 1");
        Assert.Contains("scene Main", app.Screen);
        Assert.True(extra == null);
    }
}
