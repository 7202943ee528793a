// Stand-in for Photon.Pun.PhotonNetwork's networked objects: view ids, Instantiate / InstantiateSceneObject, Destroy.
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Pun
{
    public static partial class PhotonNetwork
    {
        private const int MaxViewIds = 1000;

        private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        private static int sceneViewCounter;
        private static int playerViewCounter;

        public static PhotonView GetPhotonView(int viewID)
        {
            PhotonView view;
            if (views.TryGetValue(viewID, out view) && view != null)
                return view;
            return null;
        }

        /// <summary>
        /// The group argument is ignored here, while PUN puts the new object's views into that
        /// interest group.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            return NetworkInstantiate(prefabName, position, rotation, data, false);
        }

        // Room object: owned by whoever is master client (here always this client).
        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (!IsMasterClient)
            {
                Debug.LogError("PhotonNetwork.InstantiateSceneObject(" + prefabName + "): only the master client may do this.");
                return null;
            }
            return NetworkInstantiate(prefabName, position, rotation, data, true);
        }

        // As PUN: the copy is made inactive, its views get ids, owner and data, then it is activated (Awake runs)
        // and OnPhotonInstantiate is called on the root's IPunInstantiateMagicCallback components.
        private static GameObject NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data, bool roomObject)
        {
            if (!InRoom)
            {
                Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed: the client is not in a room.");
                return null;
            }
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("PhotonNetwork.Instantiate: no prefab '" + prefabName + "' in Resources.");
                return null;
            }
            bool wasActive = prefab.activeSelf;
            if (wasActive)
                prefab.SetActive(false);
            // Only this client gets a copy here, whereas PUN also raises an instantiation event so
            // that each other client in the room creates its own copy.
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            if (wasActive)
                prefab.SetActive(true);

            int owner = roomObject ? 0 : localPlayer.ActorNumber;
            foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
            {
                view.ViewID = AllocateViewID(owner);
                view.SetOwner(owner);
                view.InstantiationData = data;
            }
            go.SetActive(true);

            PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, 0, go.GetComponent<PhotonView>());
            foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
            {
                IPunInstantiateMagicCallback callback = behaviour as IPunInstantiateMagicCallback;
                if (callback != null)
                    callback.OnPhotonInstantiate(info);
            }
            return go;
        }

        public static void Destroy(PhotonView targetView)
        {
            if (targetView == null)
            {
                Debug.LogError("PhotonNetwork.Destroy: the PhotonView is null.");
                return;
            }
            Destroy(targetView.gameObject);
        }

        // In a room only the owner (or the master for room objects) may destroy; the views leave the registry at once.
        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null)
            {
                Debug.LogError("PhotonNetwork.Destroy: the GameObject is null.");
                return;
            }
            PhotonView[] targetViews = targetGo.GetComponentsInChildren<PhotonView>(true);
            if (targetViews.Length == 0)
            {
                Debug.LogError("PhotonNetwork.Destroy(" + targetGo.name + "): it has no PhotonView.");
                return;
            }
            if (InRoom && !targetViews[0].IsMine)
            {
                Debug.LogError("PhotonNetwork.Destroy(" + targetGo.name + "): this client is neither its owner nor the master client.");
                return;
            }
            foreach (PhotonView view in targetViews)
                UnregisterView(view, view.ViewID);
            // The object is removed only on this client, while PUN also sends a destroy event so
            // that the other clients in the room remove their copies.
            UnityEngine.Object.Destroy(targetGo);
        }

        // Scene and room views take ids 1..999, player views actor * 1000 + 1..999; ids in use are skipped.
        internal static int AllocateViewID(int ownerActorNumber)
        {
            bool scene = ownerActorNumber <= 0;
            for (int tries = 1; tries < MaxViewIds; tries++)
            {
                int n;
                if (scene)
                    n = sceneViewCounter = sceneViewCounter % (MaxViewIds - 1) + 1;
                else
                    n = playerViewCounter = playerViewCounter % (MaxViewIds - 1) + 1;
                int id = (scene ? 0 : ownerActorNumber) * MaxViewIds + n;
                if (!IsViewIdTaken(null, id))
                    return id;
            }
            throw new System.InvalidOperationException("PhotonNetwork: all 999 PhotonView ids of actor " + ownerActorNumber + " are in use.");
        }

        internal static bool IsViewIdTaken(PhotonView asker, int viewID)
        {
            PhotonView view;
            return views.TryGetValue(viewID, out view) && !ReferenceEquals(view, asker) && view != null;
        }

        internal static void RegisterView(PhotonView view)
        {
            views[view.ViewID] = view;
        }

        internal static void UnregisterView(PhotonView view, int viewID)
        {
            PhotonView registered;
            if (views.TryGetValue(viewID, out registered) && ReferenceEquals(registered, view))
                views.Remove(viewID);
        }

        private static void ResetViews()
        {
            views.Clear();
            sceneViewCounter = 0;
            playerViewCounter = 0;
        }
    }
}
