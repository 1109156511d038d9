// Stand-in for the Unity engine: the base object with Unity's fake null, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;

        /// <summary>A destroyed object equals null and is false, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// A null original reaches MemberwiseClone and throws NullReferenceException here, while
        /// Unity throws ArgumentException saying the object to instantiate is null.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
                return Clone(go);
            if (original is Component c)
                return Clone(c.gameObject).GetComponent(c.GetType());
            Object copy = (Object)original.MemberwiseClone();
            copy.id = ++nextId;
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        /// <summary>Copies a tree with its components; references into the tree point at the copy.</summary>
        static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            World.deferAwake++;
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is MonoBehaviour && pair.Value.GetType().Assembly != typeof(Object).Assembly)
                {
                    foreach (FieldInfo f in SerializedFields(pair.Value.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                }
            }
            World.deferAwake--;
            World.Wake();
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.activeSelf = original.activeSelf;
            Transform from = original.transform, to = copy.transform;
            map[original] = copy;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (parent != null)
                to.SetParent(parent, false);
            foreach (Component c in original.components)
            {
                if (c is Transform)
                    continue;
                Component n;
                if (c.GetType().Assembly == typeof(Object).Assembly)
                {
                    n = (Component)c.MemberwiseClone();
                    n.id = ++nextId;
                    n.awoken = n.started = false;
                    n.CopyState();
                }
                else
                    n = (Component)Activator.CreateInstance(c.GetType());
                map[c] = n;
                copy.Attach(n);
            }
            foreach (Transform child in from.children)
                CopyTree(child.gameObject, to, map);
            return copy;
        }

        /// <summary>The fields Unity's serializer keeps: public ones of a serializable type.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Only public fields are taken here, while Unity also serializes non-public fields
            // marked SerializeField; in a clone made here such fields keep the fresh instance's
            // default instead of the original's value.
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly
                        && (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray
                            || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                            || (ft.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft))))
                        yield return f;
                }
            }
        }

        internal static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object o in list)
                    copy.Add(Remap(o, map));
                return copy;
            }
            if (type.IsClass && !(value is Object) && type.IsSerializable && !(value is string) && !(value is IEnumerable))
            {
                object copy = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj)
                World.pendingDestroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = target is GameObject g ? g.transform : (target as Component)?.transform;
            if (t != null)
                t.root.gameObject.sceneRef = World.dontDestroyScene;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in World.LiveObjects())
            {
                Component c = go.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity's attribute keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
