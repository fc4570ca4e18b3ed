// Stand-in for the Unity engine (UnityEngine), which is not on this machine. It is not Unity: only the
// members this stage calls, and FrameLoop, a small frame loop that a host steps on simulated time in
// place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject (string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public void SetActive (bool value) {
            activeSelf = value;
        }

        bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T> () where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            FrameLoop.Add(component as MonoBehaviour);
            return component;
        }

        public T GetComponent<T> () where T : Component {
            return components.Find(component => component is T) as T;
        }

        public static GameObject Find (string name) {
            return scene.Find(obj => obj.name == name && obj.activeInHierarchy);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T> () where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable {
        readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Transform Find (string name) {
            return children.Find(child => child.name == name);
        }

        public void SetParent (Transform parent) {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator () {
            return children.GetEnumerator();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class Collider : Component {
        public bool enabled = true;
    }

    public class Animator : Behaviour {
        public string state;

        public void Play (string stateName) {
            state = stateName;
        }
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine (IEnumerator routine) {
            return FrameLoop.Run(routine);
        }
    }

    public class YieldInstruction {
    }

    public class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds (float seconds) {
            this.seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction {
        internal IEnumerator routine;
        internal bool done;
        internal Coroutine wait_for;
        internal float resume_at;
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute (string header) {
        }
    }

    public class SerializeField : Attribute {
    }

    public class TextAsset : Object {
        public string text;
    }

    public static class Resources {
        // path is relative to the Resources folder beside the program, without the file's extension.
        public static T Load<T> (string path) where T : Object {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
            return files.Length == 0 ? null : new TextAsset { text = File.ReadAllText(files[0]) } as T;
        }
    }

    // In place of the Unity player. Each Step is one frame: new components' Start, then every Update,
    // then the coroutines whose wait is over.
    public static class FrameLoop {
        static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        // Each started component's Update, found once.
        static readonly List<Action> updates = new List<Action>();
        static readonly List<Coroutine> waiting = new List<Coroutine>();
        public static float time { get; private set; }
        public static bool Waiting => waiting.Count > 0;

        // Forgets the coroutines, the components and the scene's objects, as loading a scene does.
        public static void Clear () {
            time = 0;
            starting.Clear();
            updates.Clear();
            waiting.Clear();
            GameObject.scene.Clear();
            SceneManagement.SceneManager.loaded = null;
        }

        public static void Step (float seconds) {
            time += seconds;
            // What starts during this frame waits for the next one at least.
            Coroutine[] due = waiting.ToArray();
            foreach (MonoBehaviour behaviour in starting.ToArray()) {
                starting.Remove(behaviour);
                MethodInfo update = Find(behaviour, "Update");
                if (update != null) {
                    updates.Add(() => update.Invoke(behaviour, null));
                }
                if (Find(behaviour, "Start")?.Invoke(behaviour, null) is IEnumerator routine) {
                    Run(routine);
                }
            }
            foreach (Action update in updates.ToArray()) {
                update();
            }
            foreach (Coroutine coroutine in due) {
                if (coroutine.wait_for != null ? coroutine.wait_for.done : time >= coroutine.resume_at) {
                    Resume(coroutine);
                }
            }
        }

        internal static void Add (MonoBehaviour behaviour) {
            if (behaviour != null) {
                starting.Add(behaviour);
            }
        }

        internal static Coroutine Run (IEnumerator routine) {
            Coroutine coroutine = new Coroutine { routine = routine };
            Resume(coroutine);
            return coroutine;
        }

        // Runs the routine up to its next yield, and keeps it waiting for what it yielded: null is
        // the next frame.
        static void Resume (Coroutine coroutine) {
            waiting.Remove(coroutine);
            if (!coroutine.routine.MoveNext()) {
                coroutine.done = true;
                return;
            }
            object current = coroutine.routine.Current;
            coroutine.wait_for = current as Coroutine;
            coroutine.resume_at = current is WaitForSeconds wait ? time + wait.seconds : time;
            waiting.Add(coroutine);
        }

        // Unity finds Start and Update by name, whatever their access.
        static MethodInfo Find (MonoBehaviour behaviour, string method) {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
                MethodInfo info = type.GetMethod(method, flags, null, Type.EmptyTypes, null);
                if (info != null) {
                    return info;
                }
            }
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        // The scene asked for last; there is no other scene to load here.
        public static string loaded { get; internal set; }

        public static void LoadScene (string name) {
            loaded = name;
        }
    }
}
