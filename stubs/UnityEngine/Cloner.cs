// Stand-in for the Unity engine, written from the calls in src/: Instantiate copies a hierarchy the
// way a prefab copy does, through the serialized fields of each component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public fields and [SerializeField] ones whose type the serializer keeps.</summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields))
                return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
                        list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
                return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            // Delegate-typed fields count as serialized in this stub, and a clone shares the
            // original's delegate; Unity does not serialize delegate fields, so its copies do not
            // carry them over.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || typeof(Delegate).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object NewInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>A scene never holds null arrays, lists, strings or serializable class fields.</summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            // This stub stops filling defaults six levels below the component, while Unity's
            // serializer goes down to a depth of ten.
            if (depth > 6)
                return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type type = f.FieldType;
                if (type.IsValueType || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                    continue;
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : type == typeof(string) ? "" : NewInstance(type);
                    f.SetValue(target, value);
                }
                if (!(value is string) && !(value is IList))
                    FillSerializedDefaults(value, depth + 1);
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CloneValue(item, map));
                return copy;
            }
            if (type.IsValueType)
                return value;
            object clone = NewInstance(type);
            CopyFields(value, clone, map);
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CloneValue(f.GetValue(source), map));
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is GameObject go ? go : ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CreateSkeleton(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map);
            }
            if (!ReferenceEquals(parent, null))
                clone.transform.SetParent(parent, false);
            clone.name = source.name + "(Clone)";
            if (source.m_ActiveSelf)
            {
                clone.m_ActiveSelf = false;
                clone.SetActive(true);
            }
            return (T)map[original];
        }

        /// <summary>Builds the clone's objects and components, all inactive, and maps each original
        /// object to its copy.</summary>
        private static GameObject CreateSkeleton(GameObject source, Dictionary<Object, Object> map)
        {
            Type transformType = source.transform.GetType();
            GameObject clone = new GameObject(source.name, transformType == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.m_ActiveSelf = false;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.transform.CopyLayoutFrom(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component copy = (Component)NewInstance(c.GetType());
                copy.gameObject = clone;
                clone.m_Components.Add(copy);
                map[c] = copy;
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = CreateSkeleton(source.transform.GetChild(i).gameObject, map);
                child.transform.SetParent(clone.transform, false);
                child.m_ActiveSelf = source.transform.GetChild(i).gameObject.m_ActiveSelf;
            }
            return clone;
        }
    }
}
