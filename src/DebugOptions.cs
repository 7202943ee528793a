/*
 * Asset-menu settings object holding debug flags, such as forcing offline mode and muting audio.
 */
using UnityEngine;
[CreateAssetMenu]
public class DebugOptions : ScriptableObject
{
    [Tooltip("Force offline mode.")]
    public bool ForceOffline;

    [Tooltip("Mute all game audio from the start. Only activated in Unity Editor.")]
    public bool MuteAudio;

    public bool NoJoystick;

    public bool NoInfoScreen = true;
}
