// Stand-in for the Unity engine (UnityEngine), which cannot be had here: the host's side. It runs
// frames (Start, Update, Invoke, coroutines, OnGUI, end-of-frame destroys, scene loads), takes
// input, routes WWW requests to registered servers and keeps the drawn list and a log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static Dictionary<string, Func<string, Dictionary<string, string>, string>> servers = new Dictionary<string, Func<string, Dictionary<string, string>, string>>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static Dictionary<Coroutine, object> waits = new Dictionary<Coroutine, object>();
        static Dictionary<Coroutine, float> waitUntil = new Dictionary<Coroutine, float>();
        static Vector2? queuedClick;
        static bool releaseNext;
        static List<Action> nextInput = new List<Action>();

        public static List<string> log = new List<string>();
        public static List<string> errors = new List<string>();
        public static IReadOnlyList<Drawn> drawn => GUI.drawn;

        public static void Log(string line) { log.Add(line); }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components) c.isDestroyed = true;
            }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); servers.Clear(); scenes.Clear();
            waits.Clear(); waitUntil.Clear(); nextInput.Clear(); log.Clear(); errors.Clear(); GUI.drawn.Clear();
            Resources.registered.Clear();
            PlayerPrefs.Load(null);
            queuedClick = null; releaseNext = false; GUI.click = null;
            Input.mouse = Input.lastMouse = Vector3.zero; Input.mouseHeld = Input.mouseDown = Input.mouseUp = false;
            Input.touches.Clear(); Input.keysDown.Clear();
            SceneManager.active = ""; SceneManager.pending = null;
            Application.platform = RuntimePlatform.Android;
        }

        public static GameObject Prefab(string name) => new GameObject(name, true);
        public static void Register(string path, Object asset) { Resources.registered[path] = asset; }
        public static void Scene(string name, Action build) { scenes[name] = build; }
        public static void Server(string hostName, Func<string, Dictionary<string, string>, string> handler) { servers[hostName] = handler; }
        public static void PlayerPrefsFile(string path) { PlayerPrefs.Load(path); }
        /// <summary>The application quits: the engine writes the player prefs.</summary>
        public static void Quit() { PlayerPrefs.Save(); }

        /// <summary>The live scene object with that name, or null.</summary>
        public static GameObject Find(string name) => SceneObjects().FirstOrDefault(o => o.name == name);

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            LoadPendingScene();
        }

        // Input for the next frame.
        public static void Click(float x, float y)
        {
            queuedClick = new Vector2(x, y);
            MouseDown(new Vector2(x, Screen.height - y));
            releaseNext = true;
        }

        public static void MouseDown(Vector2 pixel) => nextInput.Add(() => { Input.mouse = Input.lastMouse = pixel; Input.mouseDown = Input.mouseHeld = true; });
        public static void MouseMove(Vector2 pixel) => nextInput.Add(() => Input.mouse = pixel);
        public static void MouseUp() => nextInput.Add(() => { Input.mouseUp = true; Input.mouseHeld = false; });
        public static void Touch(TouchPhase phase, Vector2 position, Vector2 delta) => nextInput.Add(() => Input.touches.Add(new Touch { phase = phase, position = position, deltaPosition = delta }));
        public static void Key(KeyCode key) => nextInput.Add(() => Input.keysDown.Add(key));

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.step);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.time += Time.step;
            foreach (Action a in nextInput) a();
            nextInput.Clear();
            GUI.click = queuedClick;
            queuedClick = null;

            foreach (MonoBehaviour b in Live())
                if (!b.started && b.enabled)
                {
                    b.started = true;
                    // Each behaviour's Start runs in the first frame in which it is live and
                    // enabled, before any Update in that frame.
                    if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            foreach (MonoBehaviour b in Live()) if (b.started && b.enabled && b && b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (Invocation inv in invokes.ToList())
            {
                if (!inv.owner) { invokes.Remove(inv); continue; }
                if (Time.time + 1e-4f < inv.due) continue;
                if (inv.repeat < 0f) invokes.Remove(inv);
                else inv.due += Math.Max(inv.repeat, Time.step);
                Call(inv.owner, inv.method);
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);

            GUI.drawn.Clear();
            foreach (MonoBehaviour b in Live().Where(b => b.started && b.enabled && Method(b.GetType(), "OnGUI") != null).OrderBy(b => b.guiDepth).ToList())
            {
                if (!b) continue;
                GUI.Reset();
                // OnGUI runs once per behaviour per frame here, whereas Unity calls it several
                // times per frame: once for layout, once for repaint and once for each input
                // event.
                Call(b, "OnGUI");
                b.guiDepth = GUI.depth;
            }
            GUI.click = null;

            ProcessDestroys();
            // The scene is replaced at the end of the frame that asked for it, whereas
            // SceneManager.LoadScene in Unity completes in the next frame.
            LoadPendingScene();

            Input.lastMouse = Input.mouse;
            Input.mouseDown = Input.mouseUp = false;
            Input.touches.Clear();
            Input.keysDown.Clear();
            if (releaseNext)
            {
                releaseNext = false;
                MouseUp();
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.isDestroyed).ToList();

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour b in go.Behaviours()) if (b.awoken && !b.isDestroyed) list.Add(b);
            return list;
        }

        static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static object Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException);
                return null;
            }
        }

        static void Error(Exception e)
        {
            errors.Add(e.ToString());
            Log("error " + e.GetType().Name + ": " + e.Message);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && b) Call(b, "OnEnable");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Error(new InvalidOperationException("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"));
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (waitUntil.TryGetValue(c, out float until)) return Time.time + 1e-4f >= until;
            if (waits.TryGetValue(c, out object w)) return w is Coroutine inner ? inner.done : Time.frameCount > (int)w;
            return true;
        }

        static void Advance(Coroutine c)
        {
            waits.Remove(c);
            waitUntil.Remove(c);
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Error(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                return;
            }
            object current = c.routine.Current;
            // Any yielded value other than WaitForSeconds or Coroutine waits one frame here. An
            // AsyncOperation or CustomYieldInstruction therefore resumes in the next frame whether
            // or not it has finished, unlike Unity, which waits for it to finish.
            if (current is WaitForSeconds wait) waitUntil[c] = Time.time + wait.seconds;
            else if (current is Coroutine inner) waits[c] = inner;
            else waits[c] = Time.frameCount;
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj is GameObject go) DestroyTree(go);
                else if (obj is Component comp && !comp.isDestroyed)
                {
                    // Only OnDestroy is called here, whereas Unity first calls OnDisable on an
                    // enabled behaviour of an active object.
                    if (comp is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                    comp.isDestroyed = true;
                }
                else obj.isDestroyed = true;
            }
        }

        static void DestroyTree(GameObject root)
        {
            if (root.isDestroyed) return;
            root.transform.parent = null;
            foreach (GameObject go in root.Hierarchy())
            {
                // OnDisable is skipped here too, whereas Unity calls it before OnDestroy on each
                // enabled behaviour of an active object.
                foreach (MonoBehaviour b in go.Behaviours()) if (b.awoken) Call(b, "OnDestroy");
                go.isDestroyed = true;
                foreach (Component c in go.components) c.isDestroyed = true;
                objects.Remove(go);
            }
        }

        static void LoadPendingScene()
        {
            if (SceneManager.pending == null) return;
            string name = SceneManager.pending;
            SceneManager.pending = null;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyTree(go);
            SceneManager.active = name;
            Log("scene " + name);
            if (scenes.TryGetValue(name, out Action build)) build();
        }

        internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.transform.position = position;
            root.transform.rotation = rotation;
            foreach (Object clone in map.Values)
                if (clone is Component comp && !(comp is Transform)) Remap(comp, map);
            foreach (GameObject go in root.Hierarchy())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour b in go.Behaviours()) if (b && go) Enable(b);
            return root;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false) { tag = source.tag, active = source.active };
            go.transform.position = source.transform.position;
            go.transform.localScale = source.transform.localScale;
            go.transform.rotation = source.transform.rotation;
            go.transform.parent = parent;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, including private and unserialized ones;
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // initial values.
                Component clone = (Component)memberwiseClone.Invoke(c, null);
                clone.gameObject = go;
                clone.isDestroyed = false;
                if (clone is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                    b.guiDepth = 0;
                }
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void Remap(Component clone, Dictionary<Object, Object> map)
        {
            for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(clone, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(clone, copy);
                    }
                    else if (value is IList list && !(value is Array)) f.SetValue(clone, Activator.CreateInstance(value.GetType(), list));
                }
        }
    }
}
