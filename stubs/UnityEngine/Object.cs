/*
 * Stand-in for the Unity engine (not Unity itself): objects, GameObjects, components and the
 * transform tree. A destroyed object compares equal to null, as in Unity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = "";
        internal bool _destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._destroyed;
            bool bNull = ReferenceEquals(b, null) || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            // Destruction takes effect at once here, unlike Unity, which delays Destroy until
            // after the current frame's update loop.
            obj._destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform._children.ToArray())
                    Destroy(child.gameObject);
                foreach (Component c in go._components.ToArray())
                    Destroy(c);
                go.transform.parent = null;
            }
            else if (obj is Component c)
            {
                c.gameObject._components.Remove(c);
                if (c is MonoBehaviour mb)
                {
                    MonoBehaviour._live.Remove(mb);
                    mb.Invoke("OnDestroy");
                }
            }
        }

        /// <summary>
        /// This is identical to Destroy, which here is already immediate.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Destroy(obj);

        /// <summary>A copy of a GameObject (its name and active state), under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy._active = ((GameObject)(Object)original)._active;
            copy.transform.parent = parent;
            return (T)(Object)copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// OnEnable and OnDisable are not called here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => _components.Find(c => c is T) as T;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            _components.Add(c);
            if (c is MonoBehaviour mb)
                MonoBehaviour._live.Add(mb);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> _live = new List<MonoBehaviour>();
        internal bool _started;

        internal void Invoke(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        public Transform Find(string childName) => _children.Find(c => c.gameObject.name == childName);
    }
}
