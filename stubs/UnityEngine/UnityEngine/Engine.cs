// Stands in for Unity's player loop so this project's code runs without the engine: the host calls
// Engine.Step once a frame, and the engine calls the scripts' messages as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Behaviour> ticking = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary> The root objects of every loaded scene, in creation order. </summary>
        public static IReadOnlyList<GameObject> rootObjects => roots;

        /// <summary> Runs one frame of the given length. </summary>
        public static void Step(float deltaTime)
        {
            // The given length is used as is; Unity caps deltaTime at Time.maximumDeltaTime, which
            // this stub does not.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            SceneManagement.SceneManager.LoadPending();

            RunStarts();
            // Only Start and Update are sent here; unlike Unity's loop, this stub never sends
            // FixedUpdate or LateUpdate.
            foreach (var b in behaviours.ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                    CallMessage(b, "Update");
            RunStarts();

            foreach (var c in coroutines.ToList())
                if (!c.owner.destroyed)
                    c.Advance();
                else
                    c.done = true;
            coroutines.RemoveAll(c => c.done);

            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.target.destroyed && invoke.target.gameObject.activeInHierarchy)
                    CallMessage(invoke.target, invoke.method);
            }

            foreach (var b in ticking.ToList())
                if (!b.destroyed && b.isActiveAndEnabled)
                    ((ITicking)b).Tick(deltaTime);

            DestroyPending();
            Input.EndFrame();
        }

        /// <summary> Destroys every object, kept ones included, and clears pending work. </summary>
        public static void Reset()
        {
            foreach (var root in roots.ToList())
                if (!Resources.IsPlaceholderHolder(root))
                    DestroyNow(root);
            pendingDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            Input.EndFrame();
            SceneManagement.SceneManager.ClearPending();
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in behaviours.ToList())
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled)
                        continue;
                    b.started = true;
                    any = true;
                    CallMessage(b, "Start");
                }
            }
        }

        internal static void OnAwake(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mono)
                behaviours.Add(mono);
            if (behaviour is ITicking)
                ticking.Add(behaviour);
            behaviour.OnEngineAwake();
        }

        internal static void RefreshActive(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToList())
                if (c is Behaviour b)
                    b.RefreshState(active && go.activeInHierarchy);
            foreach (var child in go.transform.children.ToList())
                RefreshActive(child.gameObject);
        }

        internal static void CallMessage(Behaviour target, string methodName)
        {
            var method = FindMethod(target.GetType(), methodName);
            if (method == null)
                return;
            try
            {
                // The returned value is dropped, so an IEnumerator Start does not run as a
                // coroutine, as it would in Unity.
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            if (messageCache.TryGetValue((type, methodName), out var cached))
                return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messageCache[(type, methodName)] = found;
            return found;
        }

        internal static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                var batch = pendingDestroys.ToList();
                pendingDestroys.Clear();
                foreach (var obj in batch)
                {
                    if (obj is GameObject go)
                        DestroyNow(go);
                    else if (obj is Component c && !c.destroyed && !(c is Transform))
                        DestroyComponent(c);
                    else
                        obj.destroyed = true;
                }
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (var c in go.components.ToList())
                if (c is Behaviour b && b.enableCalled)
                {
                    b.enableCalled = false;
                    b.OnEngineDisable(true);
                }
            foreach (var child in go.transform.children.ToList())
                DestroyNow(child.gameObject);
            foreach (var c in go.components.ToList())
                if (c is Behaviour b && b.awoken)
                    b.OnEngineDestroy();
            foreach (var c in go.components)
                Forget(c);
            go.destroyed = true;
            go.transform.Attach(null);
            roots.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enableCalled)
                {
                    b.enableCalled = false;
                    b.OnEngineDisable(true);
                }
                if (b.awoken)
                    b.OnEngineDestroy();
            }
            Forget(c);
            c.gameObject.components.Remove(c);
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mono)
            {
                behaviours.Remove(mono);
                mono.StopAllCoroutines();
            }
            if (c is Behaviour b)
                ticking.Remove(b);
        }
    }

    /// <summary> A built-in component that the engine advances once a frame (Animation, AudioSource). </summary>
    internal interface ITicking
    {
        void Tick(float deltaTime);
    }
}
