// Stand-in for Unity's UnityEvent and UnityEvent<T0>: runtime listeners added, removed and invoked in order (no persistent inspector calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_Calls;

        List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        protected void Add(Delegate call) { Calls.Add(call); }
        protected void Remove(Delegate call) { Calls.RemoveAll(c => c.Equals(call)); }

        // A copy, so listeners may add or remove listeners while the event runs.
        protected List<Delegate> Snapshot() { return new List<Delegate>(Calls); }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot()) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot()) call(arg0);
        }
    }
}
