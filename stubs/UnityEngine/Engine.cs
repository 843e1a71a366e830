// Stand-in for the game engine (UnityEngine): plain replacement that runs the game's code; draws nothing.
// The engine's loop: scenes, frames, the messages to scripts (found by name), coroutines, copies and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneRec
    {
        public string name;
        public bool loaded;
    }

    public static class Engine
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();          // in creation order
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();           // in creation order
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<SceneRec> loaded = new List<SceneRec>();
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly SceneRec dontDestroy = new SceneRec { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneRec building;
        internal static List<Component> buildComps;
        static List<GameObject> buildObjects;

        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static bool DevelopmentBuild { get; set; }
        public static string DataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
        public static event Action Resetting;

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        // What SceneManager.LoadScene does: the loaded scenes go, the named one is built.
        public static void LoadScene(string name)
        {
            // The old scenes are unloaded and the new one is built within this call, unlike Unity,
            // where SceneManager.LoadScene completes on the next frame. Code that runs after this
            // call already sees the new scene's objects, with their scripts already sent Awake.
            UnloadAll();
            Build(name);
            Compact();
        }

        internal static void UnloadAll()
        {
            foreach (SceneRec s in loaded.ToArray()) Unload(s);
        }

        public static void Touch(Vector2 screenPos) => Input.SetTouch(screenPos);
        public static void Release() => Input.SetRelease();
        public static void PressKey(KeyCode key) => Input.SetKey(key);

        public static void MakePrefab(GameObject go)
        {
            go.prefab = true;
            go.sceneRec = null;
        }

        public static void Reset()
        {
            // Twice: a script may make an object while it is being destroyed.
            for (int i = 0; i < 2; i++)
                foreach (GameObject g in objects.ToArray())
                    if (g.transform.parentT == null) DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            loaded.Clear();
            doomed.Clear();
            operations.Clear();
            building = null;
            buildComps = null;
            FrameCount = 0;
            QuitRequested = false;
            Social.Active = null;
            Time.Reset();
            Input.Reset();
            // Each reset seeds Random with 0, so every run repeats the same sequence. Unity
            // instead seeds it differently at each start.
            Random.InitState(0);
            Resetting?.Invoke();
        }

        // One frame of 1/60 s of real time.
        public static void Frame()
        {
            FrameCount++;
            Time.Advance(1.0 / 60.0);
            while (Time.fixedDeltaTime > 0f && Time.gameTime - Time.fixedGameTime >= Time.fixedDeltaTime - 1e-6)
            {
                Time.fixedGameTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunStarts();
                CallAll("FixedUpdate");
                try { Physics2D.Simulate(Time.fixedDeltaTime); }
                catch (Exception e) { Debug.LogException(e); }
                Time.inFixedStep = false;
            }
            Input.Update();
            RunStarts();
            CallAll("Update");
            RunCoroutines();
            CallAll("LateUpdate");
            foreach (AsyncOperation op in operations.ToArray())
                if (op.frame < FrameCount)
                {
                    operations.Remove(op);
                    try { op.run(); }
                    catch (Exception e) { Debug.LogException(e); }
                    op.isDone = true;
                }
            var due = doomed.FindAll(d => d.at <= Time.gameTime);
            doomed.RemoveAll(d => d.at <= Time.gameTime);
            foreach (var d in due) DestroyNow(d.obj);
            Compact();
        }

        // ---- scenes

        internal static SceneRec ActiveScene => loaded.Count > 0 ? loaded[loaded.Count - 1] : null;

        internal static void Build(string name)
        {
            if (!builders.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            var scene = new SceneRec { name = name };
            building = scene;
            buildComps = new List<Component>();
            buildObjects = new List<GameObject>();
            try { build(); }
            finally { building = null; }
            scene.loaded = true;
            loaded.Add(scene);
            List<Component> comps = buildComps;
            buildComps = null;
            foreach (GameObject g in buildObjects) g.pending = false;
            foreach (Component c in comps) Sync(c);
        }

        internal static void Unload(SceneRec scene)
        {
            if (scene == null) return;
            scene.loaded = false;
            loaded.Remove(scene);
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parentT == null && g.sceneRec == scene) DestroyNow(g);
        }

        internal static AsyncOperation Later(Action run)
        {
            var op = new AsyncOperation { frame = FrameCount, run = run };
            operations.Add(op);
            return op;
        }

        // ---- objects

        internal static void Register(GameObject g)
        {
            objects.Add(g);
            g.sceneRec = building ?? ActiveScene;
            g.pending = building != null;
            if (g.pending) buildObjects.Add(g);
        }

        internal static Component Create(Type type, GameObject g)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            Fill(c, 0);
            if (c is MonoBehaviour b) behaviours.Add(b);
            return c;
        }

        // Its callers take the results at once, so the lists are not copied.
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (GameObject g in objects)
            {
                if (g.destroyed || g.RootObject.prefab || !includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.comps)
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null) return;
            doomed.Add((obj, t > 0f ? Time.gameTime + t : double.MinValue));
        }

        // Destruction: OnDisable, then OnDestroy for the scripts that woke, then the objects equal null.
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                List<MonoBehaviour> scripts = Scripts(g);
                foreach (MonoBehaviour b in scripts) Disable(b);
                foreach (MonoBehaviour b in scripts)
                    if (b.awoken) Send(b, "OnDestroy");
                MarkDestroyed(g);
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                // A Transform is left as it is with no message, unlike Unity, which logs an error
                // that the Transform component can't be destroyed.
                if (c is Transform) return;
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.comps) c.destroyed = true;
            foreach (Transform child in g.transform.children) MarkDestroyed(child.go);
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(r => r.done);
        }

        // The scripts of an object and its children, parents first.
        static List<MonoBehaviour> Scripts(GameObject g, List<MonoBehaviour> list = null)
        {
            list ??= new List<MonoBehaviour>();
            foreach (Component c in g.comps)
                if (c is MonoBehaviour b) list.Add(b);
            foreach (Transform child in g.transform.children) Scripts(child.go, list);
            return list;
        }

        // ---- lifecycle

        // Brings a script's messages in line with its state: Awake once it is first live and active,
        // OnEnable / OnDisable as it becomes active and enabled or stops being so.
        internal static void Sync(Component c)
        {
            if (c is not MonoBehaviour b || b.destroyed) return;
            GameObject g = b.go;
            if (!g.Live || !g.activeInHierarchy)
            {
                Disable(b);
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed || !g.Live || !g.activeInHierarchy) return;
            }
            if (b.isEnabled && !b.onEnabled)
            {
                b.onEnabled = true;
                Send(b, "OnEnable");
            }
            else if (!b.isEnabled && b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject g)
        {
            if (g.pending || g.RootObject.prefab) return;
            foreach (MonoBehaviour b in Scripts(g)) Sync(b);
        }

        // Also ends the script's coroutines (they stop when the object is deactivated or destroyed).
        static void Disable(MonoBehaviour b)
        {
            StopCoroutines(b, null);
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.onEnabled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    MethodInfo m = Message(b.GetType(), "Start", false);
                    if (m != null && Invoke(m, b, null) is IEnumerator routine) StartCoroutine(b, routine);
                }
        }

        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.onEnabled && b.started && !b.destroyed) Send(b, message);
        }

        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m = Message(b.GetType(), message, false);
            if (m != null) Invoke(m, b, null);
        }

        // SendMessage: the method takes the value, or nothing.
        internal static bool Call(MonoBehaviour b, string message, object value)
        {
            MethodInfo m = Message(b.GetType(), message, true);
            if (m == null) return false;
            Invoke(m, b, m.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> messages = new Dictionary<(Type, string, bool), MethodInfo>();

        // The method of that name on the class or its bases, private or public.
        static MethodInfo Message(Type type, string name, bool withArgument)
        {
            if (messages.TryGetValue((type, name, withArgument), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= (withArgument ? 1 : 0));
            return messages[(type, name, withArgument)] = m;
        }

        // An exception thrown by the game is logged and the frame goes on.
        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!b.go.Live || !b.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, routine = routine };
            c.stack.Push(routine);
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b, IEnumerator routine)
        {
            foreach (Coroutine c in routines)
                if (c.owner == (object)b && (routine == null || c.routine == routine)) c.done = true;
        }

        // Runs the coroutine to its next wait; a yielded IEnumerator (or custom wait) runs nested.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    return;
                }
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.frame = FrameCount;
                if (y is WaitForSeconds w) c.until = Time.gameTime + w.seconds;
                return;
            }
        }

        // After Update: a wait for null resumes on the next frame, WaitForSeconds once its game time has passed.
        static void RunCoroutines()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                // An AsyncOperation falls to the last case and resumes on the frame after it was
                // yielded. That check runs after Update but before that frame's operations run, so
                // a coroutine that yields an operation in the frame it was made resumes with
                // isDone still false. Unity instead waits until the operation is done.
                bool ready = c.wait switch
                {
                    WaitForSeconds _ => c.frame < FrameCount && Time.gameTime >= c.until - 1e-6,
                    Coroutine other => other.done,
                    _ => c.frame < FrameCount,
                };
                if (!c.done && ready) Step(c);
            }
        }

        // ---- copies (Object.Instantiate)

        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                Object asset = original.CloneAsset();
                asset.objName = original.objName + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var made = new List<GameObject>();
            GameObject copy = CopyTree(source, map, pairs, made);
            copy.objName = source.objName + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (parent != null)
            {
                copy.transform.parentT = parent;
                parent.children.Add(copy.transform);
            }
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            if (building != null) buildComps.AddRange(pairs.Select(p => p.to));
            else
            {
                foreach (GameObject g in made) g.pending = false;
                foreach (var (_, to) in pairs) Sync(to);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map, List<(Component, Component)> pairs, List<GameObject> made)
        {
            var n = g.transform is RectTransform ? new GameObject(g.objName, typeof(RectTransform)) : new GameObject(g.objName);
            n.pending = true;
            n.active = g.active;
            n.tag = g.tag;
            n.layer = g.layer;
            made.Add(n);
            map[g] = n;
            map[g.transform] = n.transform;
            pairs.Add((g.transform, n.transform));
            foreach (Component c in g.comps)
                if (c is not Transform && !c.destroyed)
                {
                    Component k = Create(c.GetType(), n);
                    map[c] = k;
                    pairs.Add((c, k));
                }
            foreach (Transform child in g.transform.children)
            {
                GameObject nc = CopyTree(child.go, map, pairs, made);
                nc.transform.parentT = n.transform;
                n.transform.children.Add(nc.transform);
            }
            return n;
        }

        // Engine components copy all their fields, scripts only their serialized ones; references into
        // the copied hierarchy point at the copy.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var (f, _) in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case UnityEventBase e: return e.CloneFor(map);
                case Delegate _: return v;
            }
            Type t = v.GetType();
            if (t.IsValueType || depth > 10) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object x in list) n.Add(CopyValue(x, map, depth + 1));
                return n;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry x in dict) n[CopyValue(x.Key, map, depth + 1)] = CopyValue(x.Value, map, depth + 1);
                return n;
            }
            if (!SerializableClass(t)) return v;
            object copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static readonly Dictionary<Type, (FieldInfo field, bool game)[]> fieldCache = new Dictionary<Type, (FieldInfo, bool)[]>();

        // The fields a copy takes: those of engine classes (unless [NonSerialized]), and the serialized
        // ones of the game's classes (public or [SerializeField], of a type the engine serializes).
        static (FieldInfo field, bool game)[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<(FieldInfo, bool)>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool game = t.Assembly != typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (!game || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType)))
                        list.Add((f, game));
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(UnityEventBase).IsAssignableFrom(t) || SerializableClass(t)
                || t.IsValueType && (t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false));
        }

        static bool Element(Type t) => Serialized(t) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static bool SerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // As the engine does: serialized string, list, array and [Serializable] class fields of the
        // game's classes are never null.
        static void Fill(object o, int depth)
        {
            foreach (var (f, game) in Fields(o.GetType()))
            {
                if (!game) continue;
                object v = f.GetValue(o);
                Type t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) v = Activator.CreateInstance(t);
                    else if (SerializableClass(t) && depth < 10) v = New(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (SerializableClass(t) && depth < 10) Fill(v, depth + 1);
            }
        }
    }
}
