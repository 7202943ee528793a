using UnityEngine;

/// <summary>
/// Spawn points of the player characters; LoopManager moves the i-th character to the i-th point.
/// The ship generator moves this object into the entrance room, so the points are its children.
/// </summary>
public class PlayerSpawner : Singleton<PlayerSpawner>
{
    public Transform[] playerInstantiatePos;
}
