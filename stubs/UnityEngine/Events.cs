// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with runtime listeners only (no persistent/inspector calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized (as in Unity), so a copy made by Instantiate starts with none.
        [NonSerialized] List<Delegate> m_Calls;

        List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) { Calls.Remove(call); }
        // A snapshot, so a listener may add or remove listeners while the event is being invoked.
        protected Delegate[] GetCalls() { return Calls.ToArray(); }

        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (var c in GetCalls()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (var c in GetCalls()) ((UnityAction<T0>)c)(arg0); }
    }
}
