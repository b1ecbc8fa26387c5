// Stand-in for Steamworks.NET's client API (Steamworks): SteamAPI, SteamUser, SteamFriends, SteamUtils.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    internal static class Local
    {
        internal static readonly CSteamID User = new CSteamID(76561190000000000UL + (ulong)Random.Shared.NextInt64(10000000000L));
        internal static readonly Dictionary<ulong, string> Names = new Dictionary<ulong, string>();
        internal static readonly Dictionary<string, string> Presence = new Dictionary<string, string>();
        internal static readonly List<(ulong id, int size)> Images = new List<(ulong, int)>();
        internal static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        internal static int Avatar(CSteamID id, int size)
        {
            if (!Images.Contains((id.m_SteamID, size))) Images.Add((id.m_SteamID, size));
            return Images.IndexOf((id.m_SteamID, size)) + 1;
        }
    }
    public static class SteamAPI
    {
        public static bool Init() => true;
        public static void RunCallbacks() => Dispatch.Run(false);
        public static void Shutdown() { }
    }
    public static class SteamUser
    {
        public static CSteamID GetSteamID() => Local.User;
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket) => Auth.Issue(pTicket, cbMaxTicket, out pcbTicket);
        public static void CancelAuthTicket(HAuthTicket hAuthTicket) => Auth.Cancel(hAuthTicket);
    }
    public static class SteamFriends
    {
        public static string GetPersonaName() => Local.Env("STEAM_PERSONA_NAME", "Player");
        public static string GetFriendPersonaName(CSteamID id) => id == Local.User ? GetPersonaName() : Local.Names.TryGetValue(id.m_SteamID, out var name) ? name : "[unknown]";
        public static string GetPlayerNickname(CSteamID id) => null;
        public static bool SetRichPresence(string key, string value)
        {
            if (string.IsNullOrEmpty(value)) Local.Presence.Remove(key);
            else Local.Presence[key] = value;
            return true;
        }
        public static void ClearRichPresence() => Local.Presence.Clear();
        public static string GetFriendRichPresence(CSteamID id, string key) => id == Local.User && Local.Presence.TryGetValue(key, out var v) ? v : "";
        public static int GetSmallFriendAvatar(CSteamID id) => Local.Avatar(id, 32);
    }
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            string v = Environment.GetEnvironmentVariable("SteamAppId");
            if (v == null && File.Exists("steam_appid.txt")) v = File.ReadAllText("steam_appid.txt").Trim();
            uint.TryParse(v, out uint id);
            return new AppId_t(id);
        }
        public static string GetSteamUILanguage() => Local.Env("STEAM_UI_LANGUAGE", "english");
        public static bool GetImageSize(int iImage, out uint width, out uint height)
        {
            bool known = iImage >= 1 && iImage <= Local.Images.Count;
            width = height = known ? (uint)Local.Images[iImage - 1].size : 0;
            return known;
        }
        public static bool GetImageRGBA(int iImage, byte[] dest, int destSize) => GetImageSize(iImage, out _, out _);
    }
}
