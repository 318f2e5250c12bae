// Stands in for the Unity engine's player loop: the driving API the host and the tests use
// (frames on a 1/60 s clock, scene building, prefabs, input), and the message dispatch
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnMouse*), Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandIn
{
    public static class Engine
    {
        sealed class InvokeEntry
        {
            internal MonoBehaviour target;
            internal string method;
            internal double due;
            internal double repeat;
        }

        const double Eps = 1e-6;
        static int nextId;
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<UnityEngine.Coroutine> coroutines = new List<UnityEngine.Coroutine>();
        static readonly List<UnityEngine.Object> toDestroy = new List<UnityEngine.Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        static string resourcesRoot = Path.GetFullPath("Assets/Resources");
        static TouchPhase? queuedTouch;
        static Action queuedPointer;
        static GameObject pressed;
        static Button pressedButton;
        internal static string pendingScene;

        internal static event Action Resetting;
        internal static event Action<float> Tick;

        internal const float ParticleSeconds = 1f;
        // Every web request goes to this machine, never to the address written in the code.
        public static string ServerOverride { get; set; } = Environment.GetEnvironmentVariable("UNITY_STANDIN_SERVER") ?? "http://127.0.0.1:8765";
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;
        public static string ActiveScene { get; private set; } = "";
        internal static int Frame { get; private set; }
        internal static double Clock { get; private set; }

        public static string ResourcesRoot
        {
            get { return resourcesRoot; }
            set
            {
                resourcesRoot = value;
                Resources.ClearCache();
            }
        }

        // Live scene objects, DontDestroyOnLoad ones included, in creation order.
        public static IEnumerable<GameObject> Objects
        {
            get { return all.Where(g => !g.destroyed && !g.IsAsset).ToList(); }
        }

        public static GameObject Find(string name)
        {
            List<GameObject> named = Objects.Where(g => g.name == name).ToList();
            return named.FirstOrDefault(g => g.activeInHierarchy) ?? named.FirstOrDefault();
        }

        public static void Seed(int seed)
        {
            UnityEngine.Random.Seed(seed);
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcesPath, GameObject template)
        {
            if (template.transform.parent == null && !template.assetRoot)
            {
                template.assetRoot = true;
                template.RefreshTree();
            }
            prefabs[resourcesPath] = template;
        }

        // An object outside every scene: no messages, never updated, survives loads.
        public static GameObject CreateAsset(string name)
        {
            GameObject go = new GameObject(name);
            go.assetRoot = true;
            return go;
        }

        internal static GameObject Prefab(string path)
        {
            return prefabs.TryGetValue(path, out GameObject go) && go != null ? go : null;
        }

        // An asset bundle here is the folder its prefabs are registered under.
        internal static bool HasBundle(string folder)
        {
            return prefabs.Keys.Any(k => k.StartsWith(folder + "/"));
        }

        // Destroys everything but the registered prefabs, without messages, and starts the clock anew.
        public static void Reset(string dataDir)
        {
            HashSet<GameObject> keep = new HashSet<GameObject>();
            foreach (GameObject p in prefabs.Values)
            {
                if (p != null)
                {
                    foreach (Transform t in p.GetComponentsInChildren<Transform>(true))
                    {
                        keep.Add(t.gameObject);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                if (!keep.Contains(go))
                {
                    go.destroyed = true;
                    foreach (Component c in go.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            all.RemoveAll(g => g.destroyed);
            behaviours.Clear();
            pending.Clear();
            invokes.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            deferDepth = 0;
            pendingScene = null;
            ActiveScene = "";
            queuedTouch = null;
            queuedPointer = null;
            pressed = null;
            pressedButton = null;
            Input.touching = false;
            Input.keyDown = KeyCode.None;
            Input.pointer = Vector3.zero;
            Frame = 0;
            Clock = 0;
            UnityEngine.Time.time = 0f;
            Resetting?.Invoke();
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            PlayerPrefs.Load(Path.Combine(dataDir, "playerprefs.json"));
        }

        public static void LoadScene(string name)
        {
            DestroyQueued();
            Load(name);
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(seconds > 0f ? 1 : 0, (int)Math.Round(seconds * 60.0));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            Frame++;
            Clock = Frame / 60.0;
            UnityEngine.Time.time = (float)Clock;
            // Every frame lasts exactly 1/60 s here, so after frame 90 the clock reads 1.5 s; in
            // Unity deltaTime follows the real frame time.
            UnityEngine.Time.deltaTime = 1f / 60f;
            DispatchInput();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.onEnabled && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.onEnabled && b.started)
                {
                    Send(b, "Update");
                }
            }
            RunInvokes();
            RunCoroutines();
            Guard("Engine.Tick", () => Tick?.Invoke(UnityEngine.Time.deltaTime));
            DestroyQueued();
            if (pendingScene != null)
            {
                Load(pendingScene);
            }
            if (Input.phase == TouchPhase.Ended)
            {
                Input.touching = false;
            }
            Input.keyDown = KeyCode.None;
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Load(string name)
        {
            pendingScene = null;
            foreach (GameObject go in Objects)
            {
                if (go.transform.parent == null && !go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new InvalidOperationException("No builder registered for scene '" + name + "'");
            }
            ActiveScene = name;
            BeginDefer();
            try
            {
                build();
            }
            finally
            {
                EndDefer();
            }
            // What destroyed itself in Awake (a duplicate singleton) is gone before any Start.
            DestroyQueued();
        }

        // Input: each call queues one event and runs one frame.
        public static void TouchBegin(Vector3 screenPos)
        {
            Touch(TouchPhase.Began, screenPos);
        }

        public static void TouchMove(Vector3 screenPos)
        {
            Touch(TouchPhase.Moved, screenPos);
        }

        public static void TouchEnd(Vector3 screenPos)
        {
            Touch(TouchPhase.Ended, screenPos);
        }

        static void Touch(TouchPhase phase, Vector3 pos)
        {
            queuedTouch = phase;
            Input.pointer = pos;
            Step();
        }

        // A tap on a UI button: the touch goes to the button (the EventSystem), not to the
        // colliders behind it, and the button clicks when the finger lifts.
        public static void PressButton(Button button)
        {
            Vector3 p = ScreenPoint(button.transform.position);
            pressedButton = button;
            Touch(TouchPhase.Began, p);
            Touch(TouchPhase.Ended, p);
        }

        // The screen point of a world point, through the main camera.
        public static Vector3 ScreenPoint(Vector3 world)
        {
            return Camera.main.WorldToScreenPoint(world);
        }

        public static void KeyDown(KeyCode key)
        {
            Input.keyDown = key;
            Step();
        }

        public static void PointerDown(GameObject go, Vector2 pos)
        {
            Pointer(pos, () => Handle<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData { position = pos, pressPosition = pos })));
        }

        public static void PointerDrag(GameObject go, Vector2 from, Vector2 to)
        {
            // Begin, drag and end all arrive in one frame, with no drag threshold and a zero
            // delta, where Unity spreads them over the frames of the movement.
            Pointer(to, () =>
            {
                Handle<IBeginDragHandler>(go, h => h.OnBeginDrag(new PointerEventData { position = from, pressPosition = from }));
                Handle<IDragHandler>(go, h => h.OnDrag(new PointerEventData { position = to, pressPosition = from }));
                Handle<IEndDragHandler>(go, h => h.OnEndDrag(new PointerEventData { position = to, pressPosition = from }));
            });
        }

        public static void PointerUp(GameObject go, Vector2 pos)
        {
            Pointer(pos, () => Handle<IPointerUpHandler>(go, h => h.OnPointerUp(new PointerEventData { position = pos, pressPosition = pos })));
        }

        static void Pointer(Vector2 pos, Action dispatch)
        {
            Input.pointer = pos;
            queuedPointer = dispatch;
            Step();
        }

        /// <summary>
        /// Only the components on go itself get the event; Unity's event system passes it up to the
        /// nearest parent that has a handler.
        /// </summary>
        static void Handle<T>(GameObject go, Action<T> call)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.enabled))
                {
                    Guard(c.GetType().Name + "." + typeof(T).Name, () => call(h));
                }
            }
        }

        static void DispatchInput()
        {
            if (queuedTouch.HasValue)
            {
                Input.touching = true;
                Input.phase = queuedTouch.Value;
                queuedTouch = null;
            }
            else if (Input.touching)
            {
                Input.phase = TouchPhase.Stationary;
            }
            if (Input.touching)
            {
                if (Input.phase == TouchPhase.Began)
                {
                    pressed = pressedButton == null ? HitTest(Input.pointer) : null;
                    SendAll(pressed, "OnMouseDown");
                }
                else if (Input.phase == TouchPhase.Ended)
                {
                    // Only OnMouseUp is sent on lift; Unity also sends OnMouseUpAsButton when the
                    // touch ends over the same collider, and OnMouseEnter, OnMouseOver and
                    // OnMouseExit never come from here.
                    SendAll(pressed, "OnMouseUp");
                    pressed = null;
                    Button button = pressedButton;
                    pressedButton = null;
                    if (button != null)
                    {
                        Guard("Button.onClick", button.Press);
                    }
                }
                else
                {
                    SendAll(pressed, "OnMouseDrag");
                }
            }
            Action pointer = queuedPointer;
            queuedPointer = null;
            pointer?.Invoke();
        }

        // The enabled, active BoxCollider2D whose box holds the screen point's world point; the
        // last created wins.
        static GameObject HitTest(Vector3 screen)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return null;
            }
            Vector3 p = camera.ScreenToWorldPoint(screen);
            BoxCollider2D hit = null;
            foreach (GameObject go in Objects)
            {
                BoxCollider2D box = go.GetComponent<BoxCollider2D>();
                if (box != null && box.enabled && go.activeInHierarchy && (hit == null || box.id > hit.id))
                {
                    // The box is tested as axis-aligned, ignoring the object's rotation, which
                    // Unity's 2D collider test follows.
                    Vector3 scale = go.transform.lossyScale;
                    Vector3 c = go.transform.position + (Vector3)box.offset;
                    if (Math.Abs(p.x - c.x) <= Math.Abs(box.size.x * scale.x) / 2f
                        && Math.Abs(p.y - c.y) <= Math.Abs(box.size.y * scale.y) / 2f)
                    {
                        hit = box;
                    }
                }
            }
            return hit == null ? null : hit.gameObject;
        }

        static void SendAll(GameObject go, string message)
        {
            if (go != null && go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.destroyed && b.awoken)
                    {
                        Send(b, message);
                    }
                }
            }
        }

        // ---- Object bookkeeping ----

        internal static int NextId()
        {
            return ++nextId;
        }

        internal static void Register(GameObject go)
        {
            all.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour b)
        {
            behaviours.Add(b);
        }

        internal static bool Deferring
        {
            get { return deferDepth > 0; }
        }

        internal static void BeginDefer()
        {
            deferDepth++;
        }

        // Runs the deferred Awake/OnEnable, by object creation order, once the outermost build ends.
        internal static void EndDefer()
        {
            if (--deferDepth > 0)
            {
                return;
            }
            while (pending.Count > 0)
            {
                List<MonoBehaviour> batch = pending.OrderBy(b => b.gameObject == null ? int.MaxValue : b.gameObject.id).ToList();
                pending.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.deferred = false;
                }
                foreach (MonoBehaviour b in batch)
                {
                    b.Refresh();
                }
            }
        }

        internal static void Defer(MonoBehaviour b)
        {
            if (!b.deferred)
            {
                b.deferred = true;
                pending.Add(b);
            }
        }

        internal static void QueueDestroy(UnityEngine.Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        static void DestroyQueued()
        {
            while (toDestroy.Count > 0)
            {
                UnityEngine.Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // OnDisable then OnDestroy (for what was awake), then the objects are gone.
        static void DestroyNow(UnityEngine.Object o)
        {
            // Destroying a Transform silently does nothing here; Unity refuses it too but logs an
            // error.
            if (o == null || o is Transform)
            {
                return;
            }
            Component single = o as Component;
            GameObject root = o as GameObject;
            List<Component> comps = single != null
                ? new List<Component> { single }
                : root.GetComponentsInChildren<Component>(true).ToList();
            foreach (Component c in comps)
            {
                if (c is MonoBehaviour b && b.onEnabled)
                {
                    b.onEnabled = false;
                    Send(b, "OnDisable");
                }
            }
            foreach (Component c in comps)
            {
                if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                {
                    Send(b, "OnDestroy");
                }
            }
            if (single != null)
            {
                single.gameObject.components.Remove(single);
                single.destroyed = true;
                return;
            }
            if (root == null)
            {
                o.destroyed = true;
                return;
            }
            Transform parent = root.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(root.transform);
            }
            foreach (Component c in comps)
            {
                c.destroyed = true;
                c.gameObject.destroyed = true;
            }
        }

        // ---- Messages ----

        static MethodInfo FindMethod(Type type, string name)
        {
            (Type, string) key = (type, name);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                methods[key] = m;
            }
            return m;
        }

        // Calls a message if the behaviour has it (private ones too; the most derived one wins).
        internal static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m != null)
            {
                Call(b, m);
            }
        }

        static void Call(MonoBehaviour b, MethodInfo m)
        {
            object result = null;
            Guard(b.GetType().Name + "." + m.Name, () => result = m.Invoke(b, null));
            if (result is IEnumerator routine)
            {
                StartCoroutine(b, routine);
            }
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        static void Guard(string where, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Console.Error.WriteLine("Exception in " + where + ": " + inner);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = b, method = method, due = Clock + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            invokes.RemoveAll(e => e.target == b && e.method == method);
        }

        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return invokes.Any(e => e.target == b && e.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.Where(e => e.due <= Clock + Eps).OrderBy(e => e.due).ToList())
            {
                if (!invokes.Contains(e))
                {
                    continue;
                }
                if (e.repeat > 0)
                {
                    e.due += e.repeat;
                }
                else
                {
                    invokes.Remove(e);
                }
                if (e.target.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                MethodInfo m = FindMethod(e.target.GetType(), e.method);
                if (m == null)
                {
                    Console.Error.WriteLine("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
                else
                {
                    Call(e.target, m);
                }
            }
        }

        // ---- Coroutines ----

        internal static UnityEngine.Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!b.Live)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            UnityEngine.Coroutine co = new UnityEngine.Coroutine { owner = b };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (UnityEngine.Coroutine co in coroutines)
            {
                if (co.owner == b)
                {
                    co.done = true;
                }
            }
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Advance(UnityEngine.Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more = false;
                Guard(co.owner.GetType().Name + " coroutine", () => more = top.MoveNext());
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                int frame = Frame;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    double until = Clock + w.seconds;
                    co.waitFor = () => Frame > frame && Clock >= until - Eps;
                }
                else if (y is UnityEngine.Coroutine other)
                {
                    co.waitFor = () => other.done;
                }
                else if (y is UnityEngine.Networking.UnityWebRequestAsyncOperation op)
                {
                    co.waitFor = op.done;
                }
                else if (y is WWW www)
                {
                    co.waitFor = () => www.isDone;
                }
                else
                {
                    // Any other yielded value resumes one frame later; in Unity WaitForEndOfFrame
                    // resumes at the end of the same frame.
                    co.waitFor = () => Frame > frame;
                }
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (UnityEngine.Coroutine co in coroutines.ToArray())
            {
                if (!co.done && !co.owner.Live)
                {
                    co.done = true;
                }
                if (!co.done && co.waitFor())
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Web ----

        // Points a web address at ServerOverride (scheme, host and port); local files stay.
        // Without a server stand-in the request fails: it never goes to the address in the code.
        internal static string Rewrite(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || (u.Scheme != "http" && u.Scheme != "https"))
            {
                return url;
            }
            if (string.IsNullOrEmpty(ServerOverride))
            {
                throw new InvalidOperationException("No server stand-in set (Engine.ServerOverride); request to " + url + " not sent");
            }
            Uri server = new Uri(ServerOverride);
            return new UriBuilder(u) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri.AbsoluteUri;
        }
    }
}
