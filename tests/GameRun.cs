// Test helpers: the game run in this process through the host's scenes, or the host run as a program.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
    /// <summary>A fresh persistent data folder, and the engine with the host's scenes registered.</summary>
    public static string Reset(string dataPath = null)
    {
        EngineLoop.Reset();
        // As in a new program: no network manager of an earlier test stays subscribed.
        LevelScene.OnCompetitionEnd = null;
        dataPath = dataPath ?? NewDataPath();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        return dataPath;
    }

    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "icefishing-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>Boots the client as the host does: CommandLineScene, then the splash screen.</summary>
    public static void Boot(params string[] args)
    {
        Scenes.Register(args);
        SceneManager.LoadScene(UnityPlayer.FirstScene);
    }

    public static void Frames(int count, float step = 1f / 60f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame(step);
        }
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds = 10f, float step = 1f / 60f)
    {
        for (float t = 0; t < seconds; t += step)
        {
            if (condition())
            {
                return;
            }
            EngineLoop.RunFrame(step);
        }
        Assert.True(condition(), "condition not reached in " + seconds + " s of frames");
    }

    /// <summary>Sets serialized fields from name, value pairs, as a scene file does.</summary>
    public static T Set<T>(T o, params object[] f)
    {
        for (int i = 0; i < f.Length; i += 2)
            for (var t = o.GetType(); ; t = t.BaseType)
                if (t.GetField((string)f[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo x) { x.SetValue(o, f[i + 1]); break; }
        return o;
    }

    public static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) => Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", got " + actual);
}

/// <summary>The clips that audio sources play while it is listening.</summary>
public sealed class Played : List<string>, IDisposable
{
    public Played() { Application.logMessageReceived += Heard; }
    void Heard(string message, string trace, LogType type) { if (message.StartsWith("[audio] ")) Add(message.Substring(8)); }
    public void Dispose() { Application.logMessageReceived -= Heard; }
}

/// <summary>The host as a program: typed lines on standard input, printed lines read back.</summary>
public sealed class HostProcess : IDisposable
{
    readonly Process process;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();

    public HostProcess(string dataPath, params string[] args)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        foreach (string arg in args)
        {
            info.ArgumentList.Add(arg);
        }
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null) { Output.Enqueue(e.Data); lines.Add(e.Data); } };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) { Output.Enqueue(e.Data); lines.Add(e.Data); } };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public void Type(string line)
    {
        process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
    }

    /// <summary>Waits for a printed line that contains the text, and returns it.</summary>
    public string WaitFor(string text, int seconds = 30)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        string line;
        while (lines.TryTake(out line, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)))
        {
            if (line.Contains(text))
            {
                return line;
            }
        }
        Assert.Fail("no line with \"" + text + "\" in " + seconds + " s; output:\n" + string.Join("\n", Output.TakeLast(40)));
        return null;
    }

    public bool WaitForExit(int seconds)
    {
        return process.WaitForExit(seconds * 1000);
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill(true);
        }
        process.Dispose();
    }
}
