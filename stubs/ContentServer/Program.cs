// The replacement of the app's content server: its console start.
var a = args.ToList();
string Arg(string n, string d) { var i = a.IndexOf(n); return i >= 0 && i + 1 < a.Count ? a[i + 1] : d; }
var dir = Path.GetFullPath(Arg("--content", "content"));
using var s = ContentServer.Server.Start(dir, int.Parse(Arg("--port", Environment.GetEnvironmentVariable("GARMELIN_PORT") ?? "8686")));
Console.WriteLine($"ContentServer listening on {s.Url} serving {dir}");
var done = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.TrySetResult(); };
done.Task.Wait();
