// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): a plain world of objects that lets the game's scripts run. Not Unity; written from what src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string objectName = "";

        public string name
        {
            get => this is Component c ? c.gameObject.objectName : objectName;
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        internal static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Returns the bare name here, whereas Unity's Object.ToString adds the type in
        /// parentheses.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child, this stub keeps its root's whole hierarchy, whereas Unity accepts only
            // root GameObjects and warns for others.
            if (go != null) go.transform.root.gameObject.sceneData = Engine.dontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Engine.FindAll<T>()) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(Engine.FindAll<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, null, position, rotation);

        public static Object Instantiate(Object original, Scene scene) => Engine.Clone(original, scene.data, null, null);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal SceneData sceneData;
        [NonSerialized] internal bool active = true;
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; }

        public GameObject(string name)
        {
            objectName = name;
            transform = new Transform { go = this };
            components.Add(transform);
            Engine.Register(this);
        }

        public Scene scene => new Scene { data = transform.root.gameObject.sceneData };

        internal bool IsLive
        {
            get
            {
                SceneData data = transform.root.gameObject.sceneData;
                return !destroyed && data != null && data.loaded;
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (!value) Engine.SetTreeState(this, false);
            active = value;
            if (value) Engine.SetTreeState(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            // Only the first type named by each RequireComponent is added here. Unity also adds
            // the second and third types.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);

            Component component = Engine.CreateComponent(this, type);
            Engine.ApplySerializationDefaults(component);
            if (component is MonoBehaviour behaviour && IsLive && activeInHierarchy) Engine.Activate(behaviour);
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T found) return found;
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool CompareTag(string tagName) => tag == tagName;

        /// <summary>
        /// A tag that is not defined gives null in this stub, whereas Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tagName)
        {
            foreach (GameObject go in Engine.objects)
                if (go.tag == tagName && go.IsLive && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tagName) => FindGameObjectWithTag(tagName);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Every primitive gets a BoxCollider and a bare Renderer here. Unity gives each a
            // mesh, a MeshRenderer and a collider matching its shape.
            go.AddComponent<BoxCollider>();
            go.AddComponent<Renderer>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public bool CompareTag(string tagName) => go.CompareTag(tagName);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour && go.IsLive && go.activeInHierarchy)
                {
                    if (value) Engine.Activate(behaviour); else Engine.Deactivate(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => !destroyed && _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;
        [NonSerialized] internal Action update;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        /// <summary>Stops the coroutine if this behaviour started it; one started by another behaviour goes on.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            Engine.ApplySerializationDefaults(instance);
            return instance;
        }
    }
}
