// A plain stand-in for the Unity engine, written for this project: objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !(Alive(a) || Alive(b)) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        // Copies the whole hierarchy; fields that point inside the original point at the copies.
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject is copied here. Unity also accepts a component, copying its object
            // and returning the copy's matching component.
            var copy = Copy(original as GameObject, map);
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object o && map.TryGetValue(o, out var mapped)) field.SetValue(component, mapped);
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            (copy as GameObject).transform.position = position;
            (copy as GameObject).transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, where Unity appends "(Clone)".
            var go = (GameObject)original.MemberwiseClone();
            go.kept = false;
            PlayerLoop.objects.Add(go);
            map[original] = go;
            go.components = original.components.Select(c =>
            {
                var copy = (Component)c.MemberwiseClone();
                if (copy is MonoBehaviour b) b.routines = new List<Routine>();
                // The copies are shallow: arrays and lists in fields stay shared with the
                // original, and references inside them are not redirected, unlike Unity's copy of
                // serialized fields.
                return (Component)(map[c] = copy);
            }).ToList();
            go.transform.children = original.transform.children.Select(t => Copy(t.gameObject, map).transform).ToList();
            return go;
        }

        // A game object goes at the end of the frame, an asset at once.
        public static void Destroy(Object obj)
        {
            // A component is only flagged here; it stays on its object and gets no OnDestroy,
            // whereas Unity removes it after the frame and calls OnDestroy.
            if (obj is GameObject go) PlayerLoop.doomed.Add(go);
            else obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// Throws InvalidCastException for a component, which Unity accepts, keeping that
        /// component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal bool kept;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Deactivation ends the coroutines of every behaviour that it deactivates.
        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent, unlike Unity.
            activeSelf = value;
            foreach (var o in PlayerLoop.objects.Where(o => !o.activeInHierarchy))
                foreach (var b in o.components.OfType<MonoBehaviour>()) b.routines.Clear();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // Sends no Awake or OnEnable, which Unity calls at once on an active object; here
            // Start on the next frame comes first.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag) => PlayerLoop.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Routine> routines = new List<Routine>();

        public void StartCoroutine(string methodName) =>
            Run(methodName, (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));

        public void StartCoroutine(IEnumerator routine) => Run(null, routine);

        public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);

        public static void print(object message) => Debug.Log(message);

        // Runs to the first yield at once.
        void Run(string name, IEnumerator body)
        {
            var routine = new Routine { name = name, body = body };
            routines.Add(routine);
            PlayerLoop.Step(this, routine);
        }
    }

    class Routine
    {
        internal string name;
        internal IEnumerator body;
        internal Func<bool> ready;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        // Keeps the world position and rotation.
        public void SetParent(Transform p)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                var local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                var scale = parent.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        /// <summary>
        /// Unity's setter uses LookRotation, which keeps the up side; FromToRotation here may leave
        /// a different roll.
        /// </summary>
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.FromToRotation(Vector3.forward, value); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
