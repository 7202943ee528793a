using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Connects the lobby to Photon and reports each step through OnNetworkStatusUpdate.
/// Offline: Connect(false) -> EnteredLobby -> JoinedRoom (a local offline room).
/// Online: Connect(true) -> EnteredLobby; the lobby then asks for a room (ConnectRandomRoom or
/// ConnectPrivateRoom) -> JoinedRoom, or JoinedFailed followed by Disconnected.
/// Disconnect() -> Disconnected (once: nothing is raised when already disconnected). Lives across
/// scenes.
/// </summary>
public class NetworkConnect : MonoBehaviour, IConnectionCallbacks, IMatchmakingCallbacks, ILobbyCallbacks
{
    public static NetworkConnect instance;

    /// <summary>Ping in ms to each region, by region code, as measured when connecting.</summary>
    public static Dictionary<string, int> pings = new Dictionary<string, int>();

    public delegate void NetworkStatusUpdate(NetworkStatus status);
    public event NetworkStatusUpdate OnNetworkStatusUpdate;

    public const int MaxPlayersPerRoom = 4;

    private NetworkStatus status = NetworkStatus.Disconnected;
    private bool connectingOffline;
    private bool disconnecting;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        PhotonNetwork.AddCallbackTarget(this);
    }

    void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    /// <summary>
    /// Offline makes a local room at once. Online connects to the invite's region (private, with
    /// a connection string), the "photonRegion" setting (private) or the "matchmakingPhotonRegion"
    /// setting (public; BEST lets Photon pick), then enters the lobby.
    /// </summary>
    public void Connect(bool online, bool isPrivate)
    {
        if (!online)
        {
            connectingOffline = true;
            // PUN answers the switch to offline mode with OnConnectedToMaster; when the client was
            // offline already no answer comes, so the room is made here.
            PhotonNetwork.OfflineMode = true;
            if (connectingOffline)
                CreateOfflineRoom();
            return;
        }

        connectingOffline = false;
        if (PhotonNetwork.OfflineMode)
            PhotonNetwork.OfflineMode = false;

        string region = null;
        FriendInviteListener invites = FriendInviteListener.Instance;
        if (isPrivate && invites != null && !string.IsNullOrEmpty(invites.connectionParam))
        {
            region = invites.GetInviteRegion();
        }
        else if (isPrivate)
        {
            if (PlayerPrefs.HasKey("photonRegion"))
                region = PlayerPrefs.GetString("photonRegion");
        }
        else
        {
            string matchmakingRegion = PlayerPrefs.GetString("matchmakingPhotonRegion", "BEST");
            if (matchmakingRegion.ToUpper() != "BEST")
                region = matchmakingRegion;
        }

        if (string.IsNullOrEmpty(region))
            PhotonNetwork.ConnectUsingSettings();
        else
            PhotonNetwork.ConnectToRegion(region.ToLower());
    }

    public void Disconnect()
    {
        connectingOffline = false;
        if (disconnecting)
            return;

        if (PhotonNetwork.IsConnected)
        {
            disconnecting = true;
            // Answered by OnDisconnected, which reports Disconnected.
            PhotonNetwork.Disconnect();
            disconnecting = false;
        }
        else if (status != NetworkStatus.Disconnected)
        {
            RaiseStatus(NetworkStatus.Disconnected);
        }
    }

    /// <summary>Joins any open public room, or opens a new one when there is none.</summary>
    public void ConnectRandomRoom(List<PlayerData> players)
    {
        PublishPlayers(players);
        PhotonNetwork.JoinRandomRoom();
    }

    public void ConnectPrivateRoom(List<PlayerData> players)
    {
        ConnectPrivateRoom(players, null);
    }

    /// <summary>Joins the private room of that name, opening it when it does not exist yet.</summary>
    public void ConnectPrivateRoom(List<PlayerData> players, string roomName)
    {
        PublishPlayers(players);
        RoomOptions options = new RoomOptions() { MaxPlayers = MaxPlayersPerRoom, IsVisible = false, PublishUserId = true };
        if (string.IsNullOrEmpty(roomName))
            PhotonNetwork.CreateRoom(NewRoomName(), options);
        else
            PhotonNetwork.JoinOrCreateRoom(roomName, options, TypedLobby.Default);
    }

    /// <summary>
    /// The local players travel as the player property "players", set before joining so that
    /// every peer, this one included, can read them once in the room.
    /// </summary>
    void PublishPlayers(List<PlayerData> players)
    {
        Hashtable properties = new Hashtable();
        properties.Add("players", players.ToArray());
        PhotonNetwork.LocalPlayer.SetCustomProperties(properties);
    }

    string NewRoomName()
    {
        string owner = PhotonNetwork.AuthValues != null ? PhotonNetwork.AuthValues.UserId : PhotonNetwork.LocalPlayer.NickName;
        return owner + "-room";
    }

    void CreateOfflineRoom()
    {
        connectingOffline = false;
        PhotonNetwork.CreateRoom("offline", new RoomOptions() { MaxPlayers = MaxPlayersPerRoom });
    }

    void RaiseStatus(NetworkStatus newStatus)
    {
        status = newStatus;
        if (OnNetworkStatusUpdate != null)
            OnNetworkStatusUpdate(newStatus);
    }

    #region IConnectionCallbacks

    public void OnConnected()
    {
    }

    public void OnConnectedToMaster()
    {
        if (connectingOffline)
        {
            CreateOfflineRoom();
            return;
        }

        // Offline mode switched on by anything else than Connect makes no room.
        if (PhotonNetwork.OfflineMode)
            return;

        PhotonNetwork.JoinLobby();
    }

    public void OnDisconnected(DisconnectCause cause)
    {
        connectingOffline = false;
        if (status != NetworkStatus.Disconnected)
            RaiseStatus(NetworkStatus.Disconnected);
    }

    /// <summary>Photon pinged the regions to pick the best one; their pings are kept.</summary>
    public void OnRegionListReceived(RegionHandler regionHandler)
    {
        foreach (Region region in regionHandler.EnabledRegions)
        {
            pings[region.Code.ToLower()] = region.Ping;
        }
    }

    public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {
    }

    public void OnCustomAuthenticationFailed(string debugMessage)
    {
    }

    #endregion

    #region ILobbyCallbacks

    public void OnJoinedLobby()
    {
        RaiseStatus(NetworkStatus.EnteredLobby);
    }

    public void OnLeftLobby()
    {
    }

    public void OnRoomListUpdate(List<RoomInfo> roomList)
    {
    }

    public void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
    {
    }

    #endregion

    #region IMatchmakingCallbacks

    public void OnFriendListUpdate(List<FriendInfo> friendList)
    {
    }

    public void OnCreatedRoom()
    {
    }

    public void OnCreateRoomFailed(short returnCode, string message)
    {
        RaiseStatus(NetworkStatus.JoinedFailed);
        Disconnect();
    }

    /// <summary>
    /// Offline there is no lobby step, so EnteredLobby is reported here, inside the room, just
    /// before JoinedRoom.
    /// </summary>
    public void OnJoinedRoom()
    {
        if (PhotonNetwork.OfflineMode)
            RaiseStatus(NetworkStatus.EnteredLobby);

        RaiseStatus(NetworkStatus.JoinedRoom);
    }

    public void OnJoinRoomFailed(short returnCode, string message)
    {
        RaiseStatus(NetworkStatus.JoinedFailed);
        Disconnect();
    }

    /// <summary>No open public room: this client opens one.</summary>
    public void OnJoinRandomFailed(short returnCode, string message)
    {
        PhotonNetwork.CreateRoom(NewRoomName(), new RoomOptions() { MaxPlayers = MaxPlayersPerRoom, IsVisible = true, PublishUserId = true });
    }

    public void OnLeftRoom()
    {
    }

    #endregion
}
