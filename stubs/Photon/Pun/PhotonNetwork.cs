// Stand-in for Photon.Pun.PhotonNetwork (connection, rooms, events, callback targets): one local client and no server.
// Offline mode answers at once as PUN does; "online" calls reach a local stand-in server whose replies arrive on
// later frames (one round trip per frame, pumped by StandIn.Engine.OnFrame). This client is master and only player.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static partial class PhotonNetwork
    {
        private enum State { Disconnected, Connecting, ConnectedToMaster, JoiningLobby, JoinedLobby, Joining, Joined, Disconnecting }

        private static State state;
        private static bool offlineMode;
        private static Room onlineRoom;
        private static Room offlineRoom;
        private static string region;
        private static int roomCounter;
        private static Player localPlayer = new Player(string.Empty, -1, true);
        private static readonly List<object> callbackTargets = new List<object>();
        private static readonly Queue<Action> incoming = new Queue<Action>();
        private static int incomingEpoch;

        static PhotonNetwork()
        {
            StandIn.Engine.OnFrame += Service;
            StandIn.Engine.OnReset += ResetState;
        }

        public static bool IsMessageQueueRunning { get; set; } = true;

        public static bool AutomaticallySyncScene { get; set; }

        public static int MaxResendsBeforeDisconnect { get; set; } = 7;

        public static int QuickResends { get; set; }

        public static AuthenticationValues AuthValues { get; set; }

        public static bool OfflineMode
        {
            get { return offlineMode; }
            set
            {
                if (value == offlineMode)
                    return;
                if (value && state != State.Disconnected)
                {
                    Debug.LogError("PhotonNetwork: can't start OFFLINE mode while connected.");
                    return;
                }
                offlineMode = value;
                localPlayer.ActorNumber = -1;
                if (offlineMode)
                {
                    ForEachTarget<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                }
                else if (offlineRoom != null)
                {
                    offlineRoom = null;
                    ForEachTarget<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                }
            }
        }

        public static bool IsConnected
        {
            get { return offlineMode || state != State.Disconnected; }
        }

        public static bool InRoom
        {
            get { return offlineMode ? offlineRoom != null : state == State.Joined; }
        }

        public static Room CurrentRoom
        {
            get { return offlineMode ? offlineRoom : onlineRoom; }
        }

        public static bool IsMasterClient
        {
            get { return offlineMode || (CurrentRoom != null && CurrentRoom.MasterClientId == localPlayer.ActorNumber); }
        }

        public static string CloudRegion
        {
            get { return offlineMode ? null : region; }
        }

        public static Player LocalPlayer
        {
            get { return localPlayer; }
        }

        public static Player MasterClient
        {
            get
            {
                if (offlineMode)
                    return localPlayer;
                Player master = null;
                if (CurrentRoom != null)
                    CurrentRoom.Players.TryGetValue(CurrentRoom.MasterClientId, out master);
                return master;
            }
        }

        public static Player[] PlayerList
        {
            get
            {
                if (CurrentRoom == null)
                    return new Player[0];
                List<Player> players = new List<Player>(CurrentRoom.Players.Values);
                players.Sort((a, b) => a.ActorNumber.CompareTo(b.ActorNumber));
                return players.ToArray();
            }
        }

        public static Player[] PlayerListOthers
        {
            get { return Array.FindAll(PlayerList, p => !p.IsLocal); }
        }

        public static bool ConnectUsingSettings()
        {
            return Connect(null);
        }

        public static bool ConnectToRegion(string region)
        {
            return Connect(region);
        }

        // Round trips: OnConnected (and, with no fixed region, OnRegionListReceived), then OnConnectedToMaster.
        private static bool Connect(string fixedRegion)
        {
            if (offlineMode)
            {
                OfflineMode = false;
                Debug.LogWarning("PhotonNetwork: connecting turned the offline mode off.");
            }
            if (state != State.Disconnected)
            {
                Debug.LogWarning("PhotonNetwork: can only connect while disconnected (state " + state + ").");
                return false;
            }
            state = State.Connecting;
            System.Diagnostics.Stopwatch roundTrip = System.Diagnostics.Stopwatch.StartNew();
            incoming.Enqueue(() =>
            {
                ForEachTarget<IConnectionCallbacks>(t => t.OnConnected());
                string code = fixedRegion;
                if (string.IsNullOrEmpty(code))
                {
                    RegionHandler regions = StandInRegions((int)roundTrip.ElapsedMilliseconds);
                    ForEachTarget<IConnectionCallbacks>(t => t.OnRegionListReceived(regions));
                    code = regions.BestRegion.Code;
                }
                incoming.Enqueue(() =>
                {
                    state = State.ConnectedToMaster;
                    region = code.ToLowerInvariant();
                    if (AuthValues != null)
                        localPlayer.UserId = AuthValues.UserId;
                    ForEachTarget<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                });
            });
            return true;
        }

        // The one local server answers for every region, so each has the round trip measured to it; the first is the best.
        private static RegionHandler StandInRegions(int ping)
        {
            RegionHandler regions = new RegionHandler();
            regions.EnabledRegions.Add(new Region("eu", ping));
            regions.EnabledRegions.Add(new Region("us", ping));
            regions.EnabledRegions.Add(new Region("asia", ping));
            return regions;
        }

        public static bool JoinLobby()
        {
            if (offlineMode || state != State.ConnectedToMaster)
            {
                Debug.LogError("PhotonNetwork: JoinLobby needs a connection to the master server (state " + state + ").");
                return false;
            }
            state = State.JoiningLobby;
            incoming.Enqueue(() =>
            {
                state = State.JoinedLobby;
                ForEachTarget<ILobbyCallbacks>(t => t.OnJoinedLobby());
                // This server never holds other rooms, so the list is always empty; in PUN it
                // carries the rooms listed in the lobby.
                ForEachTarget<ILobbyCallbacks>(t => t.OnRoomListUpdate(new List<RoomInfo>()));
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            return EnterRoom(roomName, roomOptions, expectedUsers, true);
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
        {
            return EnterRoom(roomName, roomOptions, expectedUsers, true);
        }

        // The stand-in server always finds an open room (an empty one, so this client is its master).
        public static bool JoinRandomRoom()
        {
            // Never fails here; in PUN, when no open room matches, the join fails and
            // OnJoinRandomFailed is called.
            return EnterRoom(null, null, null, false);
        }

        // Offline: the offline room at once, with OnCreatedRoom and OnJoinedRoom as PUN does.
        // Online: one round trip later a fresh stand-in room; OnCreatedRoom only for CreateRoom / JoinOrCreateRoom.
        private static bool EnterRoom(string roomName, RoomOptions options, string[] expectedUsers, bool create)
        {
            if (offlineMode)
            {
                if (offlineRoom != null)
                {
                    Debug.LogError("PhotonNetwork: already in the offline room.");
                    return false;
                }
                offlineRoom = new Room(roomName ?? "offline room", options, expectedUsers);
                JoinLocalPlayer(offlineRoom);
                ForEachTarget<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                ForEachTarget<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
                return true;
            }
            if (state != State.ConnectedToMaster && state != State.JoinedLobby)
            {
                Debug.LogError("PhotonNetwork: can't enter a room in state " + state + ".");
                return false;
            }
            state = State.Joining;
            // A nameless room gets "room-" plus a counter, so room-1 and then room-2; Photon's
            // server gives such a room a unique id instead.
            string name = string.IsNullOrEmpty(roomName) ? "room-" + (++roomCounter) : roomName;
            incoming.Enqueue(() =>
            {
                onlineRoom = new Room(name, options, expectedUsers);
                JoinLocalPlayer(onlineRoom);
                state = State.Joined;
                if (create)
                    ForEachTarget<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                ForEachTarget<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
            });
            return true;
        }

        private static void JoinLocalPlayer(Room room)
        {
            localPlayer.ActorNumber = 1;
            if (AuthValues != null)
                localPlayer.UserId = AuthValues.UserId;
            room.Players[localPlayer.ActorNumber] = localPlayer;
            room.MasterClientId = localPlayer.ActorNumber;
        }

        // Offline: leaves offline mode (OnLeftRoom if in the room) and calls OnDisconnected at once.
        // Online: drops whatever is still on its way; next frame OnLeftRoom (if in a room) and OnDisconnected.
        public static void Disconnect()
        {
            if (offlineMode)
            {
                OfflineMode = false;
                ForEachTarget<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
                return;
            }
            if (state == State.Disconnected || state == State.Disconnecting)
                return;
            incoming.Clear();
            incomingEpoch++;
            state = State.Disconnecting;
            incoming.Enqueue(() =>
            {
                bool wasInRoom = onlineRoom != null;
                onlineRoom = null;
                region = null;
                localPlayer.ActorNumber = -1;
                state = State.Disconnected;
                if (wasInRoom)
                    ForEachTarget<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                ForEachTarget<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        public static void LoadLevel(string levelName)
        {
            // Only loads the scene; PUN also pauses the message queue until the load is done and,
            // for the master with AutomaticallySyncScene on, puts the scene in the room properties
            // so other clients follow.
            StandIn.Engine.LoadScene(levelName);
        }

        // Only the master may kick; the kicked player disconnects, and the only player here is this client.
        public static bool CloseConnection(Player kickPlayer)
        {
            if (!IsMasterClient || kickPlayer == null)
                return false;
            if (kickPlayer.IsLocal)
                Disconnect();
            return true;
        }

        // Reaches this client's IOnEventCallback targets for All and MasterClient, nobody for Others.
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!offlineMode && (!InRoom || eventCode >= 200))
            {
                Debug.LogWarning("PhotonNetwork: RaiseEvent(" + eventCode + ") failed, not in a room.");
                return false;
            }
            ReceiverGroup receivers = raiseEventOptions != null ? raiseEventOptions.Receivers : ReceiverGroup.Others;
            if (receivers == ReceiverGroup.Others)
                return true;
            EventData data = new EventData { Code = eventCode, CustomData = eventContent, Sender = localPlayer.ActorNumber };
            Deliver(() => ForEachTarget<IOnEventCallback>(t => t.OnEvent(data)));
            return true;
        }

        public static void AddCallbackTarget(object target)
        {
            if (target != null && !callbackTargets.Contains(target))
                callbackTargets.Add(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            callbackTargets.Remove(target);
        }

        internal static void ForEachTarget<T>(Action<T> call) where T : class
        {
            foreach (object target in callbackTargets.ToArray())
            {
                T callback = target as T;
                if (callback == null || !callbackTargets.Contains(target))
                    continue;
                UnityEngine.Object unityObject = target as UnityEngine.Object;
                if (!ReferenceEquals(unityObject, null) && unityObject == null)
                    continue;
                call(callback);
            }
        }

        // Offline news arrives at once; online news after the stand-in server's round trip (next frame).
        internal static void Deliver(Action news)
        {
            if (offlineMode)
                news();
            else
                incoming.Enqueue(news);
        }

        // Copies the values into target (null removes the key) and returns what was set.
        internal static Hashtable ApplyProperties(Hashtable target, Hashtable propertiesToSet)
        {
            Hashtable changed = new Hashtable();
            foreach (KeyValuePair<object, object> pair in propertiesToSet)
            {
                if (pair.Value == null)
                    target.Remove(pair.Key);
                else
                    target[pair.Key] = pair.Value;
                changed[pair.Key] = pair.Value;
            }
            return changed;
        }

        // Runs what reached this client before this frame; what those callbacks send arrives next frame.
        private static void Service(float deltaTime)
        {
            if (!IsMessageQueueRunning || incoming.Count == 0)
                return;
            Action[] batch = incoming.ToArray();
            incoming.Clear();
            int epoch = incomingEpoch;
            foreach (Action news in batch)
            {
                if (epoch != incomingEpoch)
                    break;
                try
                {
                    news();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void ResetState()
        {
            state = State.Disconnected;
            offlineMode = false;
            onlineRoom = null;
            offlineRoom = null;
            region = null;
            roomCounter = 0;
            localPlayer = new Player(string.Empty, -1, true);
            callbackTargets.Clear();
            incoming.Clear();
            incomingEpoch++;
            IsMessageQueueRunning = true;
            AutomaticallySyncScene = false;
            MaxResendsBeforeDisconnect = 7;
            QuickResends = 0;
            AuthValues = null;
            PhotonPeer.ClearRegisteredTypes();
            ResetViews();
        }
    }
}
