using UnityEngine;

/// <summary>
/// One queued stamp for PaintDirtManager: a brush of dirtType at a world position with its
/// rotation and scale; priority requests are painted first. sourcePos is where the stain came
/// from, and rooms (object names) limit the rooms it is applied to; null means the room under
/// the position.
/// </summary>
public class PaintRequest
{
    public DirtType dirtType;
    public Vector3 position;
    public float angle;
    public float scale;
    public bool priority;
    public Vector3 sourcePos;
    public string[] rooms;

    public PaintRequest(DirtType dirtType, Vector3 position, float angle, float scale, bool priority, Vector3 sourcePos, string[] rooms)
    {
        this.dirtType = dirtType;
        this.position = position;
        this.angle = angle;
        this.scale = scale;
        this.priority = priority;
        this.sourcePos = sourcePos;
        this.rooms = rooms;
    }
}
