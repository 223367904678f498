// Stand-in for the Unity player loop: one scene, run on one thread in frames of simulated time by
// the program that hosts the game (the start program or a test). It calls the scripts' life-cycle
// methods, coroutines, invokes, animation events and trigger messages as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long in game time, so deltaTime is always FrameTime times
        /// timeScale. Unity's frame time varies with the device.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Animation> animations = new List<Animation>();
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static Action _buildScene;
        static bool _loadPending;
        internal static double time;
        internal static int frame;

        /// <summary>
        /// Exceptions thrown by scripts since the last Start; each is printed with its stack.
        /// </summary>
        public static int ExceptionCount { get; internal set; }

        /// <summary>
        /// Called by the stand-ins when a new run starts, so nothing is left over from the last.
        /// </summary>
        internal static event Action Restarting;

        /// <summary>
        /// Starts the player as a phone starts the app: saved data from dataPath, the device's
        /// language and screen, a seeded random, then the scene from buildScene.
        /// </summary>
        public static void Start(string dataPath, int seed, SystemLanguage language, int width, int height, Action buildScene)
        {
            Quit();
            time = 0;
            frame = 0;
            ExceptionCount = 0;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Input.Clear();
            Application.persistentDataPath = dataPath;
            Application.systemLanguage = language;
            Screen.width = width;
            Screen.height = height;
            PlayerPrefs.Load();
            Random.InitState(seed);
            Restarting?.Invoke();
            _buildScene = buildScene;
            _buildScene();
        }

        /// <summary>
        /// Closes the game: every object is destroyed; saved data stays on disk.
        /// </summary>
        public static void Quit()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Destroy(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            animations.Clear();
            colliders.Clear();
            coroutines.Clear();
            invokes.Clear();
            contacts.Clear();
            _loadPending = false;
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(go => !go.destroyed); }
        }

        /// <summary>
        /// Runs frames until the given game time has passed.
        /// </summary>
        public static void Run(float seconds)
        {
            if (Time.timeScale <= 0f)
            {
                for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                {
                    Step();
                }
                return;
            }
            double end = time + seconds - 1e-6;
            while (time < end && Time.timeScale > 0f)
            {
                Step();
            }
        }

        /// <summary>
        /// One frame: triggers, Start and Update, invokes, coroutines, animations, end of frame.
        /// </summary>
        public static void Step()
        {
            if (_loadPending)
            {
                _loadPending = false;
                Quit();
                _buildScene();
            }
            frame++;
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            Input.BeginFrame();

            UpdateTriggers();
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] running = behaviours.ToArray();
            foreach (MonoBehaviour b in running)
            {
                if (!b.started && IsRunning(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // Update is the only per-frame script method called here. FixedUpdate and LateUpdate,
            // which Unity also calls each frame, are never called by this loop.
            foreach (MonoBehaviour b in running)
            {
                if (b.started && IsRunning(b))
                {
                    if (b.update == null)
                    {
                        MethodInfo m = FindMethod(b.GetType(), "Update", 0);
                        b.update = m == null ? () => { } : (Action)Delegate.CreateDelegate(typeof(Action), b, m);
                    }
                    Guard(b.update);
                }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (Animation animation in animations.ToArray())
            {
                if (!animation.destroyed && animation.enabled && animation.gameObject.activeInHierarchy)
                {
                    animation.Advance(time);
                }
            }
            RunCoroutines(true);
            Input.EndFrame();
        }

        /// <summary>
        /// The phone sends the app to the background (true) or brings it back (false).
        /// </summary>
        public static void ApplicationPause(bool paused)
        {
            // Only OnApplicationPause is sent. On a phone, Unity also sends OnApplicationFocus
            // when the app goes to the background or comes back, and this method never sends it.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, "OnApplicationPause", paused);
                }
            }
        }

        internal static void LoadScene()
        {
            _loadPending = true;
        }

        static bool IsRunning(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.go.activeInHierarchy;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #region Scripts' methods
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            (Type, string, int) key = (type, name, parameters);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls a script's method by name, with the argument when it takes one; an exception is
        /// printed and the frame goes on. Returns what the method returned.
        /// </summary>
        internal static object Call(MonoBehaviour target, string name, object value = null)
        {
            MethodInfo method = value != null ? FindMethod(target.GetType(), name, 1) : null;
            object[] args = null;
            if (method != null)
            {
                args = new[] { value };
            }
            else
            {
                method = FindMethod(target.GetType(), name, 0);
                if (method == null)
                {
                    method = FindMethod(target.GetType(), name, 1);
                    ParameterInfo p = method?.GetParameters()[0];
                    if (p == null || !p.HasDefaultValue)
                    {
                        return null;
                    }
                    args = new[] { p.DefaultValue };
                }
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
        #endregion

        #region Objects
        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(required.m_Type0) == null)
                {
                    AddComponent(go, required.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            Serialization.FillDefaults(c, 0);
            go.components.Add(c);
            Register(c);
            if (c is MonoBehaviour b && go.activeInHierarchy)
            {
                Wake(b);
            }
            return c;
        }

        static void Register(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
            }
            else if (c is Animation a)
            {
                animations.Add(a);
            }
            else if (c is Collider collider)
            {
                colliders.Add(collider);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && b.go.activeInHierarchy && !b.destroyed)
            {
                Call(b, "OnEnable");
            }
        }

        /// <summary>
        /// An object became active or inactive in the hierarchy: Awake and OnEnable, or OnDisable
        /// with its coroutines and invokes stopped, down through its children.
        /// </summary>
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active)
                {
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    if (active)
                    {
                        Wake(b);
                    }
                    else
                    {
                        if (b.enabled && b.awoken)
                        {
                            Call(b, "OnDisable");
                        }
                        StopCoroutines(b, null);
                        CancelInvoke(b, null);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeSelfFlag)
                {
                    ActivationChanged(child.go, active);
                }
            }
        }

        static void Destroy(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                Destroy(child.go);
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (active && b.enabled)
                    {
                        Call(b, "OnDisable");
                    }
                    Call(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in objects)
            {
                Component c = go.destroyed ? null : go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the object's hierarchy with its components and serialized values; references
        /// inside the copy point at the copies. The copy wakes once it is whole.
        /// </summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component component ? component.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Serialization.Copy(pair.Key, pair.Value, map);
                }
            }
            copy.activeSelfFlag = source.activeSelfFlag;
            if (copy.activeSelfFlag)
            {
                ActivationChanged(copy, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfFlag = parent != null && source.activeSelfFlag;
            copy.tag = source.tag;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).enabledFlag = b.enabledFlag;
                }
                copy.components.Add(cc);
                Register(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.go, copy.transform, map);
            }
            return copy;
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name));
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.finished = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.finished = true;
                return;
            }
            // Only a WaitForSeconds, a WaitForEndOfFrame or a Coroutine changes the wait, so any
            // other yielded value resumes next frame. In Unity, a yielded IEnumerator runs as a
            // nested coroutine and WaitForFixedUpdate resumes after the physics step; here both
            // just wait one frame.
            object yielded = co.routine.Current;
            co.resumeFrame = frame + 1;
            co.resumeTime = yielded is WaitForSeconds wait ? time + wait.seconds : 0;
            co.atEndOfFrame = yielded is WaitForEndOfFrame;
            co.waitFor = yielded as Coroutine;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || co.atEndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (co.waitFor != null ? co.waitFor.finished : frame >= co.resumeFrame - (endOfFrame ? 1 : 0) && time >= co.resumeTime - 1e-6)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(co => co.finished);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && (methodName == null || co.methodName == methodName))
                {
                    co.finished = true;
                }
            }
        }
        #endregion

        #region Invokes
        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float repeatRate;
            public bool cancelled;
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            if (FindMethod(owner.GetType(), methodName, 0) == null)
            {
                Debug.LogError(string.Format("Trying to Invoke method: {0}.{1} couldn't be called.", owner.GetType().Name, methodName));
                return;
            }
            invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, due = time + delay, repeatRate = repeatRate });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (entry.cancelled || time < entry.due - 1e-6)
                {
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.due += entry.repeatRate;
                }
                else
                {
                    entry.cancelled = true;
                }
                if (!entry.owner.destroyed)
                {
                    Call(entry.owner, entry.methodName);
                }
            }
            invokes.RemoveAll(entry => entry.cancelled);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in invokes)
            {
                if (entry.owner == owner && (methodName == null || entry.methodName == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return invokes.Any(entry => !entry.cancelled && entry.owner == owner && (methodName == null || entry.methodName == methodName));
        }
        #endregion

        #region Triggers
        /// <summary>
        /// Trigger colliders send OnTriggerEnter / OnTriggerExit to both objects when their boxes
        /// start or stop overlapping.
        /// </summary>
        static void UpdateTriggers()
        {
            Collider[] active = colliders.Where(c => !c.destroyed && c.enabled && c.go.activeInHierarchy).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in active.Where(c => c.isTrigger))
            {
                foreach (Collider other in active)
                {
                    // Any two overlapping colliders on different objects count here. Unity sends
                    // trigger messages only when at least one of the two objects has a Rigidbody,
                    // and it checks them on its physics step rather than once per frame.
                    if (other.go != trigger.go && trigger.Overlaps(other))
                    {
                        now.Add((trigger, other));
                    }
                }
            }
            foreach ((Collider, Collider) pair in contacts.Where(p => !now.Contains(p)).ToArray())
            {
                contacts.Remove(pair);
                SendTrigger(pair, "OnTriggerExit");
            }
            foreach ((Collider, Collider) pair in now.Where(p => !contacts.Contains(p)).ToArray())
            {
                contacts.Add(pair);
                SendTrigger(pair, "OnTriggerEnter");
            }
        }

        static void SendTrigger((Collider trigger, Collider other) pair, string message)
        {
            if (!pair.trigger.destroyed && !pair.other.destroyed)
            {
                pair.trigger.gameObject.SendMessage(message, pair.other);
                pair.other.gameObject.SendMessage(message, pair.trigger);
            }
        }
        #endregion
    }

    /// <summary>
    /// Unity's scene serialization, as far as the scripts feel it: defaults for new components
    /// and the copy made by Instantiate.
    /// </summary>
    static class Serialization
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>
        /// As Unity's loader does: strings empty, arrays empty, lists new, fields of
        /// [Serializable] classes new.
        /// </summary>
        internal static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type type = f.FieldType;
                if (type == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (type.IsArray && type.GetArrayRank() == 1)
                {
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(target, Activator.CreateInstance(type));
                }
                else if (depth < 7 && IsSerializableClass(type))
                {
                    object value = Activator.CreateInstance(type);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void Copy(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                // Every field that Fields yields is copied, whatever its type. So a public
                // delegate field ends up holding the original's delegate in the copy. Unity does
                // not serialize delegates, and its clone keeps whatever the new instance's field
                // initializer set.
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value != null && IsSerializableClass(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType());
                Copy(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
