// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): listeners added in code, called by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        // Instantiate copies the listeners onto the copy's objects (standing in for Unity's persistent
        // calls). Created on first use, so an event made without its constructor still works.
        private List<UnityAction> m_Calls;

        private List<UnityAction> Calls => m_Calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Calls.Add(call);

        // Listeners added by a listener take effect from the next Invoke, as in Unity.
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> m_Calls;

        private List<UnityAction<T0>> Calls => m_Calls ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray())
                call(arg0);
        }
    }
}
