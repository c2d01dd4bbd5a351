// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): a plain headless engine, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> listeners;

        internal List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }
        internal void Add(Delegate d) { Listeners.Add(d); }
        internal Delegate[] Snapshot() { return Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Listeners can only be added in this stub, while Unity's UnityEvent also has
        /// RemoveListener and RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
