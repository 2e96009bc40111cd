// Stand-in for the Unity engine: objects, components, transforms and the script base classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object {
        [SerializeField]
        private string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object {
            return Engine.Copy(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            var copy = Engine.Copy(original);
            var t = copy is GameObject ? ((GameObject)(Object)copy).transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object o) { Destroy(o, 0); }
        public static void Destroy(Object o, float t) { Engine.Destroy(o, t); }

        public static void DontDestroyOnLoad(Object o) {
            var go = o as GameObject ?? ((Component)o).gameObject;
            go.transform.root.gameObject.kept = true;
        }
    }

    public sealed class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        [SerializeField]
        private bool _activeSelf = true;
        internal bool live, kept;
        internal List<Component> components = new List<Component>();

        /// Made during a scene's build, it becomes live once the scene is built; otherwise at once.
        public GameObject(string name) {
            this.name = name;
            AddComponent<Transform>();
            Engine.Add(this);
        }
        internal GameObject() { }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(r.type) == null) {
                    AddComponent(r.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() {
            var own = GetComponent<T>();
            // The object's own component is returned even when the object itself is inactive,
            // whereas Unity's GetComponentInChildren only returns components on active objects.
            return own != null ? own : transform.children.Where(c => c.gameObject.activeInHierarchy)
                .Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        /// This object and every descendant, parents first.
        internal IEnumerable<GameObject> Tree() {
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    /// Keeps its place relative to its parent, so a child follows its parent's position and turn.
    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }
        public Transform root { get { return parent == null ? this : parent.root; } }

        public Vector3 position {
            // Ignores the parent's scale, unlike Unity, where a parent's scale also stretches the
            // child's offset; the setter inverts it the same way.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Inverse(parent.rotation) * (value - parent.position); }
        }
        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Inverse(parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        /// Keeps the world position and turn, as the engine does by default.
        public void SetParent(Transform p) {
            var pos = position;
            var rot = rotation;
            if (parent != null) {
                parent.children.Remove(this);
            }
            parent = p;
            if (p != null) {
                p.children.Add(this);
            }
            position = pos;
            rotation = rot;
            Engine.Refresh(gameObject);
        }
    }

    public class Behaviour : Component {
        [SerializeField]
        private bool _enabled = true;
        internal bool awoken, onEnabled, started;

        public bool enabled {
            get { return _enabled; }
            set { _enabled = value; Engine.Refresh(gameObject); }
        }
    }

    public class MonoBehaviour : Behaviour {
        /// Runs the first step at once, the rest in the frame loop after Update; stops with its object.
        public Coroutine StartCoroutine(IEnumerator routine) {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.Resume(c);
            if (c.stack.Count > 0) {
                Engine.coroutines.Add(c);
            }
            return c;
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int frame;
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
