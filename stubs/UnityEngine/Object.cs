// Stand-in for UnityEngine.Object and GameObject: Unity's null rules (a destroyed object equals null and is false),
// Instantiate (deep copy), Destroy at the end of the frame, DontDestroyOnLoad, the Find calls.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] readonly int _id = ++_nextId;
        [NonSerialized] string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation, true);

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);

        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        /// <summary>A placeholder adds children and components that the code asks for and it lacks.</summary>
        [NonSerialized] internal bool _placeholder;
        /// <summary>An asset (a prefab): in no scene, never updated, kept across loads.</summary>
        [NonSerialized] internal bool _asset;
        [NonSerialized] internal SceneManagement.Scene _scene;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every GameObject starts with a RectTransform here; in Unity a new GameObject gets a
            // plain Transform.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => _transform;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return !_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            if (_placeholder && !_destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go._components.Where(c => !c._destroyed).OfType<T>());
            foreach (Transform child in go._transform._children.ToArray()) Collect(child._gameObject, includeInactive, found);
        }
        /// <summary>
        /// Searches this object and its parents whatever their active state; Unity's
        /// GetComponentInParent without an includeInactive argument returns components only on
        /// active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                T c = t._gameObject._components.Where(x => !x._destroyed).OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// A plain string comparison, so a tag that is not defined just gives false; Unity reports
        /// an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }
}
