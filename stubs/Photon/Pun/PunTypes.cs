// Stand-in for Photon.Pun's small types: RpcTarget, PunRPC, PhotonMessageInfo, PhotonStream, IPunObservable,
// IPunInstantiateMagicCallback, MonoBehaviourPun, PhotonTransformView(Classic).
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public struct PhotonMessageInfo
    {
        private readonly Player sender;
        private readonly PhotonView view;

        /// <summary>
        /// The timestamp is dropped in this stub, so no send time can be read back, unlike PUN's
        /// PhotonMessageInfo, which keeps it and exposes it as SentServerTime.
        /// </summary>
        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            sender = player;
            this.view = view;
        }

        public Player Sender
        {
            get { return sender; }
        }

        public PhotonView photonView
        {
            get { return view; }
        }
    }

    // Holds the values of one serialization pass; nothing ever sends or receives one here.
    public class PhotonStream
    {
        private readonly List<object> data;
        private int readIndex;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            data = incomingData != null ? new List<object>(incomingData) : new List<object>();
        }

        public bool IsWriting { get; private set; }

        public void SendNext(object obj)
        {
            data.Add(obj);
        }

        public object ReceiveNext()
        {
            return readIndex < data.Count ? data[readIndex++] : null;
        }
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                    pvCache = PhotonView.Get(this);
                return pvCache;
            }
        }
    }

    // Synchronizes nothing here (no other client); found with GetComponent and switched with enabled.
    public class PhotonTransformView : MonoBehaviour
    {
    }

    public class PhotonTransformViewClassic : MonoBehaviour
    {
    }
}
