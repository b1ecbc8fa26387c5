// Stand-in for Steamworks.NET's server browser (Steamworks): lists answer from the game server of this process.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct servernetadr_t
    {
        internal uint m_unIP;
        public uint GetIP() { return m_unIP; }
    }
    public class gameserveritem_t
    {
        public servernetadr_t m_NetAdr;
        public int m_nPing, m_nMaxPlayers, m_nServerVersion;
        public CSteamID m_steamID;
        internal string m_szMap, m_szGameDescription, m_szServerName, m_szGameTags;
        public string GetMap() { return m_szMap; }
        public string GetGameDescription() { return m_szGameDescription; }
        public string GetServerName() { return m_szServerName; }
        public string GetGameTags() { return m_szGameTags; }
    }
    public class ISteamMatchmakingServerListResponse
    {
        public delegate void ServerResponded(HServerListRequest hRequest, int iServer);
        public delegate void ServerFailedToRespond(HServerListRequest hRequest, int iServer);
        public delegate void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response);
        internal readonly ServerResponded responded;
        internal readonly RefreshComplete complete;
        /// <summary>
        /// onServerFailedToRespond is not kept, so it never fires, and m_nPing stays zero; Steam
        /// calls that delegate for unresponsive servers and measures ping.
        /// </summary>
        public ISteamMatchmakingServerListResponse(ServerResponded onServerResponded, ServerFailedToRespond onServerFailedToRespond, RefreshComplete onRefreshComplete)
        {
            responded = onServerResponded;
            complete = onRefreshComplete;
        }
    }
    public static class SteamMatchmakingServers
    {
        static readonly List<gameserveritem_t[]> lists = new List<gameserveritem_t[]>();
        static readonly HashSet<int> pending = new HashSet<int>();
        /// <summary>
        /// iApp and the filters are ignored: the only server ever listed is this process's own, and
        /// only while it is logged on with heartbeats, instead of results from Steam's master
        /// server.
        /// </summary>
        public static HServerListRequest RequestInternetServerList(AppId_t iApp, MatchMakingKeyValuePair_t[] filters, uint nFilters, ISteamMatchmakingServerListResponse response)
        {
            Server s = Server.Current;
            return Request(s != null && s.LoggedOn && s.Heartbeats ? s : null, response);
        }
        public static HServerListRequest RequestLANServerList(AppId_t iApp, ISteamMatchmakingServerListResponse response) => Request(Server.Current, response);
        static HServerListRequest Request(Server s, ISteamMatchmakingServerListResponse response)
        {
            gameserveritem_t[] items = s == null ? new gameserveritem_t[0] : new[] { Item(s) };
            lists.Add(items);
            int id = lists.Count;
            pending.Add(id);
            var h = new HServerListRequest((IntPtr)id);
            Dispatch.Later(false, () =>
            {
                if (!pending.Remove(id)) return;
                for (int i = 0; i < items.Length; i++) response.responded(h, i);
                response.complete(h, items.Length > 0 ? EMatchMakingServerResponse.eServerResponded : EMatchMakingServerResponse.eNoServersListedOnMasterServer);
            });
            return h;
        }
        static gameserveritem_t Item(Server s)
        {
            var item = new gameserveritem_t
            {
                m_nMaxPlayers = s.MaxPlayers, m_nServerVersion = s.Version, m_steamID = s.Id,
                m_szMap = s.Map, m_szGameDescription = s.Description, m_szServerName = s.Name, m_szGameTags = s.Tags
            };
            item.m_NetAdr.m_unIP = s.Ip != 0 ? s.Ip : 0x7F000001;
            return item;
        }
        public static gameserveritem_t GetServerDetails(HServerListRequest hRequest, int iServer) => lists[(int)hRequest.m_HServerListRequest - 1][iServer];
        public static void CancelQuery(HServerListRequest hRequest) => pending.Remove((int)hRequest.m_HServerListRequest);
    }
}
