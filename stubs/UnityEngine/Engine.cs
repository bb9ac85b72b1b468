// Stand-in for the Unity engine (not Unity's code): the host-driven frame loop, scene loading,
// messages (Awake, Start, Update, LateUpdate), coroutines, Instantiate, Destroy and the
// serialization defaults a loaded scene gives a component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: it registers scene builders and runs frames.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pendingScene;
        static bool building;

        public static string ActiveScene { get; private set; } = "";
        static int frameCount;
        /// <summary>How many scenes have loaded, so the host can tell that a frame loaded one.</summary>
        public static int SceneLoads { get; private set; }
        /// <summary>Exceptions thrown by messages and coroutines, as Unity's console would show them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(o => o.Alive && !o.isAsset).ToList(); } }

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Drops every object and coroutine, and clears time, input, preferences and resources.</summary>
        public static void Reset()
        {
            foreach (var o in objects) Kill(o);
            objects.Clear(); coroutines.Clear(); toDestroy.Clear(); builders.Clear();
            Exceptions.Clear(); OpenedURLs.Clear();
            pendingScene = null; ActiveScene = ""; QuitRequested = false; frameCount = 0;
            Time.now = 0; Time.deltaTime = 0;
            Input.Clear(); Resources.registry.Clear(); PlayerPrefs.Reload();
        }

        /// <summary>Loads a scene now, as the engine does with the first scene it starts.</summary>
        public static void LoadSceneNow(string name) { pendingScene = name; DoLoad(); }

        internal static void RequestLoad(string name) { pendingScene = name; }

        static void DoLoad()
        {
            string name = pendingScene;
            pendingScene = null;
            SceneLoads++;
            foreach (var o in objects.Where(o => !o.isAsset && !RootOf(o).keep).ToList()) Kill(o);
            objects.RemoveAll(o => o.destroyed);
            ActiveScene = name;
            Action builder;
            if (!builders.TryGetValue(name, out builder)) throw new InvalidOperationException("No scene named " + name);
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (var o in objects.ToList()) if (o.Alive && o.activeInHierarchy) WakeTree(o);
        }

        /// <summary>Runs one frame of the given step: Start, Update, due coroutines, LateUpdate, then destroys and loads.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.stopped || !c.owner.Alive || !c.owner.go.activeInHierarchy) { c.stopped = true; continue; }
                if (frameCount >= c.resumeFrame && Time.now + 1e-4 >= c.resumeTime) Step(c);
            }
            coroutines.RemoveAll(c => c.stopped);
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");
            Input.EndFrame();
            foreach (var o in toDestroy.ToList()) Kill(o);
            toDestroy.Clear();
            if (pendingScene != null) DoLoad();
            objects.RemoveAll(o => o.destroyed);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.Alive && !o.isAsset).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.Alive).ToList();
        }

        internal static void OnAdded(Component c)
        {
            if (c is MonoBehaviour && !building && !c.go.isAsset && c.go.activeInHierarchy) Wake((MonoBehaviour)c);
        }

        internal static void WakeTree(GameObject go)
        {
            if (building || go.isAsset) return;
            foreach (var b in go.GetComponentsInChildren<MonoBehaviour>()) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.awoken || !b.Alive || !b.go.activeInHierarchy) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m;
            var key = (b.GetType(), message);
            if (!messageCache.TryGetValue(key, out m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messageCache[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        internal static void Log(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.Alive || !owner.go.activeInHierarchy)
            {
                Log(new InvalidOperationException("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"));
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.stopped = true; return; }
            }
            catch (Exception e) { c.stopped = true; Log(e); return; }
            // Only WaitForSeconds delays a resume in this stub; any other yielded value, including
            // a nested IEnumerator or Coroutine that Unity would wait on until it finishes,
            // resumes the routine on the next frame.
            var wait = c.routine.Current as WaitForSeconds;
            c.resumeFrame = frameCount + 1;
            c.resumeTime = wait == null ? 0 : Time.now + wait.seconds;
        }

        internal static void StopCoroutinesIn(GameObject go)
        {
            foreach (var c in coroutines) if (c.owner.go == go || IsChildOf(c.owner.go, go)) c.stopped = true;
        }

        static bool IsChildOf(GameObject o, GameObject root)
        {
            for (var t = o.transform.parent; t != null; t = t.parent) if (t.gameObject == root) return true;
            return false;
        }

        static GameObject RootOf(GameObject o)
        {
            while (o.transform.parent != null) o = o.transform.parent.gameObject;
            return o;
        }

        internal static void Destroy(Object o) { if (o != null) toDestroy.Add(o); }

        /// <summary>
        /// Neither Kill nor a scene load sends OnDisable or OnDestroy in this stub, while Unity
        /// calls them on each behaviour it destroys.
        /// </summary>
        static void Kill(Object o)
        {
            var go = o as GameObject;
            // A destroyed owner's coroutines end at the next frame, which steps only live owners'.
            if (go == null) { o.destroyed = true; return; }
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        /// <summary>Copies an object with its children and components, points the references inside the copy at the copies, and wakes it.</summary>
        internal static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool was = building;
            building = true;
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                var from = pair.Key as Component;
                if (from == null || from is Transform) continue;
                foreach (var f in Serialization.Fields(from.GetType(), !(from is MonoBehaviour)))
                    f.SetValue(pair.Value, Serialization.Clone(f.GetValue(from), map, 0));
                if (from is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)from).enabled;
            }
            building = was;
            if (copy.activeInHierarchy) WakeTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (var c in source.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children) CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    /// <summary>What Unity's serializer gives a component's serialized fields.</summary>
    internal static class Serialization
    {
        /// <summary>The serialized fields; for the engine's own components (builtIn), every field they declare.</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type, bool builtIn = false)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (builtIn ? !f.IsInitOnly : (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // A user struct marked Serializable fails both tests, so Fields skips it and
            // Instantiate does not copy it in this stub; Unity serializes such structs.
            return (t.IsValueType && t.Namespace == "UnityEngine") || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t));
        }

        internal static void ApplyDefaults(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                f.SetValue(o, Default(f.FieldType, depth));
            }
        }

        static object Default(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType) return Activator.CreateInstance(t);
            var o = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            ApplyDefaults(o, depth + 1);
            return o;
        }

        internal static object Clone(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            var uo = value as Object;
            if (uo is not null) { Object mapped; return map.TryGetValue(uo, out mapped) ? mapped : uo; }
            var t = value.GetType();
            if (value is Array)
            {
                var a = (Array)value;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Clone(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList)
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(Clone(item, map, depth));
                return list;
            }
            if (depth > 7) return null;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return value;
            var o = RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t)) f.SetValue(o, Clone(f.GetValue(value), map, depth + 1));
            return o;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        internal int resumeFrame;
        internal double resumeTime;
    }
}
