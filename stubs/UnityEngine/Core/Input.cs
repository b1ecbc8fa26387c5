// Stand-in for Unity's Input and KeyCode (UnityEngine): key and mouse state fed by the host, edges for one frame.
using System.Collections.Generic;
namespace UnityEngine;
public static class Input
{
	static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_DownNext = new HashSet<KeyCode>(), s_UpNext = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
	public static Vector3 mousePosition { get; private set; }
	public static void SetKey(KeyCode key, bool down)
	{
		if (down) { if (s_Held.Add(key)) s_DownNext.Add(key); }
		else if (s_Held.Remove(key)) s_UpNext.Add(key);
	}
	public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
	public static void SetMousePosition(Vector3 position) => mousePosition = position;
	internal static void BeginFrame()
	{
		s_Down = s_DownNext; s_Up = s_UpNext;
		s_DownNext = new HashSet<KeyCode>(); s_UpNext = new HashSet<KeyCode>();
	}
	internal static void Reset()
	{
		s_Held.Clear(); s_DownNext.Clear(); s_UpNext.Clear(); s_Down.Clear(); s_Up.Clear();
		mousePosition = Vector3.zero;
	}
	public static bool GetKey(KeyCode key) => s_Held.Contains(key) || s_Down.Contains(key);
	public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
	public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonUp(int button) => s_Up.Contains(KeyCode.Mouse0 + button);
	public static bool anyKeyDown => s_Down.Count > 0;
}
// The keys that the game, the host's `key` command and a key rebind use, numbered in the stand-in's own order.
public enum KeyCode
{
	None,
	A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	UpArrow, DownArrow, LeftArrow, RightArrow,
	Space, Return, Escape, Tab, Backspace, Delete,
	LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
	Mouse0, Mouse1, Mouse2
}
