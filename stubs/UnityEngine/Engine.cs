// Stand-in for the Unity engine: the frame loop, messages, copies, destroys, scenes, time, input and log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// The player's part of the engine, driven by the host: scenes, prefabs and the frames.
    public static class Engine {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<KeyValuePair<GameObject, float>> destroys = new List<KeyValuePair<GameObject, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static bool building;
        static string nextScene;

        public static int Frame { get; private set; }
        public static string Scene { get; private set; }
        public static bool HasQuit { get; internal set; }

        public static void Register(string name, Action build) { scenes[name] = build; }

        /// Takes a tree made during a scene's build out of the loop, to be copied by Instantiate.
        public static GameObject Prefab(GameObject root) {
            foreach (var g in root.Tree()) {
                pending.Remove(g);
            }
            return root;
        }

        /// The live components of active objects, or of all live objects.
        public static IEnumerable<T> All<T>(bool includeInactive = false) {
            return objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        /// Destroys everything, then forgets scenes, time and input, as a new start of the player.
        public static void Reset() {
            foreach (var g in objects.Where(g => g.transform.parent == null).Reverse().ToList()) {
                DestroyNow(g);
            }
            pending.Clear();
            destroys.Clear();
            coroutines.Clear();
            scenes.Clear();
            Physics2D.Reset();
            Input.Reset();
            Frame = 0;
            Scene = nextScene = null;
            HasQuit = false;
        }

        internal static void Add(GameObject g) {
            if (building) {
                pending.Add(g);
            } else {
                g.live = true;
                objects.Add(g);
            }
        }

        internal static void Load(string name) {
            if (!scenes.ContainsKey(name)) {
                throw new ArgumentException("No scene registered as '" + name + "'");
            }
            nextScene = name;
        }

        /// One frame: Start, Update, coroutines, LateUpdate, physics, destroys, then a scene load.
        public static void Step() {
            Frame++;
            var live = objects.ToList();
            foreach (var b in Behaviours(live).Where(b => !b.started)) {
                b.started = true;
                Send(b, "Start");
            }
            Broadcast(live, "Update");
            foreach (var c in coroutines.ToList()) {
                if (c.frame < Frame && Time.time >= c.resumeAt && coroutines.Contains(c)) {
                    Resume(c);
                }
            }
            coroutines.RemoveAll(c => c.stack.Count == 0);
            Broadcast(live, "LateUpdate");
            Physics2D.Step();
            foreach (var d in destroys.Where(d => d.Value <= Time.time).ToList()) {
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            if (nextScene != null) {
                foreach (var g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) {
                    DestroyNow(g);
                }
                Scene = nextScene;
                nextScene = null;
                building = true;
                scenes[Scene]();
                building = false;
                var made = pending.ToList();
                pending.Clear();
                made.ForEach(Add);
                foreach (var g in made.Where(g => g.transform.parent == null)) {
                    Refresh(g);
                }
            }
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Behaviours(List<GameObject> gs) {
            return gs.SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(b => b.onEnabled);
        }

        static void Broadcast(List<GameObject> gs, string message) {
            foreach (var b in Behaviours(gs)) {
                Send(b, message);
            }
        }

        /// Sends a message to every enabled script on one object.
        internal static void SendAll(GameObject g, string message, object arg) {
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.onEnabled).ToList()) {
                Send(b, message, arg);
            }
        }

        /// Finds the method by name at any access level; a script's error is logged and the frame goes on.
        static void Send(MonoBehaviour b, string message, params object[] args) {
            var key = Tuple.Create(b.GetType(), message);
            MethodInfo m;
            if (!messages.TryGetValue(key, out m)) {
                for (var t = b.GetType(); t != null && m == null; t = t.BaseType) {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message);
                }
                messages[key] = m;
            }
            if (m != null) {
                try {
                    m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                } catch (TargetInvocationException e) {
                    Console.Error.WriteLine("Exception in " + b + "." + message + ": " + e.InnerException);
                }
            }
        }

        /// Brings each script of the tree in line with its object: Awake once, OnEnable and OnDisable.
        internal static void Refresh(GameObject root) {
            foreach (var g in root.Tree().ToList()) {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) {
                    if (g.live && g.activeInHierarchy && !b.awoken) {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    var on = g.live && g.activeInHierarchy && b.enabled;
                    if (on && !b.onEnabled) {
                        b.onEnabled = true;
                        Send(b, "OnEnable");
                    } else if (!on && b.onEnabled) {
                        b.onEnabled = false;
                        coroutines.RemoveAll(c => c.owner == b);
                        Send(b, "OnDisable");
                    }
                }
            }
        }

        internal static void Resume(Coroutine c) {
            c.frame = Frame;
            while (c.stack.Count > 0) {
                var top = c.stack.Peek();
                try {
                    if (!top.MoveNext()) {
                        c.stack.Pop();
                        continue;
                    }
                } catch (Exception e) {
                    Console.Error.WriteLine("Exception in coroutine of " + c.owner + ": " + e);
                    c.stack.Clear();
                    return;
                }
                var wait = top.Current as WaitForSeconds;
                if (top.Current is IEnumerator) {
                    c.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                c.resumeAt = wait != null ? Time.time + wait.seconds : 0;
                return;
            }
        }

        internal static void Destroy(Object o, float delay) {
            destroys.Add(new KeyValuePair<GameObject, float>((GameObject)o, Time.time + delay));
        }

        static void DestroyNow(GameObject root) {
            if (root.destroyed) {
                return;
            }
            var tree = root.Tree().ToList();
            tree.ForEach(g => g.live = false);
            root.transform.SetParent(null);
            foreach (var g in tree) {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                objects.Remove(g);
                pending.Remove(g);
            }
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        /// Copies the tree with its serialized field values; references inside it point at the copy.
        internal static T Copy<T>(T original) where T : Object {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            foreach (var g in source.Tree()) {
                var copy = new GameObject();
                map[g] = copy;
                foreach (var c in g.components) {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.gameObject = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (var pair in map) {
                CopyFields(pair.Key, pair.Value, map);
            }
            foreach (var g in source.Tree()) {
                var t = ((GameObject)map[g]).transform;
                if (g != source) {
                    t.parent = (Transform)map[g.transform.parent];
                    t.parent.children.Add(t);
                }
                Add((GameObject)map[g]);
            }
            Refresh((GameObject)map[source]);
            return (T)map[original];
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            for (var t = from.GetType(); t != null; t = t.BaseType) {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly) {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map) {
            Object mapped;
            if (v is Object) {
                return map.TryGetValue((Object)v, out mapped) ? mapped : v;
            }
            if (v is Delegate) {
                return null;
            }
            if (v is Array) {
                var a = (Array)((Array)v).Clone();
                for (var i = 0; i < a.Length; i++) {
                    a.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return a;
            }
            if (v is IList && v.GetType().IsGenericType) {
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) {
                    list.Add(CopyValue(e, map));
                }
                return list;
            }
            if (v != null && v.GetType().IsClass && v.GetType().IsDefined(typeof(SerializableAttribute), false) && !(v is string)) {
                var copy = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }

    public static class Time {
        public static float deltaTime { get { return 1f / 60; } }
        public static float time { get { return Engine.Frame / 60f; } }
    }

    public static class Input {
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// Set by the host: a press is down for the next frame, an axis holds its value.
        public static void Press(string name) { down.Add(name); }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetKeyDown(string name) { return down.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString().ToLowerInvariant()); }
        public static float GetAxis(string name) {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0;
        }

        internal static void EndFrame() { down.Clear(); }
        internal static void Reset() { down.Clear(); axes.Clear(); }
    }

    public static class Application {
        public static void Quit() { Engine.HasQuit = true; }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// Loads at the end of the frame: every object not kept is destroyed, then the scene is built.
        public static void LoadScene(string name) { Engine.Load(name); }
    }
}
