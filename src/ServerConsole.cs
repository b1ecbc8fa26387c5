using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Text interface of the dedicated server: lines typed on standard input reach the frame loop as OnInputText.
/// </summary>
public class ServerConsole : MonoBehaviour
{
    public event Action<string> OnInputText;

    private readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

    void Awake()
    {
        var reader = new Thread(ReadLines);
        reader.IsBackground = true;
        reader.Start();
    }

    private void ReadLines()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            lines.Enqueue(line);
        }
    }

    void Update()
    {
        string line;
        while (lines.TryDequeue(out line))
        {
            if (OnInputText != null) OnInputText(line.Trim());
        }
    }
}
