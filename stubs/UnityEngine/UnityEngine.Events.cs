// Stands in for Unity's UnityEngine.Events so this project's code runs without the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        /// <summary> A copy whose listeners on objects of a cloned hierarchy point at their clones. </summary>
        internal UnityEventBase CloneRemapped(IDictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in calls)
            {
                if (call.Target is Object target && map.TryGetValue(target, out var clone))
                    copy.calls.Add(Delegate.CreateDelegate(call.GetType(), clone, call.Method));
                else
                    copy.calls.Add(call);
            }
            return copy;
        }

        /// <summary> Host wiring: a call to a method without arguments, as a scene file's persistent call. </summary>
        public void AddPersistentListener(UnityAction call) { calls.Add(call); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }

        public void Invoke()
        {
            foreach (var call in calls.ToList())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToList())
            {
                if (call is UnityAction<T0> action)
                    action(arg0);
                else
                    ((UnityAction)call)();
            }
        }
    }
}
