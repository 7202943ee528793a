// Stand-in for the Unity player loop: scenes, the frame (fixed steps, Start, Update, coroutines, Invoke, LateUpdate,
// delayed destroys) and the lifecycle messages of the scene's objects. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        const double FrameTime = 1.0 / 60.0;
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Component> s_components = new List<Component>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double at)> s_invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double at)> s_destroys = new List<(Object, double)>();
        static bool s_inFrame, s_dirty;
        static string s_pendingScene;
        static double s_nextFixed;
        internal static string s_currentScene;

        /// <summary>Folder behind Application.persistentDataPath (PlayerPrefs live there too).</summary>
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "standin-data");
        /// <summary>Raised by Reset, for the other stand-ins to clear their state.</summary>
        public static event Action OnReset;
        /// <summary>Raised once per frame before Update, with the frame's delta time.</summary>
        public static event Action<float> OnFrame;

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, then calls the scene's builder.
        /// During a frame the load happens at the end of that frame.</summary>
        public static void LoadScene(string name)
        {
            if (s_inFrame) { s_pendingScene = name; return; }
            if (!s_scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keep) DestroyNow(go);
            Compact();
            s_currentScene = name;
            Time.s_levelLoadTime = Time.s_time;
            try { build(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            s_inFrame = true;
            try
            {
                Time.s_frameCount++;
                // Game time always advances by exactly 1/60 s per frame, whatever the wall-clock
                // time. In Unity, deltaTime is the measured length of the frame.
                Time.s_time += FrameTime;
                Time.s_deltaTime = (float)FrameTime;
                RunStarts();
                while (s_nextFixed <= Time.s_time + 1e-9)
                {
                    s_nextFixed += Time.fixedDeltaTime;
                    Time.s_deltaTime = Time.fixedDeltaTime;
                    EnginePass(true);
                    ScriptPass("FixedUpdate");
                    try { PhysicsWorld.Step(); } catch (Exception e) { Debug.LogException(e); }
                }
                Time.s_deltaTime = (float)FrameTime;
                RunStarts();
                try { OnFrame?.Invoke((float)FrameTime); } catch (Exception e) { Debug.LogException(e); }
                EnginePass(false);
                ScriptPass("Update");
                RunCoroutines(false);
                RunInvokes();
                ScriptPass("LateUpdate");
                RunCoroutines(true);
                RunDestroys();
                Compact();
                Keys.EndFrame();
            }
            finally { s_inFrame = false; }
            if (s_pendingScene != null) { string s = s_pendingScene; s_pendingScene = null; LoadScene(s); }
        }

        /// <summary>Runs frames for the given number of seconds (60 frames a second).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Destroys everything, puts time back to 0, forgets the scene builders and raises OnReset.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
            s_objects.Clear(); s_components.Clear(); s_startQueue.Clear(); s_coroutines.Clear();
            s_invokes.Clear(); s_destroys.Clear(); s_scenes.Clear();
            s_pendingScene = null; s_currentScene = null; s_nextFixed = 0; s_inFrame = false;
            Time.s_time = Time.s_levelLoadTime = 0; Time.s_frameCount = 0; Time.s_deltaTime = 0f;
            Keys.Clear();
            Resources.s_cache.Clear();
            PlayerPrefs.s_loadedFrom = null;
            OnReset?.Invoke();
        }

        // ---------- registry ----------
        internal static void Register(GameObject go) { go.m_live = true; s_objects.Add(go); }
        internal static void Register(Component c) { s_components.Add(c); }
        internal static void RegisterTree(GameObject go)
        {
            Register(go);
            foreach (Component c in go.m_components) Register(c);
            foreach (Transform t in go.m_transform.m_children) RegisterTree(t.m_gameObject);
        }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed) yield return go;
        }
        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in LiveObjects()) if (go.activeInHierarchy) yield return go;
                yield break;
            }
            foreach (Component c in s_components.ToArray())
                if (!c.m_destroyed && type.IsInstanceOfType(c) && c.m_gameObject.activeInHierarchy) yield return c;
        }
        static void Compact()
        {
            if (!s_dirty) return;
            s_dirty = false;
            s_objects.RemoveAll(g => g.m_destroyed);
            s_components.RemoveAll(c => c.m_destroyed);
        }

        // ---------- lifecycle ----------
        // go has just become active in the hierarchy: Awake (once) and OnEnable on its scripts, then on its children.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy || go.m_destroyed) return;
                ActivateComponent(c);
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
                if (t.m_gameObject.activeSelf && go.activeInHierarchy) Activate(t.m_gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; Messages.Send(mb, "Awake", null); }
            if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_onEnabled = true;
                Messages.Send(mb, "OnEnable", null);
                if (!mb.m_started) s_startQueue.Add(mb);
            }
        }

        // go has just become inactive in the hierarchy: OnDisable on its enabled scripts, coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    DisableBehaviour(mb);
                    StopCoroutines(mb);
                }
            foreach (Transform t in go.m_transform.m_children.ToArray())
                if (t.m_gameObject.activeSelf) Deactivate(t.m_gameObject);
        }

        internal static void DisableBehaviour(MonoBehaviour mb)
        {
            if (!mb.m_onEnabled) return;
            mb.m_onEnabled = false;
            Messages.Send(mb, "OnDisable", null);
        }

        static void RunStarts()
        {
            MonoBehaviour[] queue = s_startQueue.ToArray();
            s_startQueue.Clear();
            foreach (MonoBehaviour mb in queue)
            {
                if (mb.m_started || mb.m_destroyed) continue;
                if (!mb.m_enabled || !mb.m_gameObject.activeInHierarchy) continue; // queued again by its next OnEnable
                mb.m_started = true;
                Messages.Send(mb, "Start", null);
            }
        }

        static bool Runs(Component c) =>
            !c.m_destroyed && (!(c is Behaviour b) || b.m_enabled) && c.m_gameObject.activeInHierarchy;

        static void EnginePass(bool fixedStep)
        {
            float dt = Time.deltaTime;
            foreach (Component c in s_components.ToArray())
            {
                if (!Runs(c)) continue;
                try { if (fixedStep) c.EngineFixedStep(dt); else c.EngineFrame(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void ScriptPass(string message)
        {
            // Scripts get each message in the order their components were registered. Unity fixes
            // no order between scripts unless Script Execution Order settings set one.
            foreach (Component c in s_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.m_started || !Runs(mb)) continue;
                System.Reflection.MethodInfo m = Messages.Find(mb.GetType(), message);
                if (m != null) Messages.Call(mb, m, null);
            }
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.m_gameObject;
            if (go != null && go.m_isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            s_destroys.Add((obj, Time.s_time + delay));
        }

        static void RunDestroys()
        {
            for (int i = 0; i < s_destroys.Count; i++)
            {
                if (s_destroys[i].at > Time.s_time + 1e-6) continue;
                Object obj = s_destroys[i].obj;
                s_destroys.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            s_dirty = true;
            if (obj is GameObject go)
            {
                if (go.m_live && go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                go.transform.m_parent?.m_children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    DisableBehaviour(mb);
                    StopCoroutines(mb);
                    if (mb.m_awoken) Messages.Send(mb, "OnDestroy", null);
                }
                c.m_gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else obj.m_destroyed = true;
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Messages.Send(mb, "OnDestroy", null);
            foreach (Transform t in go.m_transform.m_children.ToArray()) CallOnDestroy(t.m_gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
            foreach (Transform t in go.m_transform.m_children) MarkDestroyed(t.m_gameObject);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines) if (co.m_owner == (object)owner) co.m_done = true;
        }

        // Runs the coroutine up to its next wait.
        static void Advance(Coroutine co)
        {
            co.m_lastFrame = Time.s_frameCount;
            while (!co.m_done)
            {
                IEnumerator e = co.m_stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.m_done = true; return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) co.m_done = true;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.m_resumeAt = Time.s_time + w.m_Seconds;
                else if (y is WaitForEndOfFrame) co.m_endOfFrame = true;
                else if (y is Coroutine other) co.m_waitFor = other;
                return; // null, a number or anything else: the next frame
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int n = s_coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine co = s_coroutines[i];
                if (co.m_done) continue;
                MonoBehaviour owner = co.m_owner;
                if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy) { co.m_done = true; continue; }
                if (co.m_endOfFrame != endOfFrame || !endOfFrame && co.m_lastFrame >= Time.s_frameCount) continue;
                if (co.m_waitFor != null) { if (!co.m_waitFor.m_done) continue; co.m_waitFor = null; }
                if (co.m_resumeAt >= 0) { if (Time.s_time + 1e-6 < co.m_resumeAt) continue; co.m_resumeAt = -1; }
                co.m_endOfFrame = false;
                Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) =>
            s_invokes.Add((owner, method, Time.s_time + delay));
        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            s_invokes.RemoveAll(x => x.owner == (object)owner && (method == null || x.method == method));

        static void RunInvokes()
        {
            var due = s_invokes.FindAll(x => x.at <= Time.s_time + 1e-6).OrderBy(x => x.at).ToList();
            foreach (var x in due)
            {
                if (!s_invokes.Remove(x) || x.owner.m_destroyed) continue;
                if (!Messages.Send(x.owner, x.method, null))
                    Debug.LogError("Trying to Invoke method: " + x.owner.GetType().Name + "." + x.method + " couldn't be called.");
            }
        }
    }
}
