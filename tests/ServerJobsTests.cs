// The jobs that talk to the content server's replacement.
using garmeLin;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class ServerJobsTests
{
    const string Bar = "UIRoot/Fixed_Panel/UIBottomNavigationBar/";
    const string Discover = "UIRoot/Normal_Panel/UIDiscoverPanel/";
    const string PopUp = "UIRoot/PopUp_Panel/";
    /// <summary>
    /// An index is added to Row to name one Discover row, as in Row + "0".
    /// </summary>
    const string Row = Discover + "ListView2/Content/HomePageItem#";

    /// <summary>
    /// Texts joins the text of every Text component under the path with "|", in hierarchy order, so
    /// a path holding a single Text gives just that text.
    /// </summary>
    static string Texts(App app, string path) => string.Join("|", app.Find(path).GetComponentsInChildren<Text>().Select(t => t.text));

    [Fact]
    public void StartUpPreloadCachesTheProjectListAndOpensMainEvenWithTheServerDown()
    {
        // Content.Standard fills the server's content before start-up. The start-up preload must
        // write the project list to PlayerPrefs and load its three projects into AppManager.
        using var app = new App(Content.Standard);
        Assert.Contains("scene Main", app.Screen);
        Assert.Contains("Gamma Project", PlayerPrefs.GetString("PlayerKeysProjectList"));
        Assert.Equal(3, MonoSingleton<AppManager>.Instance.ProjectJson.data.Count);

        // With the server stopped and PlayerPrefs cleared, a restart still reaches Main. The
        // cached list is then the empty string that GetString returns for a missing key.
        app.Server.Stop();
        PlayerPrefs.DeleteAll();
        app.Start(true);
        Assert.Contains("scene Main", app.Screen);
        Assert.Equal("", PlayerPrefs.GetString("PlayerKeysProjectList"));
    }

    [Fact]
    public void DatabasesAreDownloadedCountedUnpackedAndNotFetchedAgain()
    {
        var counts = new List<string>();
        // An extra database "Evil" is served as a zip holding an entry named "../../escaped.xml".
        // Unpacking must write that file neither into Atlas nor two levels up, while Evil still
        // counts among the loaded names.
        using var app = new App(c => { Content.Standard(c); c.Database("Evil", "Evil"); File.WriteAllBytes(Path.Combine(c.Dir, "databases", "Evil.zip"), Content.Zip(("../../escaped.xml", new byte[1]), ("Evil.xml", new byte[1]), ("Evil.dat", new byte[1]))); });
        var ar = MonoSingleton<ARManager>.Instance;
        Assert.True(ar.isInitDatabase);
        // The names are sorted before comparing, so the order in which the databases were loaded
        // does not matter.
        Assert.Equal(new[] { "Alpha", "Beta", "Delta", "Evil", "Gamma" }, ar.TotalXmlName.OrderBy(n => n));
        Assert.True(File.Exists(AppConst.Atlas_DataPath + "Gamma.xml") && File.Exists(AppConst.Atlas_DataPath + "Gamma.dat"));
        Assert.False(File.Exists(Path.Combine(app.Data, "Atlas", "escaped.xml")) || File.Exists(Path.Combine(app.Data, "escaped.xml")));
        Assert.Null(app.Find(PopUp + "UIDownloadDatabase"));

        // Alpha's write time is saved and Beta's zip is deleted. The player is then restarted step
        // by step (Reset, Register, Start), so only the missing Beta should be downloaded again:
        // the counter shows a single "1/1", and Alpha's file keeps its time.
        var stamp = File.GetLastWriteTimeUtc(AppConst.Atlas_CacheZIP_Path + "Alpha.zip");
        File.Delete(AppConst.Atlas_CacheZIP_Path + "Beta.zip");
        Player.Out = new StringWriter();
        Player.Reset(app.Data);
        Scenes.Register(true, 0);
        Player.Start();
        // Each of the 30 frames records the counter text at most once, so a value shown for many
        // frames is stored only once and the list holds each distinct step.
        for (int i = 0; i < 30; i++)
        {
            Player.Frame();
            var text = app.Find(PopUp + "UIDownloadDatabase")?.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text.StartsWith("已加载"))?.text;
            if (text != null && !counts.Contains(text)) counts.Add(text);
        }
        Assert.Equal(new[] { "已加载：1/1" }, counts);
        Assert.Equal(stamp, File.GetLastWriteTimeUtc(AppConst.Atlas_CacheZIP_Path + "Alpha.zip"));
        Assert.True(File.Exists(AppConst.Atlas_CacheZIP_Path + "Beta.zip"));
    }

    [Fact]
    public void OnlyAnOlderVersionIsToldToUpdateAndFailuresEndTheDatabaseStep()
    {
        // When the server reports 9.9.9, the update tip is shown. The following wait prints an
        // "open: " line, and the database step never finishes.
        using (var app = new App(c => { Content.Standard(c); c.Version("9.9.9"); }))
        {
            Assert.Contains("\"当前版本过低，请更新最新版本\"", app.Screen);
            Assert.Contains("open: ", app.Do("wait 1"));
            Assert.False(MonoSingleton<ARManager>.Instance.isInitDatabase);
        }
        // With 0.12.0 the database step completes, so that version is not treated as requiring an
        // update.
        using (var app = new App(c => { Content.Standard(c); c.Version("0.12.0"); }))
            Assert.True(MonoSingleton<ARManager>.Instance.isInitDatabase);
        using (var app = new App(Content.Standard))
        {
            // Deleting Atlas makes all four databases download again. The loop runs until the
            // counter reads "1/4", or for at most 30 frames, and then the network is cut off.
            Directory.Delete(Path.Combine(app.Data, "Atlas"), true);
            Player.Reset(app.Data);
            Scenes.Register(true, 0);
            Player.Start();
            for (int i = 0; i < 30 && app.Find(PopUp + "UIDownloadDatabase/TopPanel/UpdateCountText")?.GetComponent<Text>().text != "已加载：1/4"; i++) Player.Frame();
            app.Do("net off", "wait 1");
            // The failure closes the download popup and keeps only Alpha, the one database
            // finished before the cut.
            Assert.Null(app.Find(PopUp + "UIDownloadDatabase"));
            Assert.Equal(new[] { "Alpha" }, MonoSingleton<ARManager>.Instance.TotalXmlName);
        }
        // Without version.json the atlas-failed tip is shown and no download popup opens.
        using (var app = new App(c => File.Delete(Path.Combine(c.Dir, "version.json"))))
        {
            Assert.Contains("\"图集获取失败，请检查配置\"", app.Screen);
            Assert.Null(app.Find(PopUp + "UIDownloadDatabase"));
        }
    }

    [Fact]
    public void DiscoverRowsShowNameImageAndHeightAndOpenByTheirSubProjects()
    {
        // The fourth project has a 40-character name. Its row is 45 taller than the 494.4 of a
        // one-line row, and both heights are compared to one decimal place.
        using var app = new App(c => { Content.Standard(c); c.Projects(Content.Alpha, Content.Gamma, Content.Empty, Content.Project(4, new string('长', 40))); });
        Assert.Equal("Alpha Project", Texts(app, Row + "0/Text"));
        Assert.NotNull(app.Find(Row + "0/ViewPanel").GetComponentInChildren<RawImage>().texture);
        Assert.Equal(494.4f, ((RectTransform)app.Find(Row + "0").transform).rect.height, 1);
        Assert.Equal(494.4f + 45, ((RectTransform)app.Find(Row + "3").transform).rect.height, 1);

        // Row 2 is the empty project and gives the no-data tip. Row 0 opens the sub-project panel
        // in place of Discover. Row 1 goes through the loading panel to ARScene.
        app.Do("click " + Row + "2/Button");
        Assert.Contains("\"暂无数据\"", app.Screen);
        app.Do("click " + Row + "0/Button");
        Assert.True(app.Shown(PopUp + "UISubProjectPanel"));
        Assert.False(app.Shown(Discover));
        app.Do("click " + PopUp + "UISubProjectPanel/ReturnBtn");
        Assert.True(app.Shown(Discover));
        app.Do("click " + Row + "1/Button");
        Assert.True(app.Shown(PopUp + "UILoadingPanel"));
        app.Do("wait 1");
        Assert.Contains("scene ARScene", app.Screen);
    }

    [Fact]
    public void FavouritesPageHoldsTheSavedSubProjectsOrTheEmptyRow()
    {
        using var app = new App(Content.Standard);
        const string Page = Discover + "ListView2page/Content/";
        Assert.True(app.Shown(Page + "NullPageItem#0"));
        // One favourite, project 1 with sub id 13, is saved. Switching to Me and back rebuilds the
        // favourites page from it, and the page shows that single sub project.
        Util.SaveCollectionData(new SaveCollectionJson { data = new List<ProjectId> { new ProjectId { projectId = 1, SubIdList = new List<int> { 13 } } } });
        app.Do("click " + Bar + "m_MeBtn", "click " + Bar + "m_DisCoverBtn");
        Assert.Equal("Alpha Project", Texts(app, Page + "HomePageItem#0/Text"));
        app.Do("click " + Page + "HomePageItem#0/Button");
        Assert.Single(app.Find(PopUp + "UISubProjectPanel").GetComponentsInChildren<SubProjectItem>());
        Assert.Contains("\"Delta\"", app.Screen);
    }

    [Fact]
    public void RecommendCollectionAndAFarDragMoveThePages()
    {
        using var app = new App(Content.Standard);
        // X reads a Discover child's local x. The two pages sit 1080 apart: Recommend shows
        // ListView2 at 0, and Collection shifts both pages by -1080. RctSign follows the tab that
        // was picked.
        float X(string path) => app.Find(Discover + path).transform.localPosition.x;
        app.Do("click " + Discover + "Collection");
        Assert.Equal((-1080f, 0f), (X("ListView2"), X("ListView2page")));
        Assert.Equal(X("Collection"), X("RctSign"));
        app.Do("click " + Discover + "Recommend");
        Assert.Equal((0f, 1080f), (X("ListView2"), X("ListView2page")));
        Assert.Equal(X("Recommend"), X("RctSign"));

        // An 80-unit drag is too short and the page springs back. A 300-unit drag turns to the
        // favourites page, and a 300-unit drag back on that page returns.
        app.Do("drag " + Discover + "ListView2 -80 0", "wait 1");
        Assert.Equal((0f, 1080f), (X("ListView2"), X("ListView2page")));
        app.Do("drag " + Discover + "ListView2 -300 0", "wait 1");
        Assert.Equal((-1080f, 0f), (X("ListView2"), X("ListView2page")));
        Assert.Equal(X("Collection"), X("RctSign"));
        app.Do("drag " + Discover + "ListView2page 300 0", "wait 1");
        Assert.Equal((0f, 1080f), (X("ListView2"), X("ListView2page")));
    }

    [Fact]
    public void SearchListsMatchesMovesTheFieldAndClearsOnTap()
    {
        using var app = new App(c => { Content.Standard(c); c.Projects(Content.Alpha, Content.Gamma, Content.Empty, Content.Project(4, new string('长', 40))); });
        const string Pop = PopUp + "UISearchPop/";
        const string Found = Pop + "loopListView2/Content/HomePageItem#";
        app.Do("click " + Discover + "SearchBtn");
        var field = app.Find(Pop + "m_InputField").transform;
        var start = field.position;
        // Typing nothing keeps the field in place and lists no rows.
        app.Do("type " + Pop + "m_InputField", "wait 1");
        Assert.Equal(start, field.position);
        Assert.False(app.Shown(Found + "0"));
        // The later text replaces the earlier one, so only "Project" matches. The 40-character
        // name does not contain it, which leaves three rows of the same height, in list order.
        app.Do("type " + Pop + "m_InputField 长", "wait 1", "type " + Pop + "m_InputField Project", "wait 1");
        float Height(int row) => ((RectTransform)app.Find(Found + row).transform).rect.height;
        Assert.Equal(Height(1), Height(0));
        Assert.Equal("Alpha Project|Gamma Project|Empty Project", string.Join("|", new[] { 0, 1, 2 }.Select(i => Texts(app, Found + i + "/Text"))));
        // While results are listed the field sits at m_EndPos. Clicking the field clears the
        // results and moves it back to its start.
        Assert.Equal(app.Find(Pop + "m_EndPos").transform.position, field.position);
        app.Do("click " + Pop + "m_InputField", "wait 1");
        Assert.False(app.Shown(Found + "0"));
        Assert.Equal(start, field.position);
        // Opening the empty project from search gives the same no-data tip as on Discover.
        app.Do("type " + Pop + "m_InputField Empty", "wait 1", "click " + Found + "0/Button");
        Assert.Contains("\"暂无数据\"", app.Screen);
        app.Do("click " + Pop + "m_ReturnBtn");
        Assert.True(app.Shown(Discover));
        Assert.Null(app.Find(PopUp + "UISearchPop"));
    }

    [Fact]
    public void SubProjectPanelShowsTwoTilesARowAndReturnsToItsOpener()
    {
        using var app = new App(Content.Standard);
        const string Sub = PopUp + "UISubProjectPanel/";
        const string Tile = Sub + "loopListView2/Content/SubProjectItem#";
        app.Do("click " + Row + "0/Button");
        Assert.Equal("Alpha Project", Texts(app, Sub + "ProjectName"));
        // Alpha's three sub projects are laid out two to a tile: Alpha and Beta fill tile 0, and
        // Delta sits on the left of tile 1, whose right button is hidden.
        Assert.Equal(("Alpha", "Beta", "Delta"), (Texts(app, Tile + "0/LeftBtn"), Texts(app, Tile + "0/RightBtn"), Texts(app, Tile + "1/LeftBtn")));
        Assert.False(app.Shown(Tile + "1/RightBtn"));
        Assert.NotNull(app.Find(Tile + "0").GetComponentInChildren<RawImage>().texture);
        // Beta, the right button of tile 0, gives the no-data tip.
        app.Do("click " + Tile + "0/RightBtn");
        Assert.Contains("\"暂无数据\"", app.Screen);
        app.Do("click " + Sub + "ReturnBtn");
        Assert.True(app.Shown(Discover));

        // Return goes back to whichever page opened the panel. Opened from a Scan banner, it
        // returns to Scan.
        app.Do("click " + Bar + "m_ScanningBTn", "click UIRoot/Normal_Panel/UIScanPanel/m_LoopListView/Content/Item#0/Image");
        Assert.False(app.Shown("UIRoot/Normal_Panel/UIScanPanel"));
        app.Do("click " + Sub + "ReturnBtn");
        Assert.True(app.Shown("UIRoot/Normal_Panel/UIScanPanel"));

        app.Do("click " + Bar + "m_DisCoverBtn", "click " + Discover + "SearchBtn", "type " + PopUp + "UISearchPop/m_InputField Alpha", "wait 1");
        // Opened from a search result, return leaves the search popup showing.
        app.Do("click " + PopUp + "UISearchPop/loopListView2/Content/HomePageItem#0/Button", "click " + Sub + "ReturnBtn");
        Assert.True(app.Shown(PopUp + "UISearchPop"));
    }

    [Fact]
    public void ScanPageCachesTheBannersAndShowsDotsAndTheBackdrop()
    {
        using var app = new App(Content.Standard);
        const string Scan = "UIRoot/Normal_Panel/UIScanPanel/";
        // Big skips child 0 of m_TrDotElem and reads whether each remaining dot's "Big" child is
        // active, one entry per banner.
        bool[] Big() => Enumerable.Range(1, app.Find(Scan + "m_TrDotElem").transform.childCount - 1).Select(i => app.Find(Scan + "m_TrDotElem").transform.GetChild(i).Find("Big").gameObject.activeSelf).ToArray();
        app.Do("click " + Bar + "m_ScanningBTn", "wait 1");
        Assert.Contains("Gamma Project", PlayerPrefs.GetString("PlayerKeysBannerList"));
        // The first dot is big on opening. A drag of -600 moves to the second banner and its dot.
        Assert.Equal(new[] { true, false }, Big());
        Assert.True(app.Shown(Scan + "m_BlurPanel"));
        Assert.NotNull(app.Find(Scan + "m_BlurPanel/m_BlurImg").GetComponent<RawImage>().texture);
        app.Do("drag " + Scan + "m_LoopListView -600 0", "wait 1");
        Assert.Equal(new[] { false, true }, Big());

        // After a restart with Start(false), the banners come from the PlayerPrefs cache, and the
        // first dot is big again.
        app.Start(false);
        app.Do("click " + Bar + "m_ScanningBTn", "wait 1");
        Assert.Equal(new[] { true, false }, Big());

        // With an empty banner list, the go-to-AR button still loads ARScene.
        using var none = new App(c => { Content.Standard(c); c.Write("banners.json", "[]"); });
        none.Do("click " + Bar + "m_ScanningBTn", "wait 1", "click " + Scan + "m_GotoARScenes", "wait 1");
        Assert.Contains("scene ARScene", none.Screen);
    }

    [Fact]
    public void FeedbackIsPostedAndStoredOrToldOffline()
    {
        using var app = new App(Content.Standard);
        const string Panel = PopUp + "UIFeedBackPanel/";
        // The second send skips the first step because the Me page is still showing.
        var send = new[] { "click " + Bar + "m_MeBtn", "click UIRoot/Normal_Panel/UIMePanel/m_FeedBackBtn", "type " + Panel + "mInput 很好用", "click " + Panel + "mSureBtn", "wait 0.5" };
        app.Do(send);
        // The posted feedback is stored on the server side in feedback.txt with its text field.
        Assert.Contains("\"text\":\"很好用\"", File.ReadAllText(Path.Combine(app.ContentDir, "feedback.txt")));
        Assert.Contains("\"提交成功\"", app.Screen);
        Assert.True(app.Shown("UIRoot/Normal_Panel/UIMePanel"));
        Assert.Null(app.Find(PopUp + "UIFeedBackPanel"));

        // With the server stopped, sending gives the no-network tip and returns to the Me page.
        app.Server.Stop();
        app.Do(send.Skip(1).ToArray());
        Assert.Contains("\"无网络连接，请检查配置\"", app.Screen);
        Assert.True(app.Shown("UIRoot/Normal_Panel/UIMePanel"));
    }

    [Fact]
    public void ImagesAreDownloadedOnceSharedWhileLoadingAndReadFromDiskNextTime()
    {
        using var app = new App(Content.Standard);
        var cache = MonoSingleton<CacheImage>.Instance;
        // The cached file name is the MD5 of the full image URL, and p1.png is already on disk
        // after start-up.
        Assert.True(File.Exists(AppConst.Cache_Image_Path + IOExtension.CreateMD5(AppConst.Download_Address + "img/p1.png")));
        var url = AppConst.Download_Address + "img/b2.png";
        Texture2D a = null, b = null, c = null;
        // Two requests for the same URL before any frame runs call neither callback yet. After 0.1
        // seconds both receive the same Texture2D object.
        cache.DownLoadSaveMemory(url, t => a = t);
        cache.DownLoadSaveMemory(url, t => b = t);
        Assert.Null(a);
        app.Do("wait 0.1");
        Assert.True(a != null && ReferenceEquals(a, b));
        var file = AppConst.Cache_Image_Path + IOExtension.CreateMD5(url);
        Assert.True(File.Exists(file));
        // With the file moved away, the copy in memory still answers at once, without a wait.
        File.Move(file, file + ".kept");
        cache.DownLoadSaveMemory(url, t => c = t);
        Assert.NotNull(c);
        File.Move(file + ".kept", file);
        cache.DownLoadOnce(url, t => throw new InvalidOperationException());
        cache.DownLoadOnce(url, t => c = null);
        Assert.Null(c);
        bool called = false;
        // A URL with no image behind it never calls its callback.
        cache.DownLoadSaveMemory(AppConst.Download_Address + "img/none.png", t => called = true);
        app.Do("wait 0.1");
        Assert.False(called);

        // After the server stops and the app restarts, the image is read from disk with no wait.
        // It has width 4.
        app.Server.Stop();
        app.Start(true);
        Texture2D d = null;
        MonoSingleton<CacheImage>.Instance.DownLoadOnce(url, t => d = t);
        Assert.Equal(4, d.width);
    }
}
