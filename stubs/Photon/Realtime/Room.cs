// Stand-in for Photon.Realtime's Room, RoomInfo, RoomOptions, TypedLobby and friends: a room only this client is in.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class RoomInfo
    {
        public string Name { get; internal set; }
    }

    public class Room : RoomInfo
    {
        private string[] expectedUsers;

        internal Room(string name, RoomOptions options, string[] expectedUsers)
        {
            Name = name;
            options = options ?? new RoomOptions();
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
            MaxPlayers = options.MaxPlayers;
            this.expectedUsers = expectedUsers;
        }

        public bool IsOpen { get; set; }

        public bool IsVisible { get; set; }

        public byte MaxPlayers { get; set; }

        public int MasterClientId { get; internal set; }

        public Dictionary<int, Player> Players { get; private set; } = new Dictionary<int, Player>();

        public int PlayerCount
        {
            get { return Players.Count; }
        }

        public Hashtable CustomProperties { get; private set; } = new Hashtable();

        // Keeps the values (null removes a key) and raises OnRoomPropertiesUpdate.
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            // expectedProperties and webFlags are ignored here, and the values change at once.
            // Photon instead sends the change to the server, which applies it only if the current
            // values match expectedProperties.
            if (propertiesToSet == null)
                return false;
            Hashtable changed = PhotonNetwork.ApplyProperties(CustomProperties, propertiesToSet);
            if (PhotonNetwork.CurrentRoom == this)
                PhotonNetwork.Deliver(() => PhotonNetwork.ForEachTarget<IInRoomCallbacks>(t => t.OnRoomPropertiesUpdate(changed)));
            return true;
        }

        public bool ClearExpectedUsers()
        {
            // This empties only the local list. Photon asks the server to clear the room's
            // expected users.
            expectedUsers = new string[0];
            return true;
        }
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public byte MaxPlayers;
        public bool PublishUserId;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();

        public string Name = string.Empty;
    }

    public class TypedLobbyInfo : TypedLobby
    {
    }

    public class FriendInfo
    {
    }

    public class WebFlags
    {
    }
}
