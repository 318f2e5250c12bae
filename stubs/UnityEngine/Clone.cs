// Stands in for the Unity engine: Object.Instantiate. A clone gets fresh component instances
// (field initializers run), then the serialized fields copied the way Unity serializes them,
// with references into the cloned hierarchy pointed at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityStandIn;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Instantiating an object that is neither a GameObject nor a Component, such as a
            // ScriptableObject or a Material, throws in this stub, whereas Unity clones it.
            if (source == null)
            {
                throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            }
            Engine.BeginDefer();
            try
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                GameObject clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyComponent(c, (Component)pair.Value, map);
                    }
                }
                Transform t = clone.transform;
                // With a parent, any given position and rotation are ignored here, and the clone
                // keeps the source's local pose under that parent; Unity's overload that takes a
                // position, a rotation and a parent places the clone at that world position and
                // rotation instead.
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t.position = position ?? source.transform.position;
                    t.rotation = rotation ?? source.transform.rotation;
                    t.localScale = position.HasValue ? t.localScale : source.transform.lossyScale;
                }
                clone.RefreshTree();
                return (T)map[original];
            }
            finally
            {
                Engine.EndDefer();
            }
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.selfActive = source.selfActive;
            if (source.transform is RectTransform)
            {
                clone.SetTransform(new RectTransform());
            }
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            // Of a RectTransform's layout, only sizeDelta (with the local pose set above) is
            // carried over in this stub, whereas Unity copies the whole RectTransform, anchors and
            // pivot included.
            if (source.transform is RectTransform r)
            {
                ((RectTransform)clone.transform).sizeDelta = r.sizeDelta;
            }
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.Attach(copy);
                    map[c] = copy;
                }
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = CloneTree(source.transform.GetChild(i).gameObject, map);
                child.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Behaviour b)
            {
                ((Behaviour)copy).SetEnabledQuietly(b.enabled);
            }
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    Type ft = f.FieldType;
                    // Engine components keep their state; run-time listeners and the like stay fresh.
                    bool copied = engine
                        ? !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))
                        : Serialized(f);
                    if (copied)
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(source), map, 0));
                    }
                }
            }
        }

        // What Unity serializes: public or [SerializeField] fields of serializable types.
        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsLiteral
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && SerializableType(f.FieldType, false);
        }

        static bool SerializableType(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return !element && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), true);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return !element && SerializableType(t.GetGenericArguments()[0], true);
            }
            if (t.Namespace == "UnityEngine")
            {
                return t.IsValueType;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object clone) ? clone : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Namespace == "UnityEngine")
            {
                return value;
            }
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            if (depth > 10)
            {
                return null;
            }
            // A [Serializable] class or struct: its serialized fields, one level deeper.
            object result = t.IsValueType ? value
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(Fields))
                {
                    if (Serialized(f))
                    {
                        f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
            }
            return result;
        }
    }
}
