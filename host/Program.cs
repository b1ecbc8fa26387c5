// The Unity player's part: boots the first scene, runs frames at about 60 per second until Application.Quit,
// and turns typed lines on standard input into the user's clicks, typing and keys.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class UnityPlayer
{
    /// <summary>Registers the game's scenes with EngineLoop.RegisterScene before the first frame.</summary>
    public static readonly List<Action<string[]>> Boot = new List<Action<string[]>>();
    /// <summary>
    /// Scenes.Register replaces this default with "DedicatedServer" when the arguments hold
    /// -batchmode. Run loads the scene only if the engine loop knows a scene by this name.
    /// </summary>
    public static string FirstScene = "CommandLineScene";
    /// <summary>
    /// Filled by the background reader thread and drained by the frame loop, so it is the one value
    /// shared between the two threads.
    /// </summary>
    static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
    /// <summary>
    /// Keys pressed by a "key" command. They stay held through exactly one RunFrame and are
    /// released right after it.
    /// </summary>
    static readonly List<KeyCode> releaseKeys = new List<KeyCode>();
    /// <summary>
    /// Real time before which no queued command is taken. Each "wait" replaces it rather than
    /// adding to it.
    /// </summary>
    static float resumeAt;

    public static void Run(string[] args, TextReader input)
    {
        // Boot actions run before the first scene is chosen, because Scenes.Register both
        // registers the scenes and may change FirstScene.
        foreach (var boot in Boot) boot(args);
        if (EngineLoop.HasScene(FirstScene)) SceneManager.LoadScene(FirstScene);
        if (input != null)
            new Thread(() => { string line; while ((line = input.ReadLine()) != null) lines.Enqueue(line); }) { IsBackground = true }.Start();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        double last = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // The frame delta is capped at one third of a second; a 2 s stall still advances the
            // game by only 0.333 s.
            EngineLoop.RunFrame((float)Math.Min(now - last, 1.0 / 3.0));
            last = now;
            // Quit is checked right after the frame, so a pending key release or command is not
            // run after Application.Quit.
            if (EngineLoop.QuitRequested) break;
            // A key pressed by the previous iteration's command has now been seen by one frame, so
            // it is released here.
            foreach (var key in releaseKeys) Input.SetKey(key, false);
            releaseKeys.Clear();
            string line;
            // At most one command runs per frame. While a wait is pending, lines stay in the
            // queue.
            if (Time.realtimeSinceStartup >= resumeAt && lines.TryDequeue(out line)) Execute(line.Trim());
            // Sleeps out the rest of a 1/60 s budget measured from the frame start; a frame longer
            // than that leaves no sleep.
            double sleep = 1.0 / 60.0 - (clock.Elapsed.TotalSeconds - now);
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
    }

    static void Execute(string line)
    {
        // At most three parts, so the text of "type Canvas/Name Ann Lee" stays whole as "Ann Lee".
        // A blank line gives no parts and is ignored.
        var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return;
        try
        {
            switch (parts[0])
            {
                // A missing path makes parts[1] throw IndexOutOfRangeException, which is reported
                // as a bad command.
                case "click": Click(parts[1]); break;
                case "type": Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                // Key names match case-insensitively; an unknown name throws ArgumentException,
                // reported as a bad command.
                case "key": var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true); Input.SetKey(key, true); releaseKeys.Add(key); break;
                // "wait 1.5" holds further commands for 1.5 s of real time. The number is parsed
                // in the invariant culture, so a comma decimal fails as a bad command.
                case "wait": resumeAt = Time.realtimeSinceStartup + float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture); break;
                case "show": Show(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only malformed input is reported on the console; any other exception from the
            // command goes to the Unity log.
            Console.WriteLine("bad command: " + line);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// GameObject.Find accepts a hierarchy path such as "Canvas/Panel/OK" and finds only active
    /// objects. A missing object and a missing component both print the same message and return
    /// null.
    /// </summary>
    static T Find<T>(string path) where T : Component
    {
        var go = GameObject.Find(path);
        var c = go == null ? null : go.GetComponent<T>();
        if (c == null) Console.WriteLine("no active " + typeof(T).Name + " at " + path);
        return c;
    }

    static void Click(string path)
    {
        var button = Find<Button>(path);
        if (button == null) return;
        // A hidden, disabled or non-interactable button is reported instead of clicked, so
        // commands cannot reach what a user could not.
        if (!button.isActiveAndEnabled || !button.IsInteractable()) Console.WriteLine("not interactable: " + path);
        else button.onClick.Invoke();
    }

    static void Type(string path, string text)
    {
        var field = Find<InputField>(path);
        if (field == null) return;
        field.text = text;
        // Fires end-of-edit with the field's text as it stands after assignment, as if the user
        // had finished typing.
        field.onEndEdit.Invoke(field.text);
    }

    static string PathOf(Transform t)
    {
        // Builds the path from the root down, e.g. "Canvas/Panel/Title", which is the form click
        // and type accept.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void Show()
    {
        // Lists active Text components first, then active input fields marked "[input]", each with
        // the path a command can use.
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.isActiveAndEnabled))
            Console.WriteLine(PathOf(text.transform) + ": " + text.text);
        foreach (var field in UnityEngine.Object.FindObjectsOfType<InputField>().Where(f => f.isActiveAndEnabled))
            Console.WriteLine(PathOf(field.transform) + " [input]: " + field.text);
    }
}

class Program
{
    static void Main(string[] args)
    {
        UnityPlayer.Boot.Add(Scenes.Register);
        // Under -batchmode no input is read, so the player takes no commands.
        UnityPlayer.Run(args, args.Contains("-batchmode") ? null : Console.In);
    }
}
