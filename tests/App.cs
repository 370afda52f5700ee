// Starts the app as the example does, drives it with the example's commands and reads its screen.
using System.IO.Compression;
using System.Text;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class App : IDisposable
{
    public readonly string Data = Directory.CreateTempSubdirectory("garmeLin-test").FullName;
    public readonly string ContentDir;
    public ContentServer.Server Server;
    readonly StringWriter output = new StringWriter();
    readonly bool showLog;
    readonly int logLevel;

    /// <summary>content fills the server's folder; without it the phone is offline.</summary>
    public App(Action<Content> content = null, bool showLog = true, int logLevel = 0)
    {
        this.showLog = showLog;
        this.logLevel = logLevel;
        if (content != null)
        {
            ContentDir = Path.Combine(Data, "content");
            content(new Content(ContentDir));
            Server = ContentServer.Server.Start(ContentDir);
            Environment.SetEnvironmentVariable("GARMELIN_SERVER", Server.Url);
        }
        Start(content != null);
    }

    /// <summary>Starts the app again on the same data, as the next launch of the phone.</summary>
    public void Start(bool online)
    {
        Player.Out = output;
        Player.Reset(Data);
        Scenes.Register(showLog, logLevel);
        Player.Net = online;
        Player.Start();
        Player.Wait(1);
    }

    /// <summary>Runs commands; returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int mark = output.GetStringBuilder().Length;
        foreach (var c in commands) Player.Execute(c);
        return output.ToString().Substring(mark);
    }

    public string Screen => Player.ScreenText();
    public string Output => output.ToString();
    public GameObject Find(string path) => Player.Find(path);
    public bool Shown(string path) => Find(path) is GameObject go && go.activeInHierarchy;

    public void Dispose()
    {
        Server?.Dispose();
        Player.Out = Console.Out;
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}

/// <summary>Writes a content folder for the server's replacement.</summary>
public sealed class Content
{
    public readonly string Dir;
    public Content(string dir) { Dir = dir; Directory.CreateDirectory(Path.Combine(dir, "files")); }

    public void Write(string name, string text) => System.IO.File.WriteAllText(Path.Combine(Dir, name), text);
    public void File(string name, byte[] bytes)
    {
        var path = Path.Combine(Dir, "files", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        System.IO.File.WriteAllBytes(path, bytes);
    }

    /// <summary>A recognition database zip: NAME.xml with one image target per name, and NAME.dat.</summary>
    public void Database(string name, params string[] targets)
    {
        Directory.CreateDirectory(Path.Combine(Dir, "databases"));
        var xml = "<QCARConfig><Tracking>" + string.Concat(targets.Select(t => $"<ImageTarget name=\"{t}\" size=\"1 1\"/>")) + "</Tracking></QCARConfig>";
        System.IO.File.WriteAllBytes(Path.Combine(Dir, "databases", name + ".zip"), Zip((name + ".xml", Encoding.UTF8.GetBytes(xml)), (name + ".dat", new byte[] { 1, 2, 3 })));
    }

    public static byte[] Png(int w = 4, int h = 4) => SkiaSharp.SKImage.FromBitmap(new SkiaSharp.SKBitmap(w, h)).Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray();

    public static byte[] Zip(params (string name, byte[] data)[] entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (name, data) in entries)
                using (var s = zip.CreateEntry(name).Open()) s.Write(data);
        return ms.ToArray();
    }

    /// <summary>A project with its sub-projects: (id, name, trackable, package file).</summary>
    public static string Project(int id, string name, params (int id, string name, string trackable, string package)[] subs) =>
        $"{{\"id\":{id},\"version\":1,\"status\":\"1\",\"name\":\"{name}\",\"download_address\":\"\",\"main_image\":\"img/p{id}.png\",\"subInfo\":[" +
        string.Join(",", subs.Select(s => $"{{\"id\":{s.id},\"version\":1,\"status\":\"1\",\"name\":\"{s.name}\",\"main_image\":\"img/s{s.id}.png\",\"databaseName\":\"{s.trackable}\",\"TrackableName\":\"{s.trackable}\",\"downLoadAndFile\":\"{s.package}\",\"downLoadIosFile\":\"\"}}")) + "]}";

    public void Projects(params string[] projects) => Write("projects.json", "[" + string.Join(",", projects) + "]");

    public static readonly string Alpha = Project(1, "Alpha Project", (11, "Alpha", "Alpha", "pkg/Alpha.zip"), (12, "Beta", "Beta", ""), (13, "Delta", "Delta", "pkg/Delta.zip"));
    public static readonly string Gamma = Project(2, "Gamma Project", (21, "Gamma", "Gamma", "pkg/Gamma.zip"));
    public static readonly string Empty = Project(3, "Empty Project");

    /// <summary>Three projects (three, one and no sub-projects), two banners, the databases,
    /// the images and the packages of Alpha and Gamma.</summary>
    public static void Standard(Content c)
    {
        c.Projects(Alpha, Gamma, Empty);
        c.Write("banners.json", $"[{{\"id\":1,\"status\":\"1\",\"image\":\"img/b1.png\",\"projectInfo\":{Alpha}}},{{\"id\":2,\"status\":\"1\",\"image\":\"img/b2.png\",\"projectInfo\":{Gamma}}}]");
        c.Version("1.0.0");
        foreach (var name in new[] { "Alpha", "Beta", "Delta", "Gamma" }) c.Database(name, name);
        foreach (var img in new[] { "p1", "p2", "p3", "s11", "s12", "s13", "s21", "b1", "b2" }) c.File("img/" + img + ".png", Png());
        c.Package("Alpha", Scene("Alpha"));
        c.Package("Gamma", Scene("Gamma"));
    }

    public void Version(string limit) => Write("version.json", "{\"id\":1,\"name\":\"garmeLin\",\"mark\":\"\",\"limitVersion\":\"" + limit + "\"}");

    /// <summary>A content package: the bundle (the prefab, the target image, more assets) and a video.</summary>
    public void Package(string trackable, string prefab, params (string name, byte[] data)[] assets)
    {
        var bundle = Zip(new[] { (trackable + ".json", Encoding.UTF8.GetBytes(prefab)), (trackable + ".png", Png()) }.Concat(assets).ToArray());
        File("pkg/" + trackable + ".zip", Zip(("bundle", bundle), ("Video/clip.mp4", new byte[] { 0, 0, 0, 24 })));
    }

    /// <summary>The plainest content: ABMain, its map, and an object opened by ABMain.Init.</summary>
    public static string Scene(string name, string open = "") =>
        $"{{\"name\":\"{name}\",\"components\":[{{\"type\":\"garmeLin.ABMain\",\"fields\":{{\"InitOpenObj\":\"Open\",\"Vec3StartExPos\":[1,2,3],\"Vec3StartExRot\":[0,90,0]}}}}]," +
        $"\"children\":[{{\"name\":\"Map\"}},{{\"name\":\"Open\",\"active\":false,\"children\":[{open}]}}]}}";
}
