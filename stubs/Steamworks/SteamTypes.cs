// Stand-in for Steamworks.NET's ids, handles, enums and callback structs (Steamworks): plain values.
namespace Steamworks
{
    public struct CSteamID : System.IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator CSteamID(ulong id) => new CSteamID(id);
        public static explicit operator ulong(CSteamID id) => id.m_SteamID;
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object o) => o is CSteamID c && Equals(c);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }
    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
        public HAuthTicket(uint value) { m_HAuthTicket = value; }
        public static bool operator ==(HAuthTicket a, HAuthTicket b) => a.m_HAuthTicket == b.m_HAuthTicket;
        public static bool operator !=(HAuthTicket a, HAuthTicket b) => a.m_HAuthTicket != b.m_HAuthTicket;
        public override bool Equals(object o) => o is HAuthTicket h && h == this;
        public override int GetHashCode() => (int)m_HAuthTicket;
        public override string ToString() => m_HAuthTicket.ToString();
    }
    public struct HServerListRequest
    {
        public System.IntPtr m_HServerListRequest;
        public HServerListRequest(System.IntPtr value) { m_HServerListRequest = value; }
        public override string ToString() => m_HServerListRequest.ToString();
    }
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }
    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
        public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }
    }
    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
        public SteamLeaderboardEntries_t(ulong value) { m_SteamLeaderboardEntries = value; }
    }
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() => m_AppId.ToString();
    }
    public struct MatchMakingKeyValuePair_t
    {
        public string m_szKey;
        public string m_szValue;
    }
    /// <summary>
    /// These enums list only some Steamworks members, and because they number from zero several
    /// values differ from Steamworks (its reliable send is 2, not 0), so numbers cast to or from
    /// them do not match.
    /// </summary>
    public enum EServerMode { eServerModeAuthenticationAndSecure }
    public enum EBeginAuthSessionResult { k_EBeginAuthSessionResultOK, k_EBeginAuthSessionResultInvalidTicket, k_EBeginAuthSessionResultDuplicateRequest }
    public enum EAuthSessionResponse { k_EAuthSessionResponseOK, k_EAuthSessionResponseAuthTicketCanceled }
    public enum EP2PSend { k_EP2PSendReliable }
    public enum EMatchMakingServerResponse { eServerResponded, eNoServersListedOnMasterServer }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal, k_ELeaderboardDataRequestGlobalAroundUser, k_ELeaderboardDataRequestFriends }
    public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodDescending }
    public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNumeric }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest }
    /// <summary>
    /// These callback structs carry no callback id constants, and LeaderboardEntry_t lacks the
    /// detail count and UGC handle that Steamworks gives it.
    /// </summary>
    public struct SteamServersConnected_t { }
    public struct SteamServerConnectFailure_t { }
    public struct SteamServersDisconnected_t { }
    public struct GSPolicyResponse_t { }
    public struct ValidateAuthTicketResponse_t { public CSteamID m_SteamID; public EAuthSessionResponse m_eAuthSessionResponse; public CSteamID m_OwnerSteamID; }
    public struct GetAuthSessionTicketResponse_t { public HAuthTicket m_hAuthTicket; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public CSteamID m_steamIDRemote; }
    public struct GameRichPresenceJoinRequested_t { public CSteamID m_steamIDFriend; public string m_rgchConnect; }
    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
    public struct LeaderboardScoresDownloaded_t { public SteamLeaderboard_t m_hSteamLeaderboard; public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }
    public struct LeaderboardScoreUploaded_t { public byte m_bSuccess; }
    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }
}
