// Stand-in engine's own host API (not Unity's): scene load, frame loop, prefabs, Instantiate copier and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Every Step advances time by this fixed amount, whereas Unity's Time.deltaTime follows
        /// the real duration of each frame.
        /// </summary>
        public static float frameTime = 1f / 30f;
        public static bool quitRequested;
        public static readonly List<Exception> exceptions = new List<Exception>();

        internal static GameObject constructingObject;
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static readonly Dictionary<int, string> levelNames = new Dictionary<int, string>();
        static int loadingDepth;
        static int pendingLevel = -1;
        static bool anyDestroyed;
        const double Epsilon = 1e-5;

        class InvokeEntry { public MonoBehaviour target; public string method; public double time; public bool cancelled; }
        class PendingDestroy { public Object obj; public double time; }

        static partial void StepPhysics(float dt);
        static partial void ResetPhysics();
        static partial void StepNavigation(float dt);
        static partial void ResetNavigation();
        static partial void StepClocks(float dt);
        static partial void ResetClocks();

        // ---- host API ----

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.isPrefab) DestroyNow(go);
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            levels.Clear();
            levelNames.Clear();
            loadingDepth = 0;
            pendingLevel = -1;
            anyDestroyed = false;
            quitRequested = false;
            frameTime = 1f / 30f;
            exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Unload();
            ResetPhysics();
            ResetNavigation();
            ResetClocks();
            Random.seed = 0;
        }

        public static void LoadScene(Action build)
        {
            loadingDepth++;
            try { build(); }
            finally { loadingDepth--; }
            if (loadingDepth > 0) return;
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.destroyed || go.isPrefab || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) ActivateComponent(c);
            }
        }

        public static void RegisterLevel(int index, Action build) { levels[index] = build; }
        public static void RegisterLevel(int index, string name, Action build) { levels[index] = build; levelNames[index] = name; }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefabRoot = true;
            return go;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Time.Advance(frameTime);
            Input.BeginFrame();

            foreach (Component c in components.ToArray())
                if (!c.started && c.enabledState && !c.destroyed)
                {
                    c.started = true;
                    Message(c, "Start");
                }
            foreach (Component c in components.ToArray())
                if (c.started && c.enabledState && !c.destroyed) Message(c, "Update");

            RunCoroutines(false);
            RunInvokes();

            foreach (Component c in components.ToArray())
                if (c.started && c.enabledState && !c.destroyed) Message(c, "LateUpdate");

            float dt = Time.deltaTime;
            // Physics runs once per frame here, after LateUpdate and with the frame's own delta.
            // Unity instead steps physics at a fixed timestep, zero or more times per frame,
            // before Update, and sends FixedUpdate, which this loop never sends.
            StepPhysics(dt);
            StepNavigation(dt);
            StepClocks(dt);

            RunCoroutines(true);
            ProcessDestroys();
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadLevelNow(level);
            }
        }

        // ---- scene bookkeeping ----

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (Component c in components.ToArray())
                if (c is T t && !c.destroyed && !c.gameObject.isPrefab) yield return t;
        }

        internal static IEnumerable<GameObject> SceneGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && !go.isPrefab) yield return go;
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in SceneGameObjects()) if (go.activeInHierarchy) yield return go;
                yield break;
            }
            foreach (Component c in components.ToArray())
                if (type.IsInstanceOfType(c) && !c.destroyed && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy) yield return c;
        }

        internal static void RegisterGameObject(GameObject go) { gameObjects.Add(go); }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            GameObject previous = constructingObject;
            constructingObject = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { constructingObject = previous; }
            c.m_GameObject = go;
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (required != null && !required.IsAbstract && required.FullName != "UnityEngine.Collider" && go.GetComponent(required) == null)
                        AddComponent(go, required);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
            Component c = CreateComponent(go, type);
            ActivateComponent(c);
            return c;
        }

        static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transform;
            if (old.GetType() == type) return old;
            Transform t = (Transform)CreateComponent(go, type);
            go.components.Remove(t);
            go.components[go.components.IndexOf(old)] = t;
            components.Remove(old);
            old.destroyed = true;
            t.TakeOver(old);
            go.m_Transform = t;
            return t;
        }

        static bool MessagesAllowed(GameObject go) { return loadingDepth == 0 && !go.destroyed && !go.isPrefab; }

        static void ActivateComponent(Component c)
        {
            GameObject go = c.gameObject;
            if (c.destroyed || !MessagesAllowed(go)) return;
            if (!c.awoken && go.activeInHierarchy)
            {
                c.awoken = true;
                Message(c, "Awake");
            }
            SyncEnabled(c);
        }

        internal static void SyncEnabled(Component c)
        {
            if (c.destroyed || !c.awoken || !MessagesAllowed(c.gameObject)) return;
            bool want = c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (want == c.enabledState) return;
            c.enabledState = want;
            Message(c, want ? "OnEnable" : "OnDisable");
        }

        internal static void UpdateActivation(GameObject go)
        {
            if (!MessagesAllowed(go)) return;
            if (go.activeInHierarchy)
                foreach (Component c in go.components.ToArray()) ActivateComponent(c);
            else
            {
                foreach (Component c in go.components.ToArray()) SyncEnabled(c);
                StopCoroutines(go);
            }
            foreach (Transform child in go.transform.children.ToArray()) UpdateActivation(child.gameObject);
        }

        // ---- messages ----

        struct MethodPair { public MethodInfo none, one; }
        static readonly Dictionary<(Type, string), MethodPair> methodCache = new Dictionary<(Type, string), MethodPair>();

        static MethodPair Lookup(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out MethodPair cached)) return cached;
                MethodPair found = default;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == 0 && found.none == null) found.none = m;
                        else if (n == 1 && found.one == null) found.one = m;
                    }
                    if (found.none != null || found.one != null) break;
                }
                methodCache[(type, name)] = found;
                return found;
            }
        }

        // lenient: SendMessage style (arg if the method takes one, dropped if it takes none, default if missing);
        // otherwise only a parameterless method answers (Awake, Update, Invoke...).
        internal static object Call(Component target, string name, object arg, bool lenient, out bool found)
        {
            MethodPair pair = Lookup(target.GetType(), name);
            MethodInfo m = !lenient ? pair.none : arg != null ? pair.one ?? pair.none : pair.none ?? pair.one;
            found = m != null;
            if (m == null) return null;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                args = new[] { arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { ReportException(e.InnerException ?? e); }
            catch (ArgumentException e) { ReportException(e); }
            return null;
        }

        internal static void ReportException(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        static bool Message(Component c, string name, object arg = null, bool lenient = false)
        {
            object result = Call(c, name, arg, lenient, out bool found);
            if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            return found;
        }

        internal static bool Send(GameObject go, string message, object arg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Message(c, message, arg, true);
            return received;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitingOn = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { ReportException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = y;
                if (y is WaitForSeconds w) co.resumeTime = Time.timeD + w.seconds;
                return;
            }
            co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool eof = co.waitingOn is WaitForEndOfFrame;
                if (eof != endOfFrame) continue;
                if (!eof && co.lastFrame == Time.frameCount) continue;
                if (co.waitingOn is WaitForSeconds && Time.timeD + Epsilon < co.resumeTime) continue;
                if (co.waitingOn is Coroutine other && !other.done) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)owner && match(co)) co.done = true;
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine co in coroutines) if (co.owner.gameObject == (object)go) co.done = true;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.timeD + time });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.target == (object)target && (method == null || e.method == method)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.cancelled && e.target == (object)target && (method == null || e.method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.target.destroyed) { e.cancelled = true; continue; }
                if (Time.timeD + Epsilon < e.time) continue;
                e.cancelled = true;
                if (!Message(e.target, e.method))
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroys.Add(new PendingDestroy { obj = obj, time = Time.timeD + t });
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<PendingDestroy> due = destroys.FindAll(d => d.time <= Time.timeD + Epsilon);
                if (due.Count == 0) break;
                destroys.RemoveAll(d => d.time <= Time.timeD + Epsilon);
                foreach (PendingDestroy d in due) DestroyNow(d.obj);
            }
            Compact();
        }

        static void Compact()
        {
            if (!anyDestroyed) return;
            anyDestroyed = false;
            components.RemoveAll(c => c.destroyed);
            gameObjects.RemoveAll(g => g.destroyed);
            destroys.RemoveAll(d => d.obj.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            anyDestroyed = true;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c.enabledState) { c.enabledState = false; Message(c, "OnDisable"); }
            foreach (GameObject g in all)
            {
                StopCoroutines(g);
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb) CancelInvokes(mb, null);
            }
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c.awoken && !c.destroyed) { c.awoken = false; Message(c, "OnDestroy"); }
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            Transform parent = go.transform.parentTransform;
            if (parent != null) parent.children.Remove(go.transform);
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        static void DestroyComponent(Component c)
        {
            if (c.enabledState) { c.enabledState = false; Message(c, "OnDisable"); }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
            if (c.awoken) { c.awoken = false; Message(c, "OnDestroy"); }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // ---- levels ----

        internal static void RequestLevel(int index) { pendingLevel = index; }

        internal static int LevelIndex(string name)
        {
            foreach (KeyValuePair<int, string> kv in levelNames) if (kv.Value == name) return kv.Key;
            return -1;
        }

        internal static int levelCount { get { return levels.Count; } }

        static void LoadLevelNow(int index)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad && !go.isPrefab) DestroyNow(go);
            Compact();
            Application.loadedLevel = index;
            Application.loadedLevelName = levelNames.TryGetValue(index, out string name) ? name : "";
            Time.timeSinceLevelLoadD = 0;
            if (levels.TryGetValue(index, out Action build)) LoadScene(build);
            else Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered.");
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && !go.isPrefab && go.activeInHierarchy) Send(go, "OnLevelWasLoaded", index);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Objects that are neither GameObjects nor components get a shallow
                // MemberwiseClone here, so a referenced array, list or class instance stays shared
                // with the original, and private fields that are not serialized are copied too.
                // Unity copies such objects through its serializer instead.
                Object clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                clone.instanceId = Object.NewInstanceId();
                clone.name = original.name + "(Clone)";
                return clone;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            int loadingBefore = loadingDepth;
            loadingDepth++;
            GameObject copy;
            try
            {
                copy = CloneHierarchy(src, null, map);
                copy.name = src.name + "(Clone)";
                copy.transform.localScale = src.transform.localScale;
                copy.transform.position = position ?? src.transform.position;
                copy.transform.rotation = rotation ?? src.transform.rotation;
                foreach (KeyValuePair<Object, Object> kv in map)
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
            }
            finally { loadingDepth = loadingBefore; }
            UpdateActivation(copy);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            if (src.transform.GetType() != typeof(Transform)) ReplaceTransform(go, src.transform.GetType());
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = CreateComponent(go, c.GetType());
            foreach (Transform child in src.transform.children) CloneHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                if (ReferenceEquals(o, null)) return null;
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (type == typeof(string)) return value ?? "";
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array source = value as Array;
                Array result = Array.CreateInstance(element, source == null ? 0 : source.Length);
                for (int i = 0; i < result.Length; i++) result.SetValue(CopyValue(source.GetValue(i), element, map, depth), i);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList result = (IList)Activator.CreateInstance(type);
                if (value is IList source) foreach (object item in source) result.Add(CopyValue(item, element, map, depth));
                return result;
            }
            if (type.IsValueType)
            {
                if (SerializedFields(type).Length == 0 || !HasReferences(type)) return value;
                object boxed = Activator.CreateInstance(type);
                CopyFields(value, boxed, type, map, depth + 1);
                return boxed;
            }
            if (depth >= 7) return null;
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            if (value != null) CopyFields(value, instance, type, map, depth + 1);
            return instance;
        }

        static bool HasReferences(Type valueType)
        {
            foreach (FieldInfo f in SerializedFields(valueType))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType))) return true;
            return false;
        }
    }
}
