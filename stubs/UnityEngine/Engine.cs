// Stand-in for the Unity engine's player loop (UnityEngine): the scene's objects, their life-cycle messages,
// coroutines, the frame loop, Time, Debug and Application. Engine.Frame plays one frame; Engine.Clear
// empties the world as a new scene (or the next test) needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>One frame: Start, Update, coroutines, NavMeshAgent movement, triggers, then destruction.</summary>
        public static void Frame(float deltaTime)
        {
            // Any delta is taken as given; Unity caps a frame's deltaTime at
            // Time.maximumDeltaTime, a third of a second by default.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            foreach (Action answer in World.Answers.ToArray()) answer();
            World.Answers.Clear();

            List<Behaviour> behaviours = World.Find<Behaviour>(false);
            foreach (Behaviour b in behaviours)
            {
                if (b.Started || !b.isActiveAndEnabled || !b.Awoken || b.Destroyed) continue;
                b.Started = true;
                if (World.Call(b, "Start", null) is IEnumerator routine) World.StartCoroutine((MonoBehaviour)b, routine);
            }
            foreach (Behaviour b in behaviours)
                if (b.Started && b.isActiveAndEnabled && !b.Destroyed) World.Call(b, "Update", null);

            foreach (Coroutine c in World.Coroutines.ToArray())
                if (c.Frame < Time.frameCount && c.Ready()) World.Step(c);
            World.Coroutines.RemoveAll(c => c.Done);

            foreach (Behaviour b in behaviours)
                if (b is NavMeshAgent agent) agent.Move(Time.deltaTime);
            Physics.CheckTriggers();

            foreach (Object o in World.Pending.ToArray()) World.DestroyNow(o);
            World.Pending.Clear();
        }

        public static void Frames(int count, float deltaTime)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>Destroys every object and asset and resets the stand-ins' static state.</summary>
        public static void Clear()
        {
            // Objects that Unity keeps across a scene load through DontDestroyOnLoad are destroyed
            // here as well.
            foreach (GameObject go in World.Objects.ToArray())
                if (go.transform.parent is null) World.DestroyNow(go);
            World.Objects.Clear();
            World.Coroutines.Clear();
            World.Pending.Clear();
            World.Answers.Clear();
            Resources.Assets.Clear();
            Physics.Touching.Clear();
            Time.deltaTime = 0f;
            Time.time = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Application.Reset();
            NavMesh.Baked = new NavMeshTriangulation();
            LightmapSettings.lightProbes = null;
            Random.Reset();
            if (Cleared != null) Cleared();
        }

        /// <summary>Raised by Clear, so the plug-in stand-ins reset their static state too.</summary>
        public static event Action Cleared;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Waiting;
        internal float ResumeAt;
        internal int Frame;
        internal bool Stopped, Finished;

        internal bool Done { get { return Stopped || Finished || Owner.Destroyed; } }

        internal bool Ready()
        {
            if (Done) return false;
            if (Waiting is WaitForSeconds) return Time.time >= ResumeAt;
            if (Waiting is WWW www) return www.isDone;
            // Any other yield, a nested Coroutine included, resumes on the next frame; Unity waits
            // for a nested coroutine to finish.
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> Pending = new List<Object>();

        /// <summary>Answers of outside services, delivered at the start of the next frame.</summary>
        internal static readonly List<Action> Answers = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo[]> Methods = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Components of type T on scene objects, active ones only unless includeInactive.</summary>
        internal static List<T> Find<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.Destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (go is T self) found.Add(self);
                foreach (Component c in go.Components.ToArray())
                    if (c is T t && !c.Destroyed) found.Add(t);
            }
            return found;
        }

        internal static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsAsset) return;
            foreach (Component c in go.Components)
                if (c is T t && !c.Destroyed) found.Add(t);
            foreach (Transform child in go.transform.Children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }

        internal static Component AddComponent(GameObject go, Type type, bool wake)
        {
            if (type == typeof(RectTransform) && !(go.transform is RectTransform)) return SwapRectTransform(go);
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                if (go.GetComponent(required.Type) == null) AddComponent(go, required.Type, wake);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            c.IsAsset = go.IsAsset;
            InitSerialized(c);
            go.Components.Add(c);
            if (wake && c is Behaviour b && go.activeInHierarchy && !go.IsAsset) Wake(b, b.enabled);
            return c;
        }

        static RectTransform SwapRectTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rect = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            go.Components[go.Components.IndexOf(old)] = rect;
            go.transform = rect;
            Transform parent = old.parent;
            old.SetParent(null, false);
            foreach (Transform child in old.Children.ToArray()) child.SetParent(rect, false);
            rect.SetParent(parent, false);
            return rect;
        }

        // Unity gives serialized list, array and [Serializable] class fields empty values.
        static void InitSerialized(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t)) f.SetValue(target, RuntimeHelpers.GetUninitializedObject(t));
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        /// <summary>The fields Unity would serialize: the game's public and [SerializeField] ones; all of the stand-in's own.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(World).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    foreach (FieldInfo f in SerializedFields(pair.Key.GetType()))
                        f.SetValue(pair.Value, CloneValue(f.GetValue(pair.Key), map));
            copy.name = original.name + "(Clone)";
            if (copy.activeSelf) Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.ActiveSelf = false;
            if (source.transform is RectTransform rect)
            {
                RectTransform r = (RectTransform)AddComponent(copy, typeof(RectTransform), false);
                r.anchoredPosition = rect.anchoredPosition;
                r.sizeDelta = rect.sizeDelta;
            }
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.Components)
                if (!(c is Transform)) map[c] = AddComponent(copy, c.GetType(), false);
            foreach (Transform child in source.transform.Children) CopyTree(child.gameObject, copy.transform, map);
            copy.ActiveSelf = source.ActiveSelf;
            return copy;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) a.SetValue(CloneValue(array.GetValue(i), map), i);
                    return a;
                case IList list when value.GetType().IsGenericType:
                    IList l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(CloneValue(item, map));
                    return l;
            }
            // Values of other types, a Dictionary or a class without [Serializable] among them,
            // pass to the clone as the same object; Unity does not serialize such fields, so its
            // clone would keep its own initial value.
            if (!IsSerializableClass(value.GetType())) return value;
            object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
            foreach (FieldInfo f in SerializedFields(value.GetType())) f.SetValue(copy, CloneValue(f.GetValue(value), map));
            return copy;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            bool was = go.activeInHierarchy;
            go.ActiveSelf = value;
            ActivityChanged(go, was);
        }

        internal static void ActivityChanged(GameObject go, bool was)
        {
            if (go.IsAsset || go.Destroyed) return;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            if (was && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
                if (c is Behaviour b && !c.Destroyed && go.activeInHierarchy) Wake(b, b.enabled);
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
                if (c is Behaviour b) Wake(b, false);
            foreach (Coroutine c in Coroutines)
                if (c.Owner.gameObject == go) c.Stopped = true;
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        /// <summary>Awake once, then OnEnable or OnDisable as the behaviour's state changes.</summary>
        internal static void Wake(Behaviour b, bool enable)
        {
            if (!b.Awoken && b.gameObject.activeInHierarchy)
            {
                b.Awoken = true;
                Call(b, "Awake", null);
            }
            if (enable && !b.OnEnableCalled && b.isActiveAndEnabled)
            {
                b.OnEnableCalled = true;
                Call(b, "OnEnable", null);
            }
            else if (!enable && b.OnEnableCalled)
            {
                b.OnEnableCalled = false;
                Call(b, "OnDisable", null);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.Destroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.Components.ToArray()) DestroyNow(c);
                go.Destroyed = true;
                Objects.Remove(go);
                if (go.transform.parent != null) go.transform.parent.Children.Remove(go.transform);
                return;
            }
            if (target is Behaviour b)
            {
                if (!b.IsAsset) Wake(b, false);
                if (b.Awoken) Call(b, "OnDestroy", null);
            }
            target.Destroyed = true;
            if (target is Component component && !(target is Transform)) component.gameObject.Components.Remove(component);
            else if (target is Transform t && !t.gameObject.Destroyed) DestroyNow(t.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { Owner = owner, Routine = routine };
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Step(Coroutine c)
        {
            c.Frame = Time.frameCount;
            try
            {
                if (!c.Routine.MoveNext())
                {
                    c.Finished = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.Finished = true;
                Debug.LogException(e);
                return;
            }
            c.Waiting = c.Routine.Current;
            if (c.Waiting is WaitForSeconds wait) c.ResumeAt = Time.time + wait.Seconds;
        }

        static MethodInfo[] MethodsNamed(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            found = new MethodInfo[0];
            // The most derived declaration wins, private ones of base classes included.
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name);
                if (found.Length > 0) break;
            }
            return Methods[(type, name)] = found;
        }

        /// <summary>Calls a message on a component as the engine does, logging what it throws.</summary>
        internal static object Call(Component target, string name, object value)
        {
            foreach (MethodInfo m in MethodsNamed(target.GetType(), name))
            {
                ParameterInfo[] p = m.GetParameters();
                if (p.Length > 1 || p.Length == 1 && value != null && !p[0].ParameterType.IsInstanceOfType(value)) continue;
                try
                {
                    return m.Invoke(target, p.Length == 0 ? null : new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                    return null;
                }
            }
            return null;
        }

        static bool Receives(Component target, string name, object value)
        {
            foreach (MethodInfo m in MethodsNamed(target.GetType(), name))
            {
                ParameterInfo[] p = m.GetParameters();
                if (p.Length == 0 || p.Length == 1 && (value == null || p[0].ParameterType.IsInstanceOfType(value))) return true;
            }
            return false;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.Components.ToArray())
            {
                if (!(c is MonoBehaviour) || !Receives(c, name, value)) continue;
                received = true;
                Call(c, name, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>
        /// Log, LogWarning and LogError pass an empty stack trace to logMessageReceived, where
        /// Unity by default passes the script call stack.
        /// </summary>
        public static void Log(object message) { Write(message, string.Empty, LogType.Log); }
        public static void LogWarning(object message) { Write(message, string.Empty, LogType.Warning); }
        public static void LogError(object message) { Write(message, string.Empty, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception); }

        static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? string.Empty : type + ": ") + text + (string.IsNullOrEmpty(stackTrace) ? string.Empty : "\n" + stackTrace));
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>This machine has no internet: NotReachable unless the host says otherwise.</summary>
        public static NetworkReachability internetReachability;

        static string DataPath;

        /// <summary>A folder that exists; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                DataPath = DataPath ?? Path.Combine(Path.GetTempPath(), "ZombieShooter");
                Directory.CreateDirectory(DataPath);
                return DataPath;
            }
            set { DataPath = value; }
        }

        internal static void RaiseLog(string text, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(text, stackTrace ?? string.Empty, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            internetReachability = NetworkReachability.NotReachable;
        }

        /// <summary>
        /// OpenURL only prints the address, and Quit only prints a line while the program keeps
        /// running; Unity opens the address and ends the player.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
        public static void Quit() { Console.WriteLine("Application.Quit"); }
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always Desktop, and the model is this machine's name; on a phone Unity reports Handheld
        /// and the phone's model.
        /// </summary>
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }
}
