// Stand-in for Steamworks.NET's game server, auth and P2P API (Steamworks): in-process, between this process's objects.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal sealed class Server
    {
        internal static Server Current;
        internal CSteamID Id;
        internal uint Ip;
        internal int Version, MaxPlayers;
        internal string Description = "", Tags = "", Name = "", Map = "";
        internal bool LoggedOn, Heartbeats;
        internal readonly Dictionary<ulong, Guid> Sessions = new Dictionary<ulong, Guid>();
    }
    internal static class Auth
    {
        const int Size = 24;
        static readonly Dictionary<Guid, uint> tickets = new Dictionary<Guid, uint>();
        static uint last;
        /// <summary>
        /// Tickets here are 24 bytes, holding the user's id and a random token, and are checked
        /// only against this process's issued table; Steam's tickets are opaque blobs validated
        /// through Steam's servers.
        /// </summary>
        internal static HAuthTicket Issue(byte[] dest, int max, out uint size)
        {
            size = 0;
            if (max < Size) return HAuthTicket.Invalid;
            Guid token = Guid.NewGuid();
            BitConverter.GetBytes(Local.User.m_SteamID).CopyTo(dest, 0);
            token.ToByteArray().CopyTo(dest, 8);
            size = Size;
            var h = new HAuthTicket(++last);
            tickets[token] = h.m_HAuthTicket;
            Dispatch.Post(false, new GetAuthSessionTicketResponse_t { m_hAuthTicket = h });
            return h;
        }
        internal static void Cancel(HAuthTicket h)
        {
            foreach (var t in new List<KeyValuePair<Guid, uint>>(tickets))
            {
                if (t.Value != h.m_HAuthTicket) continue;
                tickets.Remove(t.Key);
                if (Server.Current == null) return;
                foreach (var s in Server.Current.Sessions)
                    if (s.Value == t.Key)
                        Dispatch.Post(true, new ValidateAuthTicketResponse_t { m_SteamID = new CSteamID(s.Key), m_OwnerSteamID = new CSteamID(s.Key), m_eAuthSessionResponse = EAuthSessionResponse.k_EAuthSessionResponseAuthTicketCanceled });
            }
        }
        internal static EBeginAuthSessionResult Begin(byte[] ticket, int length, CSteamID id)
        {
            Server s = Server.Current;
            Guid token = length == Size ? new Guid(new ReadOnlySpan<byte>(ticket, 8, 16)) : Guid.Empty;
            if (length != Size || BitConverter.ToUInt64(ticket, 0) != id.m_SteamID || !tickets.ContainsKey(token)) return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
            if (s.Sessions.ContainsKey(id.m_SteamID)) return EBeginAuthSessionResult.k_EBeginAuthSessionResultDuplicateRequest;
            s.Sessions[id.m_SteamID] = token;
            Dispatch.Post(true, new ValidateAuthTicketResponse_t { m_SteamID = id, m_OwnerSteamID = id, m_eAuthSessionResponse = EAuthSessionResponse.k_EAuthSessionResponseOK });
            return EBeginAuthSessionResult.k_EBeginAuthSessionResultOK;
        }
    }
    internal static class P2P
    {
        sealed class Packet { public CSteamID From; public byte[] Data; public int Channel; }
        static readonly Dictionary<ulong, List<Packet>> inbox = new Dictionary<ulong, List<Packet>>();
        static readonly HashSet<(ulong, ulong)> accepted = new HashSet<(ulong, ulong)>(), requested = new HashSet<(ulong, ulong)>();
        static ulong Me(bool server) => server ? Server.Current.Id.m_SteamID : Local.User.m_SteamID;
        static List<Packet> Box(ulong id) => inbox.TryGetValue(id, out var box) ? box : inbox[id] = new List<Packet>();
        internal static bool Send(bool server, CSteamID to, byte[] data, uint size, int channel)
        {
            ulong from = Me(server);
            bool toServer = Server.Current != null && Server.Current.Id == to;
            if (!toServer && to != Local.User)
            {
                Dispatch.Post(server, new P2PSessionConnectFail_t { m_steamIDRemote = to });
                return true;
            }
            accepted.Add((from, to.m_SteamID));
            if (!accepted.Contains((to.m_SteamID, from)) && requested.Add((to.m_SteamID, from))) Dispatch.Post(toServer, new P2PSessionRequest_t { m_steamIDRemote = new CSteamID(from) });
            Box(to.m_SteamID).Add(new Packet { From = new CSteamID(from), Data = new ReadOnlySpan<byte>(data, 0, (int)size).ToArray(), Channel = channel });
            return true;
        }
        internal static bool Available(bool server, out uint size, int channel)
        {
            Packet p = Box(Me(server)).Find(x => x.Channel == channel);
            size = p == null ? 0 : (uint)p.Data.Length;
            return p != null;
        }
        internal static bool Read(bool server, byte[] dest, uint cubDest, out uint size, out CSteamID remote, int channel)
        {
            List<Packet> box = Box(Me(server));
            Packet p = box.Find(x => x.Channel == channel);
            size = 0;
            remote = default(CSteamID);
            if (p == null || p.Data.Length > cubDest) return false;
            box.Remove(p);
            p.Data.CopyTo(dest, 0);
            size = (uint)p.Data.Length;
            remote = p.From;
            return true;
        }
        internal static bool Accept(bool server, CSteamID remote) => accepted.Add((Me(server), remote.m_SteamID)) || true;
    }
    public static class GameServer
    {
        public static bool Init(uint unIP, ushort usSteamPort, ushort usGamePort, ushort usQueryPort, EServerMode eServerMode, string pchVersionString)
        {
            int.TryParse(pchVersionString.Replace(".", ""), out int version);
            // The id is made up at random here rather than assigned by Steam, and the version kept
            // is the version string's digits parsed as one number.
            var id = new CSteamID((1UL << 56) | (4UL << 52) | (ulong)Random.Shared.NextInt64(1, uint.MaxValue));
            Server.Current = new Server { Id = id, Ip = unIP, Version = version };
            return true;
        }
        public static void Shutdown() => Server.Current = null;
        public static void RunCallbacks() => Dispatch.Run(true);
    }
    public static class SteamGameServer
    {
        static Server S => Server.Current;
        /// <summary>
        /// SetModDir, SetProduct, SetBotPlayerCount, SetPasswordProtected and SetDedicatedServer
        /// ignore their values here, so the server list built from Server never shows them, unlike
        /// the data Steam publishes to its master server.
        /// </summary>
        public static void SetModDir(string value) { }
        public static void SetProduct(string value) { }
        public static void SetGameDescription(string value) => S.Description = value;
        public static void SetGameTags(string value) => S.Tags = value;
        public static void SetServerName(string value) => S.Name = value;
        public static void SetMapName(string value) => S.Map = value;
        public static void SetMaxPlayerCount(int value) => S.MaxPlayers = value;
        public static void SetBotPlayerCount(int value) { }
        public static void SetPasswordProtected(bool value) { }
        public static void SetDedicatedServer(bool value) { }
        public static void EnableHeartbeats(bool value) => S.Heartbeats = value;
        /// <summary>
        /// Logon succeeds at once and posts both connect callbacks, with no Steam connection that
        /// could fail as it can in Steamworks.
        /// </summary>
        public static void LogOnAnonymous()
        {
            S.LoggedOn = true;
            Dispatch.Post(true, new SteamServersConnected_t());
            Dispatch.Post(true, new GSPolicyResponse_t());
        }
        public static void LogOff()
        {
            S.LoggedOn = false;
            Dispatch.Post(true, new SteamServersDisconnected_t());
        }
        public static CSteamID GetSteamID() => S == null ? default(CSteamID) : S.Id;
        public static uint GetPublicIP() => S == null || !S.LoggedOn ? 0 : S.Ip != 0 ? S.Ip : 0x7F000001;
        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID) => Auth.Begin(pAuthTicket, cbAuthTicket, steamID);
        public static void EndAuthSession(CSteamID steamID) => S.Sessions.Remove(steamID.m_SteamID);
        public static bool BUpdateUserData(CSteamID user, string name, uint score)
        {
            // Only the name is kept, for the leaderboard names of this process; the score is
            // dropped rather than published to server queries.
            Local.Names[user.m_SteamID] = name;
            return true;
        }
    }
    public static class SteamNetworking
    {
        /// <summary>
        /// sendType is ignored here: a packet for this process's server or user is queued whole in
        /// that side's inbox and is not dropped, as Steam's unreliable modes may allow.
        /// </summary>
        public static bool SendP2PPacket(CSteamID remote, byte[] data, uint size, EP2PSend sendType, int nChannel = 0) => P2P.Send(false, remote, data, size, nChannel);
        public static bool IsP2PPacketAvailable(out uint size, int nChannel = 0) => P2P.Available(false, out size, nChannel);
        public static bool ReadP2PPacket(byte[] dest, uint cubDest, out uint size, out CSteamID remote, int nChannel = 0) => P2P.Read(false, dest, cubDest, out size, out remote, nChannel);
    }
    public static class SteamGameServerNetworking
    {
        public static bool SendP2PPacket(CSteamID remote, byte[] data, uint size, EP2PSend sendType, int nChannel = 0) => P2P.Send(true, remote, data, size, nChannel);
        public static bool IsP2PPacketAvailable(out uint size, int nChannel = 0) => P2P.Available(true, out size, nChannel);
        public static bool ReadP2PPacket(byte[] dest, uint cubDest, out uint size, out CSteamID remote, int nChannel = 0) => P2P.Read(true, dest, cubDest, out size, out remote, nChannel);
        public static bool AcceptP2PSessionWithUser(CSteamID remote) => P2P.Accept(true, remote);
    }
}
