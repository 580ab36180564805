// Stand-in for the Unity engine (UnityEngine), which cannot be had here: objects, components and
// behaviours, with Unity's fake null, end-of-frame Destroy and Instantiate-by-cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
        internal bool isDestroyed;
        internal bool dontDestroyOnLoad;

        static bool IsNull(Object o) => o is null || o.isDestroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Host.Clone(source, position, rotation);
            if (original is GameObject) return clone as T;
            return clone.components[source.components.IndexOf(original as Component)] as T;
        }

        public static void Destroy(Object obj)
        {
            if (obj) Host.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go) go.dontDestroyOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isPrefab;
        public Transform transform;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!prefab) Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was == activeInHierarchy) return;
            foreach (GameObject go in Hierarchy())
            {
                if (go != this && !go.active) continue;
                foreach (MonoBehaviour b in go.Behaviours())
                {
                    // Deactivating only stops coroutines here, whereas Unity also calls OnDisable
                    // on each enabled behaviour that goes inactive.
                    if (value) Host.Enable(b);
                    else b.StopAllCoroutines();
                }
            }
        }

        internal List<GameObject> Hierarchy()
        {
            List<GameObject> all = new List<GameObject> { this };
            foreach (Transform child in transform.children) all.AddRange(child.gameObject.Hierarchy());
            return all;
        }

        internal List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in components) if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t && !c.isDestroyed) return t;
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.isDestroyed) list.Add(t);
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (!isPrefab && activeInHierarchy && c is MonoBehaviour b) Host.Enable(b);
            return c;
        }

        public void SendMessage(string methodName)
        {
            // A method that no behaviour has is skipped silently here, whereas Unity's SendMessage
            // logs an error when nothing receives it.
            foreach (MonoBehaviour b in Behaviours()) Host.Call(b, methodName);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            // A tag that is not defined gives an empty result in this stub, unlike Unity, which
            // throws.
            foreach (GameObject go in Host.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set { go = value; name = value.name; } }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() where T : class => go.GetComponent<T>();
        public T[] GetComponents<T>() where T : class => go.GetComponents<T>();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        /// <summary>
        /// Positions are world positions and do not follow a parent; in Unity, moving a parent
        /// moves its children with it.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 eulerAngles { get => rotation.euler; set => rotation = Quaternion.Euler(value); }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled is a plain field write here, whereas Unity calls OnEnable or OnDisable
        /// when it changes on an active object.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal int guiDepth;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines) if (c.owner == this) c.done = true;
        }
        public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, due = Time.time + time, repeat = -1f });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
