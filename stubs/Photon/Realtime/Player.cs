// Stand-in for Photon.Realtime.Player: the one local player of this client.
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        internal Player(string nickName, int actorNumber, bool isLocal)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; internal set; }

        public string NickName { get; set; }

        public string UserId { get; internal set; }

        public bool IsLocal { get; private set; }

        public bool IsMasterClient
        {
            // A player that is not local is never master client in this stub, unlike PUN, which
            // compares the actor number with the room's master client.
            get { return IsLocal && PhotonNetwork.IsMasterClient; }
        }

        public Hashtable CustomProperties { get; private set; } = new Hashtable();

        // Keeps the values (null removes a key); in a room it raises OnPlayerPropertiesUpdate.
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, WebFlags webFlags = null)
        {
            if (propertiesToSet == null)
                return false;
            // expectedValues and webFlags are ignored here, while PUN sends them to the server
            // along with the change.
            Hashtable changed = PhotonNetwork.ApplyProperties(CustomProperties, propertiesToSet);
            if (PhotonNetwork.InRoom && IsLocal)
                PhotonNetwork.Deliver(() => PhotonNetwork.ForEachTarget<IInRoomCallbacks>(t => t.OnPlayerPropertiesUpdate(this, changed)));
            return true;
        }

        public override string ToString()
        {
            return "#" + ActorNumber + " '" + NickName + "'";
        }
    }
}
