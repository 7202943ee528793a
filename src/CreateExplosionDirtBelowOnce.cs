/*
 * Throws a burst of dirt decals around an offset point, and spreads dirt to the things in one room
 * near that point. Paint picks a random splat count and sends one buffered DirtFloor RPC per
 * splat. Each splat sits at the offset point plus a random X/Z offset. SpreadDirt gathers
 * colliders in a 1.3-unit sphere around the same point. It calls CleanRPC on constructables in the
 * given room and adds dirt to player characters standing in that room. Both methods rely on
 * dislocatedPosition, which applies explosionDislocation along the object's own axes.
 */
using Photon.Pun;
using UnityEngine;
public class CreateExplosionDirtBelowOnce : MonoBehaviour
{
    public DirtType dirtType;

    public float paintDelay;

    public float minBrushSize;

    public float maxBrushSize;

    public float minExplosionNumber;

    public float maxExplosionNumber;

    public float minExplosionSize;

    public float maxExplosionSize;

    /// <summary>
    /// Offset along this transform's right, up and forward axes, not world axes.
    /// </summary>
    public Vector3 explosionDislocation;

    /// <summary>
    /// The count stays a float, so the loop rounds it up. For example, 2.3 runs for i = 0, 1 and 2,
    /// giving three splats.
    /// </summary>
    private float randomExplosionNumber;

    private Vector3 randomExplosionOffset;

    public bool randomRotation = true;

    public void Paint()
    {
        Vector3 pos = dislocatedPosition();
        randomExplosionNumber = UnityEngine.Random.Range(minExplosionNumber, maxExplosionNumber);
        for (int i = 0; i < randomExplosionNumber; i++)
        {
            // X and Z are drawn independently from the same range and added along world axes.
            randomExplosionOffset = new Vector3(UnityEngine.Random.Range(minExplosionSize, maxExplosionSize), 0f, UnityEngine.Random.Range(minExplosionSize, maxExplosionSize));
            float size = UnityEngine.Random.Range(minBrushSize, maxBrushSize);
            float rot = UnityEngine.Random.Range(0, 360);
            // When false, every splat takes the parent's local Y rotation, so a parent transform
            // is required.
            if (randomRotation)
            {
                // This call passes four arguments, with no reaction flag.
                PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, dirtType, pos + randomExplosionOffset, rot, size);
            }
            else
            {
                PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, dirtType, pos + randomExplosionOffset, base.transform.parent.localEulerAngles.y, size);
            }
        }
    }

    private Vector3 dislocatedPosition()
    {
        Vector3 horizontalDislocation = explosionDislocation.x * base.transform.right;
        Vector3 verticalDislocation = explosionDislocation.y * base.transform.up;
        Vector3 forwardDislocation = explosionDislocation.z * base.transform.forward;
        return base.transform.position + horizontalDislocation + verticalDislocation + forwardDislocation;
    }

    public void SpreadDirt(ShipRoom room)
    {
        // Collects every collider within 1.3 units of the offset point, whatever its room.
        Collider[] overlap = Physics.OverlapSphere(dislocatedPosition(), 1.3f);
        foreach (Collider col in overlap)
        {
            Constructable constructable = col.GetComponentInParent<Constructable>();
            // Doors and porch sinks are never affected.
            if (constructable is ModuleDoor)
            {
                continue;
            }
            if (constructable is ModuleFaucet && (constructable as ModuleFaucet).porchSink)
            {
                continue;
            }
            if (constructable != null)
            {
                ShipRoom[] currentRoom = constructable.GetCurrentRoom();
                // A constructable belongs to the room if it is the first or second room returned,
                // for example a module spanning two rooms.
                if (currentRoom[0] == room || (currentRoom.Length > 1 && currentRoom[1] == room))
                {
                    // Sent to all clients for each matching constructable, once per overlapping
                    // collider.
                    constructable.photonView.RPC("CleanRPC", RpcTarget.All, false, true);
                }
            }
            // Looks on the collider itself, unlike the constructable lookup, which searches
            // parents.
            Character character = col.GetComponent<Character>();
            if (character != null && character.playerStamina != null && character is PlayerCharacter && !(character as PlayerCharacter).InQuarantine && character.GetCurrentRoom() == room)
            {
                // Adds GameValues' DirtinessIncreasePerCheck, truncated to int, to each
                // non-quarantined player in the room.
                character.playerStamina.UpdateDirt((int)GameValues.Instance.DirtinessIncreasePerCheck, false, false);
            }
        }
    }
}
