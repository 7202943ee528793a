using UnityEngine;

/// <summary>
/// A rule of the weekly challenge, made as an asset. descriptionKey is the Localization key of
/// the line shown in the lobby balloon.
/// </summary>
public abstract class Challenge : ScriptableObject
{
    public string descriptionKey;

    public abstract ChallengeType Type { get; }
}
