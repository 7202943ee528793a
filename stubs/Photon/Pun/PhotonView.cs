// Stand-in for Photon.Pun.PhotonView: view id, owner, instantiation data, and RPCs run on this client by name and arguments.
using System;
using System.Collections.Generic;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        private static readonly Dictionary<Type, List<MethodInfo>> rpcMethods = new Dictionary<Type, List<MethodInfo>>();

        [SerializeField] private int viewIdField;
        private int ownerActorNr;

        public object[] InstantiationData { get; set; }

        public int ViewID
        {
            get { return viewIdField; }
            set
            {
                if (value == viewIdField)
                    return;
                PhotonNetwork.UnregisterView(this, viewIdField);
                viewIdField = value;
                if (value != 0)
                    PhotonNetwork.RegisterView(this);
            }
        }

        // Scene and room views (actor 0) belong to the master client.
        public Player Owner
        {
            get
            {
                if (ownerActorNr == 0)
                    return PhotonNetwork.MasterClient;
                // Only the local player is known here, so any other actor number gives null,
                // unlike PUN, which looks the player up in the current room.
                Player local = PhotonNetwork.LocalPlayer;
                return local.ActorNumber == ownerActorNr ? local : null;
            }
        }

        public bool IsMine
        {
            get
            {
                return PhotonNetwork.OfflineMode || ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber
                    || (ownerActorNr == 0 && PhotonNetwork.IsMasterClient);
            }
        }

        public static PhotonView Find(int viewID)
        {
            return PhotonNetwork.GetPhotonView(viewID);
        }

        // The view on the component's object or the nearest parent.
        public static PhotonView Get(Component component)
        {
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                PhotonView view = t.GetComponent<PhotonView>();
                if (view != null)
                    return view;
            }
            return null;
        }

        public void TransferOwnership(Player newOwner)
        {
            // The new owner is recorded on this client only, while PUN also sends the ownership
            // change to the other clients in the room.
            ownerActorNr = newOwner != null ? newOwner.ActorNumber : 0;
        }

        internal void SetOwner(int actorNumber)
        {
            ownerActorNr = actorNumber;
        }

        // A view placed in a scene (id 0, or an id copied from a live view) gets a scene id here.
        private void Awake()
        {
            if (viewIdField == 0 || PhotonNetwork.IsViewIdTaken(this, viewIdField))
            {
                viewIdField = 0;
                ViewID = PhotonNetwork.AllocateViewID(0);
            }
            else
            {
                PhotonNetwork.RegisterView(this);
            }
        }

        private void OnDestroy()
        {
            PhotonNetwork.UnregisterView(this, viewIdField);
        }

        // RPCs are sent only in a room. Every target but Others includes this client (it is master and owner),
        // and runs at once: each [PunRPC] method of that name on this object's scripts whose parameters take the
        // arguments (a trailing PhotonMessageInfo gets Sender = the local player).
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("PhotonView.RPC(" + methodName + ") on " + name + ": RPCs are sent only in a room; not run.");
                return;
            }
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered)
                return;
            object[] args = parameters ?? new object[0];
            PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, 0, this);
            int receivers = 0;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in RpcMethodsOf(behaviour.GetType()))
                {
                    if (method.Name != methodName)
                        continue;
                    object[] callArgs = MatchArguments(method.GetParameters(), args, info);
                    if (callArgs == null)
                        continue;
                    receivers++;
                    object result = method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
                    System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                    if (routine != null)
                        behaviour.StartCoroutine(routine);
                }
            }
            if (receivers == 0)
                Debug.LogError("PhotonView " + ViewID + " (" + name + ") has no [PunRPC] method '" + methodName + "' taking " + args.Length + " matching argument(s).");
        }

        private static List<MethodInfo> RpcMethodsOf(Type type)
        {
            List<MethodInfo> methods;
            if (!rpcMethods.TryGetValue(type, out methods))
            {
                methods = new List<MethodInfo>();
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (method.IsDefined(typeof(PunRPC), false))
                        methods.Add(method);
                rpcMethods[type] = methods;
            }
            return methods;
        }

        private static object[] MatchArguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
        {
            bool wantsInfo = parameters.Length > 0 && parameters[parameters.Length - 1].ParameterType == typeof(PhotonMessageInfo);
            int count = wantsInfo ? parameters.Length - 1 : parameters.Length;
            if (count != args.Length)
                return null;
            object[] callArgs = new object[parameters.Length];
            for (int i = 0; i < count; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(args[i]))
                    return null;
                callArgs[i] = args[i];
            }
            if (wantsInfo)
                callArgs[count] = info;
            return callArgs;
        }
    }
}
