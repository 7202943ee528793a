using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenge that turns spawned objects into something else: every object when morphAll is set,
/// otherwise the prefabs listed in objectsToMorph (matched by name). The spawners hand such
/// objects to ChallengeManager.ObjectMorph instead of making them.
/// </summary>
public class ChallengeObjectMorph : Challenge
{
    public bool morphAll;
    public List<GameObject> objectsToMorph = new List<GameObject>();

    public override ChallengeType Type
    {
        get { return ChallengeType.ObjectMorph; }
    }
}
