// Stand-in for Unity's UnityEngine.MonoBehaviour and its coroutine/yield types. The engine (Engine.cs)
// finds the magic methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationPause, OnApplicationQuit) by reflection and runs them; coroutines and
// InvokeRepeating are stepped by Player.Frame.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                Engine.FinishCoroutine(routine);
            }
        }

        /// <summary>Calls methodName after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yield it to wait until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal int m_Wait;
        internal double m_ResumeAt;
        internal int m_Frame;
        internal object m_Target;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A background operation; a coroutine yielding it resumes once isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal void MarkDone()
        {
            m_IsDone = true;
        }
    }
}
