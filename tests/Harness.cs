using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene through the start's own code, in a new persistent folder, and drives it frame by frame. The
/// download server stand-in's files are served from 127.0.0.1; the console is captured as the log.
/// </summary>
public static class Harness
{
    public static readonly string Root = FindRoot();
    public static StringWriter Log;
    private static string _serverUrl;

    static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "downloads"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static void Build(string serverUrl = null)
    {
        Log = new StringWriter();
        Console.SetOut(Log);
        Console.SetError(Log);
        Scene.Build(serverUrl ?? ServerUrl, Path.Combine(Path.GetTempPath(), "dp-tests", Guid.NewGuid().ToString("N")));
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Frame();
    }

    /// <summary>Runs frames until the condition holds, failing after ten seconds.</summary>
    public static void Until(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out; log:\n" + Log);
            EngineLoop.Frame();
            Thread.Sleep(5);
        }
    }

    /// <summary>Writes a blank PNG of that size and gives its path.</summary>
    public static string Picture(int width, int height)
    {
        var path = Path.Combine(Path.GetTempPath(), "dp-tests", $"picture{width}x{height}.png");
        File.WriteAllBytes(path, Scene.Blank(width, height).EncodeToPNG());
        return path;
    }

    /// <summary>The component T of the scene's object of that name, active or not.</summary>
    public static T Named<T>(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).GetComponent<T>();

    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

    public static string Persistent(string file) => Path.Combine(Application.persistentDataPath, file);

    /// <summary>Serves stubs/downloads on a free port of 127.0.0.1, as the README's python server does.</summary>
    public static string ServerUrl
    {
        get
        {
            if (_serverUrl != null) return _serverUrl;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _serverUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(_serverUrl);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var file = Path.Combine(Root, "stubs", "downloads", context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(file)) context.Response.OutputStream.Write(File.ReadAllBytes(file));
                    else context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return _serverUrl;
        }
    }
}
