using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's front to FMOD: one-shots, loops, music with its parameters, buses and snapshots.
/// FMOD plays nothing here; one-shots go to the FMOD stand-in, loops get increasing ids that
/// StopLoop takes, and the music keeps the parameter values set since it started. Buses,
/// snapshots and loops have nothing to act on.
/// </summary>
public static class AudioManager
{
    static int nextLoopId = 0;
    static readonly Dictionary<string, float> musicParameters = new Dictionary<string, float>();

    public static void PlayOneShot(string path, Vector3 position)
    {
        FMODUnity.RuntimeManager.PlayOneShot(path, position);
    }

    public static void PlayOneShot(string path)
    {
        FMODUnity.RuntimeManager.PlayOneShot(path, Vector3.zero);
    }

    /// <summary>
    /// Starts a looping event attached to a transform; returns the id StopLoop takes.
    /// </summary>
    public static int PlayLoop(string path, Transform parent)
    {
        return nextLoopId++;
    }

    public static int PlayLoop(string path)
    {
        return PlayLoop(path, null);
    }

    /// <summary>
    /// Stops a loop started with PlayLoop; an unknown id (such as -1) does nothing.
    /// </summary>
    public static void StopLoop(int id)
    {
    }

    /// <summary>
    /// A new music event starts with its parameters at their defaults (0).
    /// </summary>
    public static void StartMusic(string path)
    {
        musicParameters.Clear();
    }

    /// <summary>
    /// The stopped music event is released along with its parameter values.
    /// </summary>
    public static void StopMusic()
    {
        musicParameters.Clear();
    }

    public static void SetMusicParameter(string name, float value)
    {
        musicParameters[name] = value;
    }

    /// <summary>
    /// The last value set for the parameter, 0 when it was never set.
    /// </summary>
    public static float GetMusicParameter(string name)
    {
        float value;
        musicParameters.TryGetValue(name, out value);
        return value;
    }

    public static void MuteBus(string bus, bool mute)
    {
    }

    public static void MuteBus(string bus)
    {
        MuteBus(bus, true);
    }

    public static void ChangeSnapshot(AudioSnapshot newSnapshot)
    {
    }

    public static void PlayUISound(UISound sound)
    {
        PlayOneShot("event:/02_UI/01_General_UI/" + sound);
    }
}
