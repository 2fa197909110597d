// Stand-in for Unity: the host's side of the engine. The start and the tests register the scenes of the build list,
// feed input and let game time pass; each frame calls the scripts' messages in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Each Step advances time by this fixed 0.02 s and runs FixedUpdate exactly once. Unity's
        /// frames vary in length and may run FixedUpdate several times or not at all.
        /// </summary>
        public const float deltaTime = 0.02f;
        public static bool quit, mouseHeld;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int scene = -1, pendingScene = -1;
        static int frame;
        static bool building, wasHeld;
        static GameObject mouseTarget;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static double time => frame * (double)deltaTime;

        public static void Reset()
        {
            Clear();
            scenes.Clear();
            scene = pendingScene = -1;
            frame = 0;
            quit = mouseHeld = wasHeld = false;
            Input.mousePosition = Vector3.zero;
            Input.touches = new Touch[0];
            Input.keyDown = null;
            AudioListener.volume = 1;
            PlayerPrefs.values = null;
            Random.state = new System.Random(0);
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / deltaTime) && !quit; i++) Step();
        }

        public static void Step()
        {
            frame++;
            StartAll();
            Each("FixedUpdate");
            Physics2D.Simulate(deltaTime);
            MouseMessages();
            Each("Update");
            RunCoroutines();
            foreach (Object o in destroyQueue.ToList()) Kill(o);
            destroyQueue.Clear();
            if (pendingScene >= 0) Load();
            Input.touches = new Touch[0];
            Input.keyDown = null;
        }

        // Objects made before any scene loads are assets: they never run.
        internal static void Register(GameObject g)
        {
            if (scene < 0) return;
            g.inScene = true;
            objects.Add(g);
        }

        internal static void Awaken(GameObject g)
        {
            if (!g.inScene || building || !g.activeInHierarchy) return;
            foreach (Component c in g.components.Where(c => !c.awoken).ToList())
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            foreach (Transform child in g.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            if (!methods.TryGetValue((c.GetType(), message), out MethodInfo m))
                methods[(c.GetType(), message)] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(c, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static void SendAll(GameObject g, string message, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, message, args);
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(b => b.enabled && b.alive);

        // Start runs once before the first Update, also for objects that another Start makes.
        static void StartAll()
        {
            for (List<MonoBehaviour> next; (next = Behaviours().Where(b => !b.started).ToList()).Count > 0;)
                foreach (MonoBehaviour b in next)
                {
                    b.started = true;
                    Send(b, "Start");
                }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
                if (b.enabled && b.alive) Send(b, message);
        }

        // While the mouse is held, the collider first pressed gets OnMouseDown, OnMouseDrag each frame and OnMouseUp.
        static void MouseMessages()
        {
            // Only down, drag and up are sent. OnMouseEnter, OnMouseOver, OnMouseExit and
            // OnMouseUpAsButton, which Unity also sends, never arrive here.
            if (mouseHeld && !wasHeld)
            {
                mouseTarget = Pick();
                if (mouseTarget) SendAll(mouseTarget, "OnMouseDown");
            }
            else if (mouseTarget) SendAll(mouseTarget, mouseHeld ? "OnMouseDrag" : "OnMouseUp");
            if (!mouseHeld) mouseTarget = null;
            wasHeld = mouseHeld;
        }

        static GameObject Pick()
        {
            Camera cam = Camera.main;
            if (!cam) return null;
            Vector2 p = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -cam.transform.position.z));
            return Physics2D.Colliders().Where(c => Physics2D.Contains(c, p)).OrderBy(c => c.transform.position.z).FirstOrDefault()?.gameObject;
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double at;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Advance(r)) routines.Add(r);
        }

        // Runs a coroutine to its next yield; it resumes once its WaitForSeconds has passed, else next frame.
        static bool Advance(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
            r.at = time + (r.body.Current is WaitForSeconds w ? w.seconds : deltaTime / 2) - 1e-6;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Routine r in routines.ToList())
                if (!r.owner || time >= r.at && !Advance(r)) routines.Remove(r);
        }

        static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is Component c) c.gameObject.components.Remove(c);
            if (!(o is GameObject g)) return;
            objects.Remove(g);
            foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
            g.transform.parent = null;
        }

        static void Clear()
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            destroyQueue.Clear();
            routines.Clear();
            Physics2D.touching.Clear();
            mouseTarget = null;
        }

        // At the end of the frame the old scene's objects go and the new one is built; it wakes and starts before
        // any input reaches it.
        static void Load()
        {
            Clear();
            scene = pendingScene;
            pendingScene = -1;
            building = true;
            scenes[scene].build();
            building = false;
            foreach (GameObject g in objects.Where(g => g.transform.parent is null).ToList()) Awaken(g);
            StartAll();
        }
    }
}
