// The engine stand-in's core: the live objects, the MonoBehaviour life cycle, frames of a fixed step, coroutines,
// Invoke, Destroy at the end of the frame and scene loading through the host's scene builder. The host and the tests
// drive it through this class; the game only sees UnityEngine's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>Seconds one frame lasts.</summary>
        public static float FrameTime = 1f / 30f;
        /// <summary>Where every log line goes (Debug.Log and the stand-ins' own lines).</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Builds the named scene's objects; false when the host has no such scene.</summary>
        public static Func<string, bool> SceneBuilder = name => false;
        /// <summary>Called by Application.Quit.</summary>
        public static Action QuitHandler = () => { };
        /// <summary>Stand-ins that must run every frame (tweens, web requests) register here.</summary>
        public static event Action FrameUpdate;
        /// <summary>Clears the stand-ins' static state on Reset.</summary>
        public static event Action Resetting;

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _routines = new List<Coroutine>();
        static readonly List<InvokeCall> _invokes = new List<InvokeCall>();
        static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, bool async)> _loads = new List<(string, LoadSceneMode, AsyncOperation, bool)>();
        static readonly List<(string name, AsyncOperation op)> _unloads = new List<(string, AsyncOperation)>();
        internal static readonly List<Scene> _scenes = new List<Scene>();
        internal static Scene _activeScene;
        internal static readonly Scene _keptScene = new Scene(-1, "DontDestroyOnLoad");
        static int _nextScene;
        static int _building;
        static readonly List<Behaviour> _toWake = new List<Behaviour>();
        static readonly List<Component> _toFill = new List<Component>();

        public static bool IsQuitting { get; private set; }

        /// <summary>Destroys every object and clears the frame counters, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) DestroyNow(go);
            _objects.Clear(); _behaviours.Clear(); _routines.Clear(); _invokes.Clear(); _destroys.Clear();
            _loads.Clear(); _unloads.Clear(); _scenes.Clear(); _toWake.Clear(); _toFill.Clear(); _building = 0;
            _activeScene = default; IsQuitting = false;
            Time.Reset();
            Resetting?.Invoke();
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
            go._scene = _activeScene;
        }

        public static IEnumerable<GameObject> LiveObjects() => _objects.Where(g => !g._destroyed && !g._asset).ToArray();
        public static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g._transform._parent == null);

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindGameObject(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[0]) continue;
                if (path.StartsWith("/") && go._transform._parent != null) continue;
                Transform t = go._transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t._children.FirstOrDefault(c => c.name == parts[i] && c._gameObject.activeInHierarchy);
                if (t != null) return t._gameObject;
            }
            return null;
        }

        /// <summary>Makes an object that stands for a prefab: in no scene, never updated, kept across loads.</summary>
        public static GameObject Asset(string name)
        {
            _building++;
            var go = new GameObject(name) { _asset = true, _placeholder = true };
            _building--;
            return go;
        }

        /// <summary>Lets the object stand for a scene object: missing children and components are added blank.</summary>
        public static void MakePlaceholder(GameObject go) => go._placeholder = true;

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go._transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            if (_building > 0) _toFill.Add(c);
            else Placeholders.Fill(c, go._placeholder);
            Attach(c);
            return c;
        }

        internal static void _toFillRemove(Component c) => _toFill.Remove(c);

        /// <summary>Registers a component that is already on its object for the life cycle.</summary>
        internal static void Attach(Component c)
        {
            GameObject go = c._gameObject;
            if (c is MonoBehaviour mb) _behaviours.Add(mb);
            if (c is Behaviour b)
            {
                if (_building > 0 || go._asset) _toWake.Add(b);
                else if (go.activeInHierarchy) Wake(b);
            }
        }

        /// <summary>Objects made between BeginBuild and EndBuild wake together at EndBuild, as a scene's do.</summary>
        public static void BeginBuild() => _building++;
        public static void EndBuild()
        {
            // What a scene's script left unset gets its placeholders only now, after the scene set what it holds.
            while (_building == 1 && _toFill.Count > 0)
            {
                Component c = _toFill[0];
                _toFill.RemoveAt(0);
                if (!c._destroyed) Placeholders.Fill(c, c._gameObject._placeholder);
            }
            if (--_building > 0) return;
            Behaviour[] wake = _toWake.ToArray();
            _toWake.Clear();
            foreach (Behaviour b in wake)
            {
                if (b._gameObject._asset) { _toWake.Add(b); continue; }
                if (!b._destroyed && b._gameObject.activeInHierarchy) Wake(b);
            }
        }

        static void Wake(Behaviour b)
        {
            if (!b._awoken)
            {
                b._awoken = true;
                CallMessage(b, "Awake");
            }
            if (b._enabled && !b._onEnabled && !b._destroyed && b._gameObject.activeInHierarchy)
            {
                b._onEnabled = true;
                CallMessage(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (!b._onEnabled) return;
            b._onEnabled = false;
            CallMessage(b, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go._asset || _building > 0 && active) return;
            foreach (Behaviour b in Subtree(go).Where(g => active ? g.activeInHierarchy : !g.activeInHierarchy)
                         .SelectMany(g => g._components.OfType<Behaviour>()).ToArray())
            {
                if (b._destroyed) continue;
                if (active) Wake(b);
                else
                {
                    Sleep(b);
                    if (b is MonoBehaviour mb) StopCoroutines(mb, r => true);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._destroyed || b._gameObject == null || b._gameObject._asset || !b._gameObject.activeInHierarchy) return;
            if (b._enabled) Wake(b); else Sleep(b);
        }

        internal static void Reparented(GameObject go)
        {
            Transform p = go._transform._parent;
            if (p != null && !p._gameObject._asset && go._asset)
                foreach (GameObject g in Subtree(go)) g._asset = false;
            if (p != null) foreach (GameObject g in Subtree(go)) g._scene = p._gameObject._scene;
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go._transform._children.ToArray())
                foreach (GameObject g in Subtree(c._gameObject)) yield return g;
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go == null) return;
            Transform root = go._transform.root;
            foreach (GameObject g in Subtree(root._gameObject)) g._scene = _keptScene;
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            _destroys.Add((obj, Time.time + t));
        }

        public static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform c in go._transform._children.ToArray()) DestroyNow(c._gameObject);
                foreach (Component c in go._components.ToArray()) if (c is Behaviour b) Sleep(b);
                foreach (Component c in go._components.ToArray()) DestroyComponent(c);
                go._destroyed = true;
                go._transform._parent?._children.Remove(go._transform);
                _objects.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr._gameObject);
            else if (obj is Component comp)
            {
                if (comp is Behaviour b) Sleep(b);
                DestroyComponent(comp);
                comp._gameObject?._components.Remove(comp);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is Behaviour b && b._awoken) CallMessage(b, "OnDestroy");
            c._destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, r => true);
                _invokes.RemoveAll(i => i.Owner == (object)mb);
                _behaviours.Remove(mb);
            }
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return _methods[(type, name)] = list.ToArray();
        }

        /// <summary>Calls the named method (public or not) with these arguments, as Unity's messages do; an exception is logged.</summary>
        public static object CallMessage(object target, string name, params object[] args)
        {
            MethodInfo m = Methods(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length)
                           ?? Methods(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (name == "Start" && r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
                return r;
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
            return null;
        }

        public static void LogException(Exception ex)
        {
            Output("[Exception] " + ex.GetType().Name + ": " + ex.Message);
            Output(string.Join("\n", ex.StackTrace?.Split('\n').Take(8) ?? Array.Empty<string>()));
        }

        // ---------------------------------------------------------------- coroutines and invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var r = new Coroutine { Owner = owner, MethodName = methodName };
            if (routine == null) { r.Done = true; return r; }
            r.Stack.Push(routine);
            if (owner._destroyed || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                r.Done = true;
                return r;
            }
            _routines.Add(r);
            Advance(r);
            return r;
        }

        static void Advance(Coroutine r)
        {
            while (!r.Done)
            {
                if (r.Stack.Count == 0) { Finish(r); return; }
                IEnumerator top = r.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { LogException(ex); Finish(r); return; }
                if (!more) { r.Stack.Pop(); continue; }
                object y = top.Current;
                r.Wait = y;
                switch (y)
                {
                    case null: r.ResumeFrame = Time.frameCount + 1; return;
                    case WaitForSeconds w: r.ResumeTime = Time.time + w._seconds; return;
                    case Coroutine c: if (c.Done) continue; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    case IEnumerator nested: r.Stack.Push(nested); r.Wait = null; continue;
                    default: r.ResumeFrame = Time.frameCount + 1; return;
                }
            }
        }

        static void Finish(Coroutine r)
        {
            r.Done = true;
            _routines.Remove(r);
        }

        static bool Ready(Coroutine r) => r.Wait switch
        {
            WaitForSeconds _ => Time.time >= r.ResumeTime - 1e-5f,
            Coroutine c => c.Done,
            AsyncOperation op => op.isDone,
            _ => Time.frameCount >= r.ResumeFrame,
        };

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine r in _routines.Where(x => x.Owner == (object)owner && which(x)).ToArray()) Finish(r);
        }

        class InvokeCall { public MonoBehaviour Owner; public string Method; public float Time; }

        internal static void Invoke(MonoBehaviour owner, string method, float time) =>
            _invokes.Add(new InvokeCall { Owner = owner, Method = method, Time = Time.time + time });

        // ---------------------------------------------------------------- frames

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, the stand-ins' updates, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            // Step never sends FixedUpdate, unlike Unity, which calls it on its own fixed
            // timestep.
            Time.Advance(FrameTime);
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (b._destroyed || b._started || !b._awoken || !b.isActiveAndEnabled) continue;
                b._started = true;
                CallMessage(b, "Start");
            }
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b._destroyed && b._started && b.isActiveAndEnabled) CallMessage(b, "Update");
            foreach (Coroutine r in _routines.ToArray())
                if (!r.Done && Ready(r)) Advance(r);
            foreach (InvokeCall i in _invokes.Where(x => Time.time >= x.Time - 1e-5f).ToArray())
            {
                _invokes.Remove(i);
                if (!i.Owner._destroyed) CallMessage(i.Owner, i.Method);
            }
            FrameUpdate?.Invoke();
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b._destroyed && b._started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
            foreach (var d in _destroys.Where(x => Time.time >= x.time - 1e-5f).ToArray())
            {
                _destroys.Remove(d);
                DestroyNow(d.obj);
            }
            ProcessScenes();
        }

        /// <summary>Runs frames for this many seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !IsQuitting; i++) Step();
        }

        /// <summary>Sends OnApplicationPause or OnApplicationQuit to every live script.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b._destroyed && b._gameObject.activeInHierarchy) CallMessage(b, message, args);
        }

        internal static void Quit()
        {
            if (IsQuitting) return;
            // Quit itself sends only OnApplicationQuit, while Unity goes on to send OnDisable and
            // OnDestroy to the scripts as it quits.
            Broadcast("OnApplicationQuit");
            IsQuitting = true;
            QuitHandler();
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool async)
        {
            var op = new AsyncOperation();
            _loads.Add((name, mode, op, async));
            return op;
        }

        internal static AsyncOperation QueueUnload(string name)
        {
            var op = new AsyncOperation();
            _unloads.Add((name, op));
            return op;
        }

        static void ProcessScenes()
        {
            foreach (var u in _unloads.ToArray())
            {
                _unloads.Remove(u);
                Scene s = _scenes.FirstOrDefault(x => x.name == u.name);
                if (s.IsValid())
                {
                    foreach (GameObject go in LiveObjects().Where(g => g._scene == s && g._transform._parent == null)) DestroyNow(go);
                    _scenes.Remove(s);
                    if (_activeScene == s) _activeScene = _scenes.FirstOrDefault();
                }
                u.op.Finish();
            }
            foreach (var l in _loads.ToArray())
            {
                // An async load reads its scene over a few frames (progress up to 0.9), then activates.
                if (l.async && l.op._progress < 0.9f) { l.op._progress = Math.Min(0.9f, l.op._progress + 0.3f); continue; }
                if (!l.op.allowSceneActivation) continue;
                _loads.Remove(l);
                LoadNow(l.name, l.mode);
                l.op.Finish();
            }
        }

        /// <summary>Loads a scene at once: a single load first destroys every object not kept by DontDestroyOnLoad.</summary>
        public static void LoadNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in LiveObjects().Where(g => g._scene != _keptScene && g._transform._parent == null)) DestroyNow(go);
                _scenes.Clear();
            }
            var scene = new Scene(++_nextScene, name);
            _scenes.Add(scene);
            Scene previous = _activeScene;
            _activeScene = scene;
            BeginBuild();
            bool known;
            try { known = SceneBuilder(name); }
            finally { EndBuild(); }
            if (!known) Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            if (mode == LoadSceneMode.Additive && previous.IsValid()) _activeScene = previous;
        }
    }

    /// <summary>Puts blank stand-ins where a scene would hold objects and assets that the code needs.</summary>
    public static class Placeholders
    {
        /// <summary>How many entries a placeholder list or array gets.</summary>
        public static int ListCount = 10;
        /// <summary>Fields whose GameObject is a prefab (an asset outside the scene), not a scene object.</summary>
        public static Func<FieldInfo, bool> IsPrefabField = f => false;
        /// <summary>Fields that a scene leaves empty (the code fills them itself): they get no placeholder.</summary>
        public static Func<FieldInfo, bool> IsUnsetField = f => false;
        static int _depth;

        internal static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name) { _placeholder = true, _asset = parent._gameObject._asset };
            go._scene = parent._gameObject._scene;
            go._transform._parent = parent;
            parent._children.Add(go._transform);
            return go._transform;
        }

        static bool IsGameType(Type t) => t.Assembly != typeof(Placeholders).Assembly;

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && IsGameType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        /// <summary>Unity's serializer leaves no string, list or serializable class null; a placeholder's unset
        /// references get blank objects, components and assets named after the field.</summary>
        /// <summary>Fills a script's unset fields now (a scene does so when it is built).</summary>
        public static void Fill(Component c)
        {
            Engine._toFillRemove(c);
            Fill(c, c.gameObject._placeholder);
        }

        internal static void Fill(Component c, bool placeholders)
        {
            if (!IsGameType(c.GetType()) || _depth > 3) return;
            _depth++;
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    if (f.GetValue(c) != null || placeholders && IsUnsetField(f)) continue;
                    object v = Blank(c, f, f.FieldType, f.Name, placeholders);
                    if (v != null) f.SetValue(c, v);
                }
            }
            finally { _depth--; }
        }

        static object Blank(Component owner, FieldInfo f, Type type, string name, bool placeholders)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // A placeholder's list or array of objects gets ListCount blank entries named
                // after the field plus an index, such as name0 to name9 for the default 10, while
                // Unity leaves an unassigned list empty.
                int n = placeholders && typeof(Object).IsAssignableFrom(e) ? ListCount : 0;
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                for (int i = 0; i < n; i++) list.Add(Blank(owner, f, e, name + i, true));
                if (!type.IsArray) return list;
                Array a = Array.CreateInstance(e, n);
                list.CopyTo(a, 0);
                return a;
            }
            if (!typeof(Object).IsAssignableFrom(type))
                return type.IsClass && type.IsSerializable && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            // Unity leaves an unassigned object reference null, while a placeholder's reference
            // gets a new child object, a blank prefab asset for a prefab field, or a blank asset,
            // each named after the field.
            if (!placeholders || type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = IsPrefabField(f) ? Engine.Asset(name) : Child(owner.transform, name)._gameObject;
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
