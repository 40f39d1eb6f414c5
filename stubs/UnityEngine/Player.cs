// Stand-in for Unity's player loop: Player.Step runs one frame in Unity's order, Player.Quit ends the world; with Time, coroutines and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        internal static void Register(Component c) { components.Add(c); }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, then the frame's Destroys.</summary>
        public static void Step(float deltaTime)
        {
            // Unlike Unity's loop, a frame here has no FixedUpdate step and no rendering.
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            Input.BeginFrame();
            foreach (Behaviour b in Live())
                if (started.Add(b)) Send(b, "Start");
            foreach (Behaviour b in Live()) Send(b, "Update");
            foreach (Coroutine co in coroutines.ToArray()) co.Advance();
            coroutines.RemoveAll(co => co.done);
            foreach (Behaviour b in Live()) Send(b, "LateUpdate");
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) o.DestroyNow();
            }
            components.RemoveAll(c => c.destroyed);
        }

        /// <summary>Destroys every live object, as Unity does when the player quits.</summary>
        public static void Quit()
        {
            // No OnApplicationQuit is sent here, unlike Unity, which sends it before the objects
            // are destroyed.
            foreach (Component c in components.ToArray())
                if (!c.destroyed && c.transform.parent == null) c.gameObject.DestroyNow();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            started.Clear();
        }

        static List<Behaviour> Live()
        {
            return components.OfType<Behaviour>().Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();
        }

        internal static void Send(Component c, string message)
        {
            if (c.destroyed) return;
            MethodInfo m = Find(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        static MethodInfo Find(Type type, string message)
        {
            string key = type.FullName + "." + message;
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            return m;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner) co.done = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        int frame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Advance()
        {
            if (done || frame == Time.frameCount) return;
            frame = Time.frameCount;
            // Only an AsyncOperation that is not done holds the coroutine; any other yielded
            // value, such as WaitForSeconds or another Coroutine, resumes it next frame, where
            // Unity would wait for it.
            if (routine.Current is AsyncOperation op && !op.isDone) return;
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e.ToString());
            }
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; protected internal set; }
    }
}
