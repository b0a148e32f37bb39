// Stand-in for the Unity engine's player loop, time, input, logging and scene loading: not the
// engine. The host (the example or a test) runs the frames and holds the keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal bool done;
    }

    public sealed class WaitForFixedUpdate { }

    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool loading;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) { Frame(); }
        }

        // Start, then FixedUpdate and the rigidbody step while time runs, then Update and the
        // animators; coroutines resume after the step they wait for; destroys and a scene load
        // come last.
        static void Frame()
        {
            Time.Advance();
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            // Unity runs FixedUpdate as often as elapsed time calls for, zero or more times a
            // frame. This stub runs it once per frame while timeScale is above zero, and its
            // rigidbody step only adds velocity times the step, with no gravity or collisions.
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour b in Running().Where(b => b.started)) { Call(b, "FixedUpdate"); }
                foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(r => !r.isKinematic))
                {
                    body.transform.position += body.velocity * Time.fixedDeltaTime;
                }
                Resume(true);
            }
            foreach (MonoBehaviour b in Running().Where(b => b.started)) { Call(b, "Update"); }
            foreach (Animator a in Object.FindObjectsOfType<Animator>().Where(a => a.enabled)) { a.Step(Time.deltaTime); }
            Resume(false);
            foreach (Object o in destroyQueue.ToList()) { Remove(o); }
            destroyQueue.Clear();
            SceneManager.LoadPending();
            Input.EndFrame();
        }

        static List<MonoBehaviour> Running() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();

        static void Resume(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed) { c.done = true; }
                // A coroutine whose object is inactive is only skipped here and goes on once the
                // object is active again, whereas Unity stops coroutines when their object is
                // deactivated.
                if (c.done || !c.owner.gameObject.activeInHierarchy) { continue; }
                if (c.waitFor is Coroutine other ? other.done : c.waitFor is WaitForFixedUpdate == fixedStep) { Step(c); }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Step(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext()) { c.waitFor = c.routine.Current; }
                else { c.done = true; }
            }
            catch (Exception e)
            {
                c.done = true;
                Console.WriteLine(e);
            }
        }

        /// <summary>Runs Awake on the scripts below root that are active and have not woken.</summary>
        internal static void Wake(GameObject root)
        {
            if (loading || !root.activeInHierarchy) { return; }
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>().Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        /// <summary>Calls a script's method by name, public or not, as the engine does; an exception is logged.</summary>
        internal static void Call(MonoBehaviour b, string name)
        {
            Type t = b.GetType();
            if (!methods.TryGetValue((t, name), out MethodInfo m))
            {
                methods[(t, name)] = m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            try { m?.Invoke(b, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        /// <summary>
        /// Destroying here only marks and detaches objects: no OnDisable or OnDestroy is called,
        /// unlike Unity.
        /// </summary>
        static void Remove(Object o)
        {
            if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject g = (GameObject)o;
            g.transform.SetParent(null, false);
            foreach (Transform t in g.GetComponentsInChildren<Transform>())
            {
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(x => x.destroyed = true);
                GameObject.live.Remove(t.gameObject);
            }
        }

        internal static void Unload()
        {
            GameObject.live.Where(g => g.transform.parent == null).ToList().ForEach(Remove);
            coroutines.Clear();
            destroyQueue.Clear();
        }
    }

    public static class Time
    {
        public const float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static float time { get; private set; }
        public static float deltaTime => fixedDeltaTime * timeScale;
        public static float unscaledDeltaTime => fixedDeltaTime;
        internal static void Advance() => time += deltaTime;
    }

    public enum KeyCode { None, A, D, F, S, W, Escape, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        /// <summary>The host presses a key or mouse button and keeps it down.</summary>
        public static void Hold(KeyCode key) => held.Add(key);
        public static void Release(KeyCode key) => held.Remove(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;

        /// <summary>The name of the scene that is built and running.</summary>
        public static string current { get; private set; }

        /// <summary>The host tells how a scene is built, as the scene file would hold it.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string name) => pending = name;

        internal static void LoadPending()
        {
            if (pending == null) { return; }
            Engine.Unload();
            current = pending;
            pending = null;
            Engine.loading = true;
            // A scene name that was never registered throws here at the end of the frame, where
            // Unity logs an error instead.
            try { builders[current](); }
            finally { Engine.loading = false; }
            GameObject.live.Where(g => g.transform.parent == null).ToList().ForEach(Engine.Wake);
        }
    }
}
