// Stand-in for Unity's player loop (internal): the scene's objects, the lifecycle messages sent to
// scripts (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause,
// OnApplicationQuit), coroutines, Invoke timers, deferred destruction and the main thread's
// synchronization context. Player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Each Frame advances Time and Input and runs continuations posted to MainContext. It then
    /// calls Start in repeated passes until a pass starts nothing, followed by Update, coroutines
    /// waiting on a frame, time, coroutine or operation, due Invoke timers, LateUpdate and
    /// end-of-frame coroutines. Last, it destroys whatever Destroy queued once its delay has
    /// passed. A Behaviour joins Behaviours only when its GameObject is registered in the scene,
    /// and RefreshActive and RefreshEnabled deliver Awake, OnEnable and OnDisable as activation
    /// changes. All this state sits in static lists, which Reset empties after destroying every
    /// root object.
    /// </summary>
    static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static int MainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// The main thread's synchronization context, as Unity installs one: an await resumed from
        /// another thread continues on the main thread in the next frame.
        /// </summary>
        internal static readonly MainThreadContext MainContext = new MainThreadContext();

        const int WaitFrame = 0;
        const int WaitTime = 1;
        const int WaitEndOfFrame = 2;
        const int WaitCoroutine = 3;
        const int WaitOperation = 4;

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Next;
            public float Rate;
        }

        internal static bool IsMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == MainThreadId; }
        }

        internal static void Register(GameObject go)
        {
            go.m_InScene = true;
            SceneObjects.Add(go);
        }

        // ---- components and active state ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("componentType");
            }
            if (go.m_Destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type.FullName);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                {
                    return ReplaceTransform(go);
                }
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (required != null && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Type single = null;
            for (Type k = type; k != null && k != typeof(Component); k = k.BaseType)
            {
                if (k.IsDefined(typeof(DisallowMultipleComponent), false))
                {
                    single = k;
                }
            }
            if (single != null && go.GetComponent(single) != null)
            {
                Debug.LogError("Can't add '" + type.Name + "' to " + go.name + " because a '" + single.Name + "' is already added to the game object!");
                return null;
            }

            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && go.m_InScene)
            {
                Behaviours.Add(b);
                if (go.activeInHierarchy)
                {
                    AwakeAndEnable(b);
                }
            }
            return c;
        }

        /// <summary>Turns the object's Transform into a RectTransform, keeping its place in the hierarchy.</summary>
        internal static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            old.CopyTo(rt);
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children)
            {
                child.m_Parent = rt;
            }
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        static void AwakeAndEnable(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake", null);
            }
            if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled && !b.m_EnableDelivered)
            {
                b.m_EnableDelivered = true;
                Call(b, "OnEnable", null);
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.m_EnableDelivered)
            {
                b.m_EnableDelivered = false;
                Call(b, "OnDisable", null);
            }
        }

        /// <summary>Delivers Awake/OnEnable/OnDisable after the object's active state in the hierarchy may have changed.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go.m_Destroyed || !go.m_InScene)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.m_Destroyed)
                {
                    continue;
                }
                if (active)
                {
                    if (!go.activeInHierarchy)
                    {
                        break;
                    }
                    AwakeAndEnable(b);
                }
                else
                {
                    Disable(b);
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (mb != null)
                    {
                        StopCoroutines(mb);
                    }
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshActive(child.m_GameObject);
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled)
            {
                AwakeAndEnable(b);
            }
            else
            {
                Disable(b);
            }
        }

        // ---- magic methods ----

        static MethodInfo FindMethod(Type type, string name, Type arg)
        {
            string key = arg == null ? name : name + ":" + arg.FullName;
            lock (s_Methods)
            {
                Dictionary<string, MethodInfo> methods;
                if (!s_Methods.TryGetValue(type, out methods))
                {
                    methods = new Dictionary<string, MethodInfo>();
                    s_Methods[type] = methods;
                }
                MethodInfo found;
                if (methods.TryGetValue(key, out found))
                {
                    return found;
                }
                Type[] args = arg == null ? Type.EmptyTypes : new[] { arg };
                for (Type k = type; k != null && k != typeof(Component); k = k.BaseType)
                {
                    found = k.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
                    if (found != null && !found.IsGenericMethodDefinition)
                    {
                        break;
                    }
                    found = null;
                }
                methods[key] = found;
                return found;
            }
        }

        /// <summary>Calls a lifecycle method if the script has one; what it throws is logged, as Unity does.</summary>
        internal static void Call(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg == null ? null : arg.GetType());
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(target, arg == null ? null : new[] { arg });
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null && name == "Start")
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---- the frame ----

        internal static void Frame(float deltaTime)
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(MainContext);
            }
            Time.Advance(deltaTime);
            Input.BeginFrame();
            MainContext.Run();

            bool started = true;
            while (started)
            {
                started = false;
                foreach (Behaviour b in Behaviours.ToArray())
                {
                    if (!b.m_Started && b.isActiveAndEnabled)
                    {
                        b.m_Started = true;
                        started = true;
                        Call(b, "Start", null);
                    }
                }
            }
            foreach (Behaviour b in Behaviours.ToArray())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Call(b, "Update", null);
                }
            }
            RunCoroutines(false);
            RunInvokes();
            foreach (Behaviour b in Behaviours.ToArray())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Call(b, "LateUpdate", null);
                }
            }
            RunCoroutines(true);
            Input.EndFrame();
            ProcessDestroyQueue();
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (Behaviour b in Behaviours.ToArray())
            {
                if (b is MonoBehaviour && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                {
                    Call(b, message, arg);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_Stack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void FinishCoroutine(Coroutine co)
        {
            co.m_Done = true;
            Coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    FinishCoroutine(co);
                }
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    FinishCoroutine(co);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    FinishCoroutine(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                co.m_Frame = Time.frameCount;
                co.m_Target = current;
                if (current is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)current);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    co.m_Wait = WaitCoroutine;
                    return;
                }
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    co.m_Wait = WaitTime;
                    co.m_ResumeAt = Time.s_Time + seconds.m_Seconds;
                    return;
                }
                if (current is WaitForEndOfFrame)
                {
                    co.m_Wait = WaitEndOfFrame;
                    return;
                }
                co.m_Wait = current is AsyncOperation ? WaitOperation : WaitFrame;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed)
                {
                    FinishCoroutine(co);
                    continue;
                }
                bool ready;
                switch (co.m_Wait)
                {
                    case WaitEndOfFrame:
                        ready = endOfFrame;
                        break;
                    case WaitTime:
                        ready = !endOfFrame && co.m_Frame < Time.frameCount && Time.s_Time >= co.m_ResumeAt;
                        break;
                    case WaitCoroutine:
                        ready = !endOfFrame && ((Coroutine)co.m_Target).m_Done;
                        break;
                    case WaitOperation:
                        ready = !endOfFrame && ((AsyncOperation)co.m_Target).isDone;
                        break;
                    default:
                        ready = !endOfFrame && co.m_Frame < Time.frameCount;
                        break;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        // ---- Invoke / InvokeRepeating ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Next = Time.s_Time + delay, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                while (s_Invokes.Contains(e) && Time.s_Time >= e.Next)
                {
                    if (e.Owner.m_Destroyed)
                    {
                        s_Invokes.Remove(e);
                        break;
                    }
                    if (e.Rate < 0f)
                    {
                        s_Invokes.Remove(e);
                    }
                    else
                    {
                        e.Next = e.Rate > 0f ? e.Next + e.Rate : Time.s_Time + 1e-6;
                    }
                    MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, null);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                        continue;
                    }
                    try
                    {
                        m.Invoke(e.Owner, null);
                    }
                    catch (TargetInvocationException ex)
                    {
                        Debug.LogException(ex.InnerException ?? ex);
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null) && go.m_IsTemplate)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (var entry in s_DestroyQueue.ToArray())
            {
                if (Time.s_Time >= entry.Value)
                {
                    s_DestroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null))
            {
                DisableTree(go);
                DestroyTree(go);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null)
                {
                    parent.m_Children.Remove(go.m_Transform);
                }
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    Disable(b);
                }
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DisableTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.m_Destroyed)
                {
                    Disable(b);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DisableTree(child.m_GameObject);
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!c.m_Destroyed && !(c is Transform))
                {
                    DestroyComponent(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
            go.m_Transform.m_Destroyed = true;
            go.m_Destroyed = true;
            SceneObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb);
                    CancelInvoke(mb, null);
                }
                if (b.m_Awoken)
                {
                    Call(b, "OnDestroy", null);
                }
                Behaviours.Remove(b);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        /// <summary>Destroys every object in the scene.</summary>
        internal static void DestroyRoots()
        {
            foreach (GameObject go in SceneObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void Reset()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            MainContext.Clear();
            SynchronizationContext.SetSynchronizationContext(MainContext);
            DestroyRoots();
            SceneObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
        }
    }

    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Posted)
            {
                m_Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        /// <summary>
        /// Send runs the callback at once on whichever thread calls it. Unity's main-thread
        /// context, called from another thread, instead queues the callback and waits for the main
        /// thread to run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        internal void Clear()
        {
            lock (m_Posted)
            {
                m_Posted.Clear();
            }
        }

        /// <summary>Runs what was posted before this frame; later posts wait for the next one.</summary>
        internal void Run()
        {
            KeyValuePair<SendOrPostCallback, object>[] posted;
            lock (m_Posted)
            {
                posted = m_Posted.ToArray();
                m_Posted.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> item in posted)
            {
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
