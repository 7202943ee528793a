/*
 * Fronts FMOD through its RuntimeManager for one-shots, looping events, the music, global
 * parameters, buses and snapshots. Loops are created and started, stored under a rising integer id
 * and later looked up by that id to be stopped and released. Music and snapshot each hold at most
 * one instance, which is stopped before a new one starts. Global parameters set through
 * SetMusicParameter are remembered so that StopMusic can return them to 0.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// The game's front to FMOD: one-shots, loops, the music and its global parameters, buses and
/// snapshots.
/// </summary>
public static class AudioManager
{
    static int lastLoopId;
    /// <summary>
    /// Holds every loop handed out by PlayLoop; an entry leaves only through StopLoop.
    /// </summary>
    static readonly Dictionary<int, EventInstance> loops = new Dictionary<int, EventInstance>();
    static EventInstance music;
    static EventInstance snapshot;
    /// <summary>
    /// A set, so a parameter set many times is reset only once.
    /// </summary>
    static readonly HashSet<string> musicParameters = new HashSet<string>();

    public static void PlayOneShot(string path, Vector3 position)
    {
        RuntimeManager.PlayOneShot(path, position);
    }

    public static void PlayOneShot(string path)
    {
        RuntimeManager.PlayOneShot(path, Vector3.zero);
    }

    /// <summary>
    /// Starts a looping event that follows the transform; returns the id StopLoop takes.
    /// </summary>
    public static int PlayLoop(string path, Transform parent)
    {
        EventInstance loop = RuntimeManager.CreateInstance(path);
        if (parent != null) RuntimeManager.AttachInstanceToGameObject(loop, parent);
        loop.start();
        // The pre-increment makes the first id 1 and never repeats one, so 0 and negative ids
        // never match.
        loops[++lastLoopId] = loop;
        return lastLoopId;
    }

    public static int PlayLoop(string path)
    {
        return PlayLoop(path, null);
    }

    /// <summary>
    /// An unknown id (such as -1) stops nothing.
    /// </summary>
    public static void StopLoop(int id)
    {
        EventInstance loop;
        if (!loops.TryGetValue(id, out loop)) return;
        Stop(loop);
        loops.Remove(id);
    }

    public static void StartMusic(string path)
    {
        // StopMusic also resets the tracked parameters, so set them after StartMusic, not before.
        StopMusic();
        music = Start(path);
    }

    /// <summary>
    /// The music's parameters go back to their defaults (0) with it.
    /// </summary>
    public static void StopMusic()
    {
        Stop(music);
        foreach (string name in musicParameters)
            RuntimeManager.StudioSystem.setParameterByName(name, 0);
        musicParameters.Clear();
    }

    public static void SetMusicParameter(string name, float value)
    {
        musicParameters.Add(name);
        RuntimeManager.StudioSystem.setParameterByName(name, value);
    }

    public static float GetMusicParameter(string name)
    {
        float value;
        RuntimeManager.StudioSystem.getParameterByName(name, out value);
        return value;
    }

    public static void MuteBus(string bus, bool mute)
    {
        // A bus name such as X becomes the path "bus:/X".
        RuntimeManager.GetBus("bus:/" + bus).setMute(mute);
    }

    public static void MuteBus(string bus)
    {
        MuteBus(bus, true);
    }

    public static void ChangeSnapshot(AudioSnapshot newSnapshot)
    {
        Stop(snapshot);
        // The enum name forms the path, e.g. AudioSnapshot.Gameplay gives "snapshot:/Gameplay".
        snapshot = Start("snapshot:/" + newSnapshot);
    }

    public static void PlayUISound(UISound sound)
    {
        PlayOneShot("event:/02_UI/01_General_UI/" + sound);
    }

    static EventInstance Start(string path)
    {
        EventInstance instance = RuntimeManager.CreateInstance(path);
        instance.start();
        return instance;
    }

    static void Stop(EventInstance instance)
    {
        // ALLOWFADEOUT lets the event fade out, and release frees it once stopped, so the handle
        // is not reused.
        instance.stop(STOP_MODE.ALLOWFADEOUT);
        instance.release();
    }
}
