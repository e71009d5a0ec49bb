// Stand-in for Unity's UnityEngine.GameObject: a named object in the scene holding a Transform and
// components; AddComponent runs Awake/OnEnable, SetActive sends OnEnable/OnDisable, Find looks up
// active objects by name or "a/b/c" path, SendMessage calls a method by name on its scripts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;
        internal bool m_InScene;

        public GameObject(string name)
        {
            Init(name);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        GameObject(bool detached)
        {
        }

        /// <summary>An object outside the scene (prefab template or a clone being built).</summary>
        internal static GameObject CreateDetached(string name)
        {
            GameObject go = new GameObject(true);
            go.Init(name);
            go.m_IsTemplate = true;
            return go;
        }

        void Init(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_InScene || !m_ActiveSelf)
                {
                    return false;
                }
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        /// <summary>activeSelf here and on every parent, whether or not the object is in the scene.</summary>
        internal bool ActiveInOwnTree
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Components of this object and its descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.ActiveInOwnTree)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.m_GameObject, includeInactive, result);
            }
        }

        /// <summary>
        /// Finds an active object in the scene: a plain name anywhere in the hierarchy, or a path
        /// "a/b/c" from a root object (a leading '/' is allowed).
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in Engine.SceneObjects.ToArray())
                {
                    if (go.name == name && go.activeInHierarchy)
                    {
                        return go;
                    }
                }
                return null;
            }
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            foreach (GameObject root in Engine.SceneObjects.ToArray())
            {
                if (root.m_Transform.m_Parent != null || root.name != parts[0] || !root.activeInHierarchy)
                {
                    continue;
                }
                Transform current = root.m_Transform;
                for (int i = 1; i < parts.Length && current != null; i++)
                {
                    Transform next = null;
                    foreach (Transform child in current.m_Children)
                    {
                        if (child.m_GameObject.name == parts[i] && child.m_GameObject.activeInHierarchy)
                        {
                            next = child;
                            break;
                        }
                    }
                    current = next;
                }
                if (current != null)
                {
                    return current.m_GameObject;
                }
            }
            return null;
        }

        /// <summary>Calls methodName (any visibility, no argument or one) on every script of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour))
                {
                    continue;
                }
                MethodInfo method = FindMessageMethod(c.GetType(), methodName, value);
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                try
                {
                    method.Invoke(c, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        static MethodInfo FindMessageMethod(Type type, string methodName, object value)
        {
            for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != methodName || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                    {
                        return m;
                    }
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
