// Stand-in for Unity's serialization rules (SerializeField, ISerializationCallbackReceiver) as used by
// Instantiate and prefab loading: public fields and [SerializeField] private fields of serializable
// types are what a copy carries; references inside the copied hierarchy are remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>The fields Unity would serialize on this type (public or [SerializeField]).</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                FieldInfo[] result;
                if (s_Fields.TryGetValue(type, out result))
                {
                    return result;
                }
                var list = new List<FieldInfo>();
                for (Type k = type; k != null && !IsEngineBase(k); k = k.BaseType)
                {
                    foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                        {
                            continue;
                        }
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                        {
                            continue;
                        }
                        if (!IsSerializableType(f.FieldType))
                        {
                            continue;
                        }
                        list.Add(f);
                    }
                }
                result = list.ToArray();
                s_Fields[type] = result;
                return result;
            }
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElementType(t.GetGenericArguments()[0]);
            }
            return IsElementType(t);
        }

        static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            return t.IsSerializable;
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Events.UnityEventBase)
            {
                // Unlike Unity's copy, which carries the serialized persistent listeners over to
                // the new event, this stub gives the copy a fresh event built through its
                // non-public or public parameterless constructor, so listeners set up in the
                // source are not carried over.
                return Activator.CreateInstance(value.GetType(), true);
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList && t.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (depth > 10)
            {
                return null;
            }
            // The shallow copy means fields of a nested value that are not serialized keep the
            // source's values in the clone, whereas Unity's deserialization leaves them at their
            // initial values.
            object clone = Cloner.ShallowCopy(value);
            foreach (FieldInfo f in Fields(t))
            {
                f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
            }
            return clone;
        }

        /// <summary>Runs ISerializationCallbackReceiver.OnAfterDeserialize, logging what it throws.</summary>
        internal static void AfterDeserialize(object target)
        {
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver == null)
            {
                return;
            }
            try
            {
                receiver.OnAfterDeserialize();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
