// Stand-in for Unity's UnityEngine.Object: the base of everything the engine owns. A destroyed
// object compares equal to null (==, != and the implicit bool), Instantiate deep-copies a
// GameObject hierarchy, Destroy is carried out at the end of the frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        internal int m_InstanceID = NewId();
        internal bool m_Destroyed;
        string m_Name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal static int NewId()
        {
            return System.Threading.Interlocked.Increment(ref s_NextId);
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? "";
        }

        static bool IsNullLike(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        static bool CompareObjects(Object a, Object b)
        {
            bool aNull = IsNullLike(a);
            bool bNull = IsNullLike(b);
            if (aNull && bNull)
            {
                return true;
            }
            if (aNull || bNull)
            {
                return false;
            }
            return ReferenceEquals(a, b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
            {
                return false;
            }
            return CompareObjects(this, o);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullLike(exists);
        }

        public override string ToString()
        {
            return GetName() + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false);
        }

        /// <summary>Destroys the object at the end of the current (or next) frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, 0f);
        }

        /// <summary>Nothing loads another scene here, so every object is kept already.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();

        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>Instantiate: copies a hierarchy, its components and their serialized fields.</summary>
    static class Cloner
    {
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static object ShallowCopy(object value)
        {
            return s_MemberwiseClone.Invoke(value, null);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if (ReferenceEquals(source, null))
            {
                Object copy = (Object)ShallowCopy(original);
                copy.m_InstanceID = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var created = new List<GameObject>();
            GameObject root = CloneTree(source, null, map, pairs, created);
            root.name = source.name + "(Clone)";

            foreach (var pair in pairs)
            {
                Serialization.CopyFields(pair.Key, pair.Value, map);
                Behaviour sb = pair.Key as Behaviour;
                if (sb != null)
                {
                    ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
                }
            }
            foreach (var pair in pairs)
            {
                Serialization.AfterDeserialize(pair.Value);
            }
            foreach (GameObject go in created)
            {
                go.m_IsTemplate = false;
                Engine.Register(go);
            }
            foreach (var pair in pairs)
            {
                Behaviour b = pair.Value as Behaviour;
                if (b != null)
                {
                    Engine.Behaviours.Add(b);
                }
            }
            if (parent != null)
            {
                root.m_Transform.SetParent(parent, worldPositionStays);
            }
            else
            {
                Engine.RefreshActive(root);
            }

            object result;
            map.TryGetValue(original, out result);
            return (Object)result;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs, List<GameObject> created)
        {
            GameObject go = GameObject.CreateDetached(src.name);
            created.Add(go);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            if (src.m_Transform is RectTransform)
            {
                Engine.ReplaceTransform(go);
            }
            src.m_Transform.CopyTo(go.m_Transform);
            map[src.m_Transform] = go.m_Transform;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed || c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.m_Transform.m_Children.ToArray())
            {
                if (!child.m_GameObject.m_Destroyed)
                {
                    CloneTree(child.m_GameObject, go.m_Transform, map, pairs, created);
                }
            }
            return go;
        }
    }
}
