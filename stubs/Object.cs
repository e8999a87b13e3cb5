/*
 * Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour,
 * MonoBehaviour, ScriptableObject and the serialization attributes. A destroyed object equals
 * null; Instantiate clones a hierarchy and points its serialized references into the clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Object> s_Doomed = new List<Object>();
        internal bool m_Dead;

        public string name;

        internal virtual bool dead { get { return m_Dead; } }

        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.dead;
            bool bNull = b is null || b.dead;
            if (aNull || bNull) return aNull && bNull;
            return (object)a == (object)b;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // -- Destroy takes effect at the end of the frame.
        public static void Destroy(Object obj) {
            if (obj != null && !s_Doomed.Contains(obj)) s_Doomed.Add(obj);
        }

        internal static void DestroyPending() {
            while (s_Doomed.Count > 0) {
                Object obj = s_Doomed[0];
                s_Doomed.RemoveAt(0);
                if (obj is GameObject go) go.Kill();
                else if (obj is Component c) c.Kill();
            }
        }

        public static void DontDestroyOnLoad(Object target) {
            Owner(target).m_Keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (GameObject go in s_Objects.ToArray()) {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components) {
                    if (c is T t && !c.m_Dead) found.Add(t);
                }
            }
            return found.ToArray();
        }

        // -- Instantiate
        public static T Instantiate<T>(T original) where T : Object {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            Transform from = Owner(original).transform;
            // Only the parent's position is added here, whereas Unity also applies the parent's
            // rotation and scale when placing the copy.
            Vector3 position = parent is null ? from.position : parent.position + from.position;
            return Instantiate(original, position, from.rotation, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(Owner(original), map);
            foreach (KeyValuePair<object, object> pair in map) {
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy is always activated, even when the original is inactive; Unity's clone
            // keeps the original's active state.
            copy.SetActive(true);
            return (T)map[original];
        }

        static GameObject Owner(Object obj) {
            // An object that is neither a GameObject nor a Component, such as a ScriptableObject,
            // fails this cast, while Unity's Instantiate clones it.
            return obj as GameObject ?? ((Component)obj).gameObject;
        }

        // Builds the copy inactive, so no Awake runs before the serialized fields are in.
        static GameObject Clone(GameObject from, Dictionary<object, object> map) {
            GameObject copy = new GameObject(from.name);
            copy.m_ActiveSelf = false;
            map[from] = copy;
            map[from.transform] = copy.transform;
            copy.transform.position = from.transform.position;
            copy.transform.rotation = from.transform.rotation;
            copy.transform.localScale = from.transform.localScale;
            foreach (Component c in from.m_Components) {
                if (c is Transform) continue;
                Component added = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(added);
                map[c] = added;
            }
            foreach (Transform child in from.transform.m_Children) {
                Clone(child.gameObject, map).transform.parent = copy.transform;
            }
            copy.m_ActiveSelf = from.m_ActiveSelf;
            return copy;
        }

        // Serialized fields are the public ones and those marked SerializeField, delegates aside.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Public fields marked NonSerialized, and readonly fields, are copied too,
                    // although Unity's serialization skips both.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map) {
            object mapped;
            if (value != null && map.TryGetValue(value, out mapped)) return mapped;
            IList list = value as IList;
            // Arrays and any other objects not in the map are shared with the original, and lists
            // get a new shallow copy; Unity deep-copies serializable arrays and plain serializable
            // classes.
            if (list == null || value is Array) return value;
            IList copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(Remap(item, map));
            return copy;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Keep;

        public Transform transform { get; private set; }

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            s_Objects.Add(this);
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy {
            get { return m_ActiveSelf && !m_Dead && (transform.m_Parent is null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            m_ActiveSelf = value;
            Awaken();
        }

        public T AddComponent<T>() where T : Component {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            Awaken();
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in m_Components) {
                if (c is T t && !c.m_Dead) return t;
            }
            return default(T);
        }

        public static GameObject Find(string name) {
            return s_Objects.Find(go => go.name == name && go.activeInHierarchy);
        }

        internal void Attach(Component c) {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        // Awake goes to each behaviour the first time its object is active.
        void Awaken() {
            if (!activeInHierarchy) return;
            foreach (Component c in m_Components.ToArray()) {
                if (c is MonoBehaviour b && !b.m_Awoken && activeInHierarchy) {
                    b.m_Awoken = true;
                    b.Send("Awake");
                }
            }
            foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.Awaken();
        }

        internal void Kill() {
            if (m_Dead) return;
            m_Dead = true;
            foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.Kill();
            foreach (Component c in m_Components.ToArray()) c.Kill();
            transform.parent = null;
            s_Objects.Remove(this);
        }
    }

    public class Component : Object {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        internal override bool dead { get { return m_Dead || m_GameObject.m_Dead; } }

        public T GetComponent<T>() {
            return m_GameObject.GetComponent<T>();
        }

        internal void Kill() {
            if (m_Dead) return;
            m_Dead = true;
            if (this is MonoBehaviour b && b.m_Awoken) b.Send("OnDestroy");
            if (!m_GameObject.m_Dead) m_GameObject.m_Components.Remove(this);
        }
    }

    /// <summary>
    /// Keeps world positions: moving a transform moves its children. A child does not turn with
    /// its parent, so localEulerAngles is the rotation itself.
    /// </summary>
    public class Transform : Component {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_Position;

        public Quaternion rotation { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position {
            get { return m_Position; }
            set { Move(value - m_Position); }
        }

        void Move(Vector3 delta) {
            m_Position += delta;
            foreach (Transform child in m_Children) child.Move(delta);
        }

        public Vector3 forward {
            get { return rotation.Forward(); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 localEulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Transform parent {
            get { return m_Parent; }
            set {
                if (m_Parent is not null) m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (value is not null) value.m_Children.Add(this);
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) {
            return m_Children[index];
        }

        /// <summary>
        /// Matches direct children by exact name only; unlike Unity's Transform.Find, it takes no
        /// slash-separated paths.
        /// </summary>
        public Transform Find(string name) {
            return m_Children.Find(child => child.gameObject.name == name);
        }

        public void LookAt(Transform target) {
            Vector3 direction = target.position - position;
            if (direction.magnitude > 1e-5f) forward = direction;
        }

        public void Translate(Vector3 translation) {
            position += translation;
        }
    }

    public class Behaviour : Component {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled {
            get { return m_Enabled; }
            // Only the flag changes; unlike Unity, no OnEnable or OnDisable message is sent.
            set { m_Enabled = value; }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_Awoken, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine co = new Coroutine(this, routine);
            Engine.s_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.m_Stopped = true;
        }

        public void StopAllCoroutines() {
            foreach (Coroutine co in Engine.s_Coroutines) {
                if (co.m_Owner == this) co.m_Stopped = true;
            }
        }

        internal void Send(string message, params object[] args) {
            MethodInfo method = Engine.FindMethod(GetType(), message);
            if (method == null) return;
            try {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject {
            // No Awake or OnEnable is sent here, unlike Unity's CreateInstance.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public sealed class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute {
        public string fileName;
    }
}
