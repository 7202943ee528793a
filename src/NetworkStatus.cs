/// <summary>
/// Connection states reported by NetworkConnect.OnNetworkStatusUpdate.
/// </summary>
public enum NetworkStatus
{
    Disconnected,
    EnteredLobby,
    GoingOffline,
    JoinedFailed,
    JoinedRoom
}
