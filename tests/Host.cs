using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for a test: a cleared scene, no Lua main loaded, fresh persistent and streaming folders, and the log.
/// The scripts keep static singletons, so tests run one at a time.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Each test instance gets its own two folders, so files written by one test cannot be seen by
    /// another.
    /// </summary>
    protected readonly string Persistent = NewFolder(), Streaming = NewFolder();
    protected readonly List<string> Log = new List<string>();

    protected SceneTest()
    {
        StandIn.Reset();
        // Clearing the module from package.loaded makes the next require read Main.lua again from
        // the new folder.
        CLuaLoader.luaEnv.DoString("package.loaded['Lua.Main'] = nil");
        Application.persistentDataPath = Persistent;
        Application.streamingAssetsPath = Streaming;
        // dataPath also points at the streaming folder, so code that reads from either location
        // sees the same files.
        Application.dataPath = Streaming;
        Application.logMessageReceived += OnLog;
    }

    /// <summary>
    /// Plain log lines are kept as they are; other types get a prefix such as "Error: " so tests
    /// can match on it.
    /// </summary>
    void OnLog(string text, string trace, LogType type) { lock (Log) Log.Add(type == LogType.Log ? text : type + ": " + text); }

    public virtual void Dispose()
    {
        StandIn.Reset();
        Application.logMessageReceived -= OnLog;
    }

    /// <summary>
    /// Reading takes the same lock as OnLog, which writes the list.
    /// </summary>
    protected bool Logged(string part) { lock (Log) return Log.Any(l => l.Contains(part)); }

    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    protected static T Add<T>(string name = "object") where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// The default step is one sixtieth of a second.
    /// </summary>
    protected static void Frames(int count, float dt = 1f / 60) { for (int i = 0; i < count; i++) StandIn.Frame(dt); }

    /// <summary>
    /// By default the condition is polled for up to 3000 frames before the test fails.
    /// </summary>
    protected static void Until(Func<bool> condition, int frames = 3000) => Assert.True(StandIn.RunUntil(condition, frames), "condition not reached");

    /// <summary>A file of the repository, such as the shipped StreamingAssets.</summary>
    protected static string Repo(string path)
    {
        // Walks up from the test binaries to the first folder that contains StreamingAssets, and
        // throws if no ancestor has one.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "StreamingAssets"))) return Path.Combine(dir.FullName, path);
        throw new DirectoryNotFoundException("repository root");
    }

    /// <summary>A private field of a script, where the scene itself would show it.</summary>
    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);

    protected static void Write(string folder, string path, string text)
    {
        string file = Path.Combine(folder, path);
        // Missing parent folders are created first, so nested paths such as
        // "AssetBundles/x.unity3d" can be written directly.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }
}

/// <summary>An HTTP server on 127.0.0.1 serving given files and answers, recording what it receives.</summary>
public sealed class TestServer : IDisposable
{
    readonly HttpListener m_Listener = new HttpListener();
    /// <summary>
    /// Keyed by the request path without its leading slash, as Serve computes it.
    /// </summary>
    public readonly Dictionary<string, (int status, byte[] body)> Answers = new Dictionary<string, (int, byte[])>();
    public readonly List<(string method, string path, string contentType, string token, string body)> Requests = new List<(string, string, string, string, string)>();
    public readonly string Url;
    /// <summary>Answers without a Content-Length header.</summary>
    public bool Chunked;

    public TestServer()
    {
        // Binding to port 0 lets the system pick a free port; the probe is stopped so HttpListener
        // can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        m_Listener.Prefixes.Add(Url);
        m_Listener.Start();
        // As a background thread, the loop does not keep the process alive after the tests finish.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (m_Listener.IsListening)
        {
            HttpListenerContext c;
            // GetContext throws once Dispose closes the listener, which ends the thread.
            try { c = m_Listener.GetContext(); } catch { return; }
            string body = new StreamReader(c.Request.InputStream).ReadToEnd();
            string path = c.Request.Url.AbsolutePath.TrimStart('/');
            lock (Requests) Requests.Add((c.Request.HttpMethod, path, c.Request.ContentType, c.Request.Headers["token"], body));
            (int status, byte[] data) answer;
            // A path with no registered answer gets a 404 with the body "missing".
            lock (Answers) if (!Answers.TryGetValue(path, out answer)) answer = (404, System.Text.Encoding.UTF8.GetBytes("missing"));
            byte[] data = answer.data;
            c.Response.StatusCode = answer.status;
            if (Chunked) c.Response.SendChunked = true; else c.Response.ContentLength64 = data.Length;
            // HEAD requests get the status and headers but no body.
            if (c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(data, 0, data.Length);
            c.Response.Close();
        }
    }

    public void Serve(string path, string body, int status = 200) => Serve(path, System.Text.Encoding.UTF8.GetBytes(body), status);
    public void Serve(string path, byte[] body, int status = 200) { lock (Answers) Answers[path] = (status, body); }
    /// <summary>
    /// Returns the paths of recorded requests that used the given method, in the order they
    /// arrived.
    /// </summary>
    public string[] Asked(string method) { lock (Requests) return Requests.Where(r => r.method == method).Select(r => r.path).ToArray(); }
    public void Dispose() => m_Listener.Close();
}
