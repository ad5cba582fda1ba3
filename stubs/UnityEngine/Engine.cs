// Stand-in for the Unity engine: the runtime a host drives (frame loop, call order, coroutines,
// Instantiate, Destroy, scenes and resources). The host (example/Player) builds the scenes and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Root objects of the loaded scenes, kept ones first as they were made.</summary>
        public static readonly List<GameObject> Roots = new List<GameObject>();
        public static string CurrentScene { get; private set; } = "";

        static int s_Suspend;
        static bool s_AssetMode;
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        // ---- host API ----

        /// <summary>Forgets every object, scene, resource and pending work, and starts the clock at 0.</summary>
        public static void Reset()
        {
            foreach (var r in Roots.ToList()) DestroyNow(r);
            Roots.Clear(); s_Scenes.Clear(); s_Resources.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Loads.Clear();
            CurrentScene = "";
            Time.Reset();
            Input.Reset();
            EventSystems.EventSystem.Reset();
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;

        /// <summary>Registers an asset under a Resources path ('/' or '\' separators).</summary>
        public static void RegisterResource(string path, Object asset) => s_Resources[Norm(path)] = asset;

        /// <summary>Builds a prefab: the objects made by build are assets that never run, cloned by Instantiate.</summary>
        public static GameObject Prefab(string path, Func<GameObject> build)
        {
            s_AssetMode = true; s_Suspend++;
            try
            {
                var root = build();
                RegisterResource(path, root);
                return root;
            }
            finally { s_AssetMode = false; s_Suspend--; }
        }

        /// <summary>Loads a scene at once: drops what is not kept, builds it, then wakes its objects.</summary>
        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out var build))
            {
                // An unregistered name gives an info message through Debug.Log in this stub,
                // whereas Unity reports a scene missing from the build settings as an error.
                Debug.Log("Scene '" + name + "' is not built in this Player.");
                return;
            }
            foreach (var r in Roots.Where(r => !r.m_KeepOnLoad).ToList()) DestroyNow(r);
            var before = new HashSet<GameObject>(Roots);
            s_Suspend++;
            try { build(); }
            finally { s_Suspend--; }
            CurrentScene = name;
            foreach (var r in Roots.Where(r => !before.Contains(r)).ToList()) Refresh(r);
        }

        /// <summary>One frame: scene loads, Start, Update, coroutines, LateUpdate, engine parts, destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (var op in s_Loads.ToList())
            {
                s_Loads.Remove(op);
                LoadScene(op.m_Scene);
                op.isDone = true;
            }
            EventSystems.EventSystem.ProcessInput();
            var live = Live().ToList();
            foreach (var b in live.OfType<MonoBehaviour>())
                if (b.m_Live && !b.m_Started)
                {
                    b.m_Started = true;
                    if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
                }
            foreach (var b in live.OfType<MonoBehaviour>()) if (b.m_Live && b.m_Started) Call(b, "Update");
            StepCoroutines();
            foreach (var b in live.OfType<MonoBehaviour>()) if (b.m_Live && b.m_Started) Call(b, "LateUpdate");
            foreach (var b in live) if (b.m_Live && !(b is MonoBehaviour)) b.EngineUpdate();
            EventSystems.EventSystem.EndFrame();
            foreach (var d in s_Destroys.Where(d => d.Value <= Time.time).ToList())
            {
                s_Destroys.Remove(d);
                if (d.Key is GameObject go) DestroyNow(go); else if (d.Key is Component c) DestroyNow(c);
            }
            Input.EndFrame();
        }

        /// <summary>Sends OnApplicationPause, OnApplicationFocus or OnApplicationQuit to every running script.</summary>
        public static void SendApplicationEvent(string method, params object[] args)
        {
            foreach (var b in Live().OfType<MonoBehaviour>().ToList()) Call(b, method, args);
        }

        /// <summary>Every enabled component on an active object, in hierarchy order.</summary>
        public static IEnumerable<Behaviour> Live()
        {
            var list = new List<Behaviour>();
            void Walk(GameObject go)
            {
                if (!go.activeInHierarchy) return;
                list.AddRange(go.m_Components.OfType<Behaviour>().Where(b => b.m_Live));
                foreach (var c in go.transform.m_Children.ToList()) Walk(c.gameObject);
            }
            foreach (var r in Roots.ToList()) Walk(r);
            return list;
        }

        // ---- objects ----

        internal static void Created(GameObject go)
        {
            if (s_AssetMode) go.m_IsAsset = true;
            else Roots.Add(go);
        }

        internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !Roots.Contains(go)) Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => Roots.Remove(go);

        internal static void ComponentAdded(Component c)
        {
            if (!c.gameObject.m_IsAsset && s_Suspend == 0) Refresh(c.gameObject);
        }

        /// <summary>Applies a change of active state, enabled state or parent, then calls Awake, OnEnable and OnDisable as due.</summary>
        internal static void ChangeLife(GameObject go, Action change)
        {
            change();
            if (!go.m_IsAsset && s_Suspend == 0) Refresh(go);
        }

        static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var b in go.m_Components.OfType<Behaviour>().ToList())
            {
                if (b.m_Destroyed) continue;
                if (active && !b.m_Awoken)
                {
                    b.m_Awoken = true;
                    if (b is MonoBehaviour) Call(b, "Awake");
                }
                bool live = active && b.enabled && b.m_Awoken && !b.m_Destroyed && go.activeInHierarchy;
                if (live && !b.m_Live)
                {
                    b.m_Live = true;
                    if (b is MonoBehaviour) Call(b, "OnEnable"); else b.EngineEnable();
                }
                else if (!live && b.m_Live)
                {
                    b.m_Live = false;
                    if (b is MonoBehaviour) Call(b, "OnDisable");
                }
            }
            foreach (var c in go.transform.m_Children.ToList()) Refresh(c.gameObject);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_KeepOnLoad = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.transform.m_Children.ToList()) DestroyNow(c.gameObject);
            foreach (var c in go.m_Components.ToList()) DestroyNow(c);
            go.m_Destroyed = true;
            var parent = go.transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.transform);
            else Roots.Remove(go);
        }

        static void DestroyNow(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                if (b.m_Live) { b.m_Live = false; if (b is MonoBehaviour) Call(b, "OnDisable"); }
                if (b.m_Awoken && b is MonoBehaviour) Call(b, "OnDestroy");
            }
            c.m_Destroyed = true;
            if (c is MonoBehaviour m) StopCoroutines(m);
            if (!(c is Transform)) c.gameObject.m_Components.Remove(c);
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = Roots.FirstOrDefault(r => r.name == parts[0] && r.activeInHierarchy);
                var t = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            GameObject Walk(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return null;
                if (t.name == name) return t.gameObject;
                foreach (var c in t.m_Children.ToList()) { var f = Walk(c); if (f != null) return f; }
                return null;
            }
            foreach (var r in Roots.ToList()) { var f = Walk(r.transform); if (f != null) return f; }
            return null;
        }

        // ---- Instantiate ----

        /// <summary>Clones the object's hierarchy: fresh components, their serialized fields copied,
        /// references inside the hierarchy pointed at the clones; then the clone wakes.</summary>
        internal static Object Instantiate(Object original)
        {
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceComparer.Instance);
            bool assetMode = s_AssetMode;
            s_AssetMode = false; s_Suspend++;
            GameObject root;
            try
            {
                root = CloneObject(srcGo, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            finally { s_AssetMode = assetMode; s_Suspend--; }
            root.name = srcGo.name + "(Clone)";
            if (s_Suspend == 0) Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_Active = src.m_Active;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                Roots.Remove(go);
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            foreach (var c in src.m_Components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.m_Children) CloneObject(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (CloneValue(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
                }
        }

        internal static bool CloneValue(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object u) { if (map.TryGetValue(u, out var m)) result = m; return true; }
            if (v is Events.UnityEventBase e) { result = e.Clone(map); return true; }
            var type = v.GetType();
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { CloneValue(arr.GetValue(i), map, out var x); copy.SetValue(x, i); }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) { CloneValue(item, map, out var x); list.Add(x); }
                result = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(v, result, map);
                return true;
            }
            return false;
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }

        // ---- scripts' methods ----

        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            var key = type.FullName + "." + name + "/" + parameters;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                return s_Methods[key] = found;
            }
        }

        /// <summary>Calls a script's message method if it has one; an exception is logged, as the engine does.</summary>
        internal static object Call(Component target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == (object)owner)) c.m_Done = true;
        }

        static void StepCoroutines()
        {
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.m_Done) continue;
                // Deactivation is noticed only at this step, so a coroutine whose object is
                // deactivated and reactivated between two frames keeps running in this stub, while
                // Unity stops an object's coroutines as soon as it is deactivated.
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                // Any yielded value other than null, WaitForSeconds, a Coroutine or an
                // AsyncOperation resumes at the next frame's coroutine step here; in Unity,
                // WaitForEndOfFrame resumes at the end of the same frame and WaitForFixedUpdate
                // after the next physics step.
                bool ready = co.m_Wait == null ? true
                    : co.m_Wait is WaitForSeconds ? Time.time >= co.m_Until
                    : co.m_Wait is Coroutine child ? child.m_Done
                    : co.m_Wait is AsyncOperation op ? op.isDone
                    : true;
                if (ready) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void Advance(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
                return;
            }
        }

        // ---- scenes and resources ----

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation { m_Scene = name };
            s_Loads.Add(op);
            return op;
        }

        static string Norm(string path) => path.Replace('\\', '/');

        internal static Object Resource(string path) => s_Resources.TryGetValue(Norm(path), out var o) ? o : null;
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Resource(path);
        public static T Load<T>(string path) where T : Object
        {
            var o = Engine.Resource(path);
            if (o is T t) return t;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Never read in this stub: the scene loads and isDone turns true even when this is false,
        /// whereas Unity holds the load before activation and keeps isDone false until this is set
        /// back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built at the start of the next frame; the operation is then done.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);
        /// <summary>
        /// Builds and wakes the scene at once in this stub, unlike Unity, which finishes a
        /// LoadScene call in the next frame, so the old scene's objects still run for the rest of
        /// the current one.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.Networking
{
    // QuestionBase imports this namespace but calls nothing in it.
    static class Unused { }
}
