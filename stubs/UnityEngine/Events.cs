// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent lists of listeners
// (AddListener, RemoveListener removing every equal delegate, Invoke).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal static List<T> Snapshot<T>(List<T> calls)
        {
            return new List<T>(calls);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Holds only listeners added at run time; unlike Unity's UnityEvent, there are no
        /// persistent listeners set up in the Inspector.
        /// </summary>
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls.RemoveAll(c => c == call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot(m_Calls))
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_Calls.RemoveAll(c => c == call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot(m_Calls))
            {
                call(arg0);
            }
        }
    }
}
