// Stand-in for Unity's Application and Debug (UnityEngine): paths, quit request, console logging.
using System;
using System.IO;
using System.Linq;
namespace UnityEngine;
public enum LogType { Error, Assert, Warning, Log, Exception }
public enum StackTraceLogType { None, ScriptOnly, Full }
public static class Application
{
	public delegate void LogCallback(string condition, string stackTrace, LogType type);
	public static event LogCallback logMessageReceived;
	public static string persistentDataPath
	{
		get
		{
			var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
			// UNITY_PERSISTENT_DATA_PATH overrides the path, and otherwise a fixed Game folder is
			// used instead of Unity's company and product folders.
			if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
			Directory.CreateDirectory(p);
			return p;
		}
	}
	public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
	/// <summary>
	/// Read from the entry assembly's version, not from Unity's player settings.
	/// </summary>
	public static string version { get { var v = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version; return v == null ? "1.0" : v.Major + "." + v.Minor; } }
	public static int targetFrameRate { get; set; } = -1;
	internal static readonly StackTraceLogType[] s_Trace = { StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly, StackTraceLogType.ScriptOnly };
	public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) => s_Trace[(int)logType] = stackTraceType;
	public static void Quit() => EngineLoop.QuitRequested = true;
	internal static void Emit(string message, string trace, LogType type) => logMessageReceived?.Invoke(message, trace, type);
}
public static class Debug
{
	static void Write(LogType type, object message, string trace = "")
	{
		var text = message == null ? "Null" : message.ToString();
		var prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
		Console.WriteLine(prefix + text + (Application.s_Trace[(int)type] == StackTraceLogType.None || trace == "" ? "" : "\n" + trace));
		Application.Emit(text, trace, type);
	}
	/// <summary>
	/// Only exceptions carry a trace here, whereas Unity also passes stack traces for plain log
	/// messages.
	/// </summary>
	public static void Log(object message) => Write(LogType.Log, message);
	public static void LogWarning(object message) => Write(LogType.Warning, message);
	public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
	public static void LogError(object message) => Write(LogType.Error, message);
	public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, string.Join("\n", (exception.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"))));
}
