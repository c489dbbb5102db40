// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform. The life cycle behind them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string Name = string.Empty;
        internal bool Destroyed;
        internal bool IsAsset;

        public virtual string name { get { return Name; } set { Name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed, bNull = b is null || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && !o.Destroyed; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && Destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Unity writes the full type name here, as in "Cube (UnityEngine.GameObject)"; this stub
        /// gives the short name, "Cube (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            if (original is Component c)
                return World.Clone(c.gameObject).GetComponent(c.GetType());
            return World.Clone((GameObject)original);
        }

        public static void Destroy(Object obj) { World.Pending.Add(obj); }
        public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when a new scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in World.Find<T>(false)) return found;
            return null;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        /// <summary>
        /// A plain field that takes any string; Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            World.Objects.Add(this);
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return ActiveSelf; } }
        public bool activeInHierarchy { get { return ActiveSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) { World.SetActive(this, value); }
        public bool CompareTag(string other) { return tag == other; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return World.AddComponent(this, type, true); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return Components.Find(c => type.IsInstanceOfType(c) && !c.Destroyed); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            World.Collect(this, includeInactive, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            World.SendMessage(this, methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>An active object by name, or by a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in World.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (path.Length == 1 && go.name == name) return go;
                if (go.transform.parent is null && go.name == path[0])
                {
                    Transform found = go.transform.Find(name.Substring(path[0].Length + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return World.Objects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
    }

    public class Behaviour : Component
    {
        bool Enabled = true;
        internal bool Awoken, OnEnableCalled, Started;

        public bool enabled
        {
            get { return Enabled; }
            set
            {
                Enabled = value;
                if (gameObject.activeInHierarchy && !IsAsset && Awoken) World.Wake(this, value);
            }
        }

        public bool isActiveAndEnabled { get { return Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in World.Coroutines)
                if (c.Routine == routine) c.Stopped = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in World.Coroutines)
                if (c.Owner == this) c.Stopped = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform Parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return Parent is null ? localPosition : Parent.TransformPoint(localPosition); }
            set { localPosition = Parent is null ? value : Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return Parent is null ? localRotation : Parent.rotation * localRotation; }
            set { localRotation = Parent is null ? value : Quaternion.Inverse(Parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return Parent is null ? localScale : Vector3.Scale(Parent.lossyScale, localScale); } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return Parent; } set { SetParent(value); } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }
        public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (!(Parent is null)) Parent.Children.Remove(this);
            Parent = newParent;
            if (!(Parent is null)) Parent.Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = Parent is null ? Vector3.one : Parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            World.ActivityChanged(gameObject, wasActive);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (point - position), s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

        /// <summary>A child by name or path, inactive ones too.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.Children.Find(c => c.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public Transform FindChild(string path) { return Find(path); }
    }

    /// <summary>
    /// Both values are only stored here and never move the transform; in Unity, setting
    /// anchoredPosition changes the object's local position.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
