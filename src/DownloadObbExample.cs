using UnityEngine;

/// <summary>
/// Downloader of the extension data on Android; the PC game switches it off at start.
/// </summary>
public class DownloadObbExample : MonoBehaviour
{
}
