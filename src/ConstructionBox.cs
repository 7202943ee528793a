using UnityEngine;
using Photon.Pun;

/// <summary>
/// Carryable box holding a packed constructable. Using it while carried builds the constructable
/// on the grid cell in front of the carrier.
/// </summary>
public class ConstructionBox : GrabObject
{
    public Constructable constructable;

    public override int grabPriority { get { return (int)Priorities.Box; } }

    Cell previewCell;

    /// <summary>True on the client that carries the box while it still holds its constructable.</summary>
    bool CarriedByOwner { get { return constructable != null && whoIsGrabbing != null && photonView.IsMine; } }

    /// <summary>
    /// While its owner carries it, the packed constructable previews the cell a build would take.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (CarriedByOwner)
        {
            Cell cell = TargetCell();
            if (cell != previewCell)
            {
                previewCell = cell;
                constructable.OnPreview(cell);
            }
        }
    }

    Cell TargetCell()
    {
        Transform holder = whoIsGrabbing.transform;
        return ConstructionGrid.WorldToGrid(holder.position + holder.forward * ConstructionGrid.cellsize);
    }

    /// <summary>
    /// Names the constructable prefab this box delivers; the master spawns it and every client
    /// links it to the box.
    /// </summary>
    [PunRPC]
    public void SetPrefabName(string prefabName)
    {
        if (constructable == null && PhotonNetwork.IsMasterClient)
        {
            GameObject go = PhotonNetwork.InstantiateSceneObject(prefabName, transform.position, Quaternion.identity);
            photonView.RPC(nameof(SetConstructable), RpcTarget.All, go.GetComponent<PhotonView>().ViewID);
        }
    }

    [PunRPC]
    public void SetConstructable(int viewID)
    {
        PhotonView view = PhotonView.Find(viewID);
        if (view == null) return;
        constructable = view.GetComponent<Constructable>();
        constructable.Pack();
    }

    [PunRPC]
    public override void StartUse(Vector3 direction, PhotonMessageInfo info)
    {
        base.StartUse(direction, info);

        if (CarriedByOwner)
        {
            Transform holder = whoIsGrabbing.transform;
            Cell cell = TargetCell();
            Vector3 position = ConstructionGrid.GridToWorld(cell);
            // Only a free floor cell inside a room takes a build.
            if (RoomManager.Instance.IsWallOrDoor(cell) || RoomManager.Instance.GetRoomThatContains(position) == null
                || ConstructionGrid.Instance.GetGridState(constructable.constructionTier, cell) == GridState.Occupied) return;

            float yaw = Mathf.RoundToInt(holder.eulerAngles.y / 90f) * 90f;
            photonView.RPC(nameof(Build), RpcTarget.AllViaServer, position, yaw);
        }
    }

    /// <summary>
    /// Every client drops the box, builds the constructable and the owner removes the box.
    /// </summary>
    [PunRPC]
    public void Build(Vector3 position, float yaw)
    {
        if (constructable == null) return;
        Ungrab();
        constructable.Construct(position, Quaternion.Euler(0, yaw, 0));
        constructable = null;
        if (photonView.IsMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
