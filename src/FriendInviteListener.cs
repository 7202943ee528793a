using Photon.Pun;
using UnityEngine;

/// <summary>
/// Keeps the connection string of a room to (re)join: "region:roomName". The lobby sets it from an
/// invite or before it moves its room to another region; the match sets it on the way back to the
/// menu so the lobby rejoins the same room. No platform friend service runs here, so invites are
/// only the string. Lives across scenes.
/// </summary>
public class FriendInviteListener : Singleton<FriendInviteListener>
{
    const char Separator = ':';

    /// <summary>Rejoin the room named in connectionParam instead of opening a new one.</summary>
    public bool keepPreviousRoom;
    /// <summary>Connection string of the room to join next; empty when there is none.</summary>
    public string connectionParam = string.Empty;
    /// <summary>True while an invite waits for the room it will point to.</summary>
    public bool isSendingInvite;
    /// <summary>Connection string an invite sent now would carry.</summary>
    public string inviteConnectionString = string.Empty;

    protected override void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void ResetFriendInvite()
    {
        isSendingInvite = false;
        connectionParam = string.Empty;
    }

    /// <summary>The connection string of the current room on the given region.</summary>
    public string CreateConnectionString(string region)
    {
        string roomName = PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.Name : string.Empty;
        return region.Split('/')[0].ToLower() + Separator + roomName;
    }

    /// <summary>
    /// Room name of the pending connection string, else the current room's; null when neither.
    /// </summary>
    public string GetInviteRoomName()
    {
        if (!string.IsNullOrEmpty(connectionParam))
        {
            int separator = connectionParam.IndexOf(Separator);
            string roomName = separator >= 0 ? connectionParam.Substring(separator + 1) : connectionParam;
            if (!string.IsNullOrEmpty(roomName))
                return roomName;
        }

        return PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.Name : null;
    }

    /// <summary>Region of the pending connection string; null when there is none.</summary>
    public string GetInviteRegion()
    {
        int separator = connectionParam.IndexOf(Separator);
        return separator > 0 ? connectionParam.Substring(0, separator) : null;
    }

    /// <summary>
    /// Makes the current room's connection string the one invites carry; with keepForRejoin this
    /// client also keeps it to rejoin the room (on the way back to the lobby).
    /// </summary>
    public void SetupConnectionString(bool keepForRejoin)
    {
        inviteConnectionString = CreateConnectionString(PhotonNetwork.CloudRegion ?? string.Empty);
        if (keepForRejoin)
            connectionParam = inviteConnectionString;
    }
}
