// Stands in for the Unity engine: the lifecycle of objects and scripts (messages by name, Awake,
// OnEnable, Start, OnDisable), cloning, destroying, coroutines, scene loading, time and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Time
    {
        internal const float fixedStep = 0.02f;
        internal static bool inFixedStep;
        internal static double scaledTime;
        internal static int frameCount;
        public static float timeScale = 1;
        /// <summary>0.02 s × timeScale a frame; 0.02 inside the fixed step.</summary>
        public static float deltaTime => inFixedStep ? fixedStep : fixedStep * timeScale;
        public static float time => (float)scaledTime;
    }

    public enum KeyCode { Space }

    /// <summary>Buttons and keys share names; the host feeds them between frames.</summary>
    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), once = new HashSet<string>();
        internal static readonly List<(string command, string name)> pending = new List<(string, string)>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; internal set; }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        /// <summary>
        /// Gives only -1, 0 or 1 here; Unity's GetAxisRaw passes a joystick's fractional value
        /// through unsmoothed.
        /// </summary>
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));
        public static bool GetButton(string buttonName) => held.Contains(buttonName) || once.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetKeyDown(string name) => down.Contains(name);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString().ToLowerInvariant());

        internal static void BeginFrame()
        {
            down.Clear();
            once.Clear();
            foreach (var (command, name) in pending)
            {
                if (command == "press") { once.Add(name); down.Add(name); }
                else if (command == "hold") { if (held.Add(name)) down.Add(name); }
                else held.Remove(name);
            }
            pending.Clear();
        }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); once.Clear(); pending.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Application
    {
        /// <summary>The working folder unless the host sets it.</summary>
        public static string dataPath { get; set; } = System.IO.Directory.GetCurrentDirectory();
        /// <summary>Ends the host.</summary>
        public static void Quit() => Host.quit = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal double resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    /// <summary>Progress stops at 0.9 while activation is held back; allowing it loads the scene.</summary>
    public class AsyncOperation
    {
        readonly int scene;
        bool allow = true;
        internal AsyncOperation(int scene) { this.scene = scene; }
        public float progress => allow ? 1 : 0.9f;
        public bool allowSceneActivation
        {
            get => allow;
            set { allow = value; if (value) SceneManagement.SceneManager.LoadScene(scene); }
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int pendingScene = -1;
        /// <summary>While a scene is built or an object cloned, adding scripts runs nothing.</summary>
        internal static bool loading;

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message by name; an exception is printed and the frame goes on.</summary>
        internal static void Call(MonoBehaviour m, string name, object argument = null)
        {
            MethodInfo method = Method(m.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(m, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, m.GetType().Name + "." + name);
            }
        }

        internal static void Report(Exception e, string where)
        {
            Host.errors.Add(e);
            string at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Host.output.WriteLine($"Exception in {where}: {e.GetType().Name}: {e.Message} {at}");
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour m)
            {
                behaviours.Add(m);
                if (!loading && m.gameObject.activeInHierarchy) Activate(m);
            }
            else if (c is Collider2D col) colliders.Add(col);
            else if (c is Rigidbody2D rb) bodies.Add(rb);
            else if (c is SpriteRenderer r) renderers.Add(r);
            else if (c is Graphic && c.GetComponent<RectTransform>() == null) c.gameObject.Attach(new RectTransform());
        }

        static void Activate(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnEnable");
        }

        static void ActivateTree(GameObject root)
        {
            List<GameObject> tree = root.Hierarchy().Where(g => g.activeInHierarchy).ToList();
            foreach (GameObject g in tree)
                foreach (Animator a in g.components.OfType<Animator>()) a.Restart();
            if (loading) return;
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour m && !m.destroyed && g.activeInHierarchy) Activate(m);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (nowActive) { ActivateTree(g); return; }
            foreach (GameObject h in g.Hierarchy().Where(h => h == g || h.activeSelf && IsActiveBelow(h, g)))
                Deactivated(h);
        }

        static bool IsActiveBelow(GameObject h, GameObject top)
        {
            for (Transform t = h.transform; t.gameObject != top; t = t.parent) if (!t.gameObject.activeSelf) return false;
            return true;
        }

        static void Deactivated(GameObject h)
        {
            foreach (Component c in h.components.ToArray())
            {
                if (c is MonoBehaviour m && m.awoken && m.enabled && !loading) Call(m, "OnDisable");
                if (c is SpriteRenderer r) r.visible = false;
            }
            foreach (Coroutine co in coroutines.Where(co => co.owner.gameObject == h)) co.done = true;
            coroutines.RemoveAll(co => co.done);
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject clone = CloneTree(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            loading = wasLoading;
            if (clone.activeInHierarchy) ActivateTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = g;
            map[source.transform] = g.transform;
            Transform s = source.transform, t = g.transform;
            if (!(parent is null)) t.SetParent(parent);
            t.localPos = s.localPos; t.localAngle = s.localAngle; t.scale = s.scale;
            g.SetActive(source.activeSelf);
            foreach (Component c in source.components.Skip(1).ToArray())
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                g.Attach(copy);
                Added(copy);
                map[c] = copy;
            }
            foreach (Transform child in s.children.ToArray()) CloneTree(child.gameObject, t, map);
            return g;
        }

        /// <summary>
        /// A script gets the original's public fields; the engine's own components get all their
        /// state. References into the cloned hierarchy point at the clone's counterparts.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            // Unlike Unity's Instantiate, a script's private SerializeField fields are not copied
            // here, while public fields of types Unity does not serialize, such as dictionaries,
            // are.
            IEnumerable<FieldInfo> fields = from is MonoBehaviour
                ? from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                : Chain(from.GetType()).SelectMany(t => t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            foreach (FieldInfo f in fields) if (!f.IsInitOnly) f.SetValue(to, Map(f.GetValue(from), map));
        }

        static IEnumerable<Type> Chain(Type t)
        {
            for (; t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) yield return t;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                    return copy;
                case Dictionary<string, bool> d: return new Dictionary<string, bool>(d);
                case HashSet<string> h: return new HashSet<string>(h);
                case Button.ButtonClickedEvent _: return new Button.ButtonClickedEvent();
                default: return value;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; coroutines.Remove(c); return; }
            }
            catch (Exception e)
            {
                Report(e, c.owner.GetType().Name + " coroutine");
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            c.resumeAt = Time.scaledTime + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (Time.frameCount >= c.resumeFrame && Time.scaledTime >= c.resumeAt - 1e-6) Step(c);
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (!m.destroyed && m.started && m.enabled && m.gameObject.activeInHierarchy) Call(m, message);
        }

        /// <summary>Start, before each script's first update.</summary>
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 20; pass++)
            {
                List<MonoBehaviour> waiting = behaviours.FindAll(m => !m.destroyed && m.awoken && !m.started && m.enabled && m.gameObject.activeInHierarchy);
                if (waiting.Count == 0) return;
                foreach (MonoBehaviour m in waiting)
                    if (!m.started && m.enabled && m.gameObject.activeInHierarchy) { m.started = true; Call(m, "Start"); }
            }
        }

        /// <summary>An active renderer whose position leaves the main camera's view gets OnBecameInvisible.</summary>
        internal static void Visibility()
        {
            Camera camera = Camera.main;
            foreach (SpriteRenderer r in renderers.ToArray())
            {
                bool on = !r.destroyed && r.enabled && r.gameObject.activeInHierarchy;
                // Only the renderer's position is tested, and only against the main camera; Unity
                // tests the renderer's bounds against every camera, so a sprite half in view still
                // counts as seen there.
                bool seen = on && camera != null && camera.Sees(r.transform.position);
                if (on && r.visible && !seen) r.gameObject.SendMessage("OnBecameInvisible");
                r.visible = seen;
            }
        }

        /// <summary>Destroys, then a pending scene load.</summary>
        internal static void EndFrame()
        {
            foreach (Object o in pendingDestroy.ToArray())
            {
                if (o is GameObject g) DestroyObject(g);
                else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            pendingDestroy.Clear();
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(m => m.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            renderers.RemoveAll(r => r.destroyed);
            if (pendingScene >= 0) LoadNow(pendingScene);
        }

        /// <summary>
        /// No OnDestroy is sent, unlike Unity; scripts get only the OnDisable from deactivation,
        /// and a single destroyed component gets neither.
        /// </summary>
        static void DestroyObject(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) g.SetActive(false);
            foreach (GameObject h in g.Hierarchy().ToArray())
            {
                h.destroyed = true;
                foreach (Component c in h.components) c.destroyed = true;
            }
            g.transform.parent?.children.Remove(g.transform);
        }

        /// <summary>
        /// Every object of the old scene goes, the scene's builder runs, then Awake and OnEnable
        /// for every active script in creation order.
        /// </summary>
        internal static void LoadNow(int index)
        {
            // Old scene objects are dropped without the OnDisable and OnDestroy that Unity sends
            // when a scene unloads.
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); renderers.Clear();
            coroutines.Clear(); pendingDestroy.Clear();
            Physics2D.Forget();
            pendingScene = -1;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (!m.destroyed && !m.awoken && m.gameObject.activeInHierarchy) Activate(m);
        }

        /// <summary>A path from a root object; of several matches the first active one.</summary>
        internal static GameObject FindPath(string path, bool activeOnly)
        {
            string[] parts = path.Split('/');
            List<GameObject> level = objects.FindAll(g => !g.destroyed && g.transform.parent is null && g.name == parts[0]);
            foreach (string part in parts.Skip(1))
                level = level.SelectMany(g => g.transform.children).Select(t => t.gameObject).Where(g => g.name == part).ToList();
            return level.FirstOrDefault(g => g.activeInHierarchy) ?? (activeOnly ? null : level.FirstOrDefault());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is replaced at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        /// <summary>
        /// Unlike Unity, which loads the scene and activates it on its own, this stub loads only
        /// when allowSceneActivation is set to true, and progress is only ever 1 or 0.9.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => new AsyncOperation(sceneBuildIndex);
    }
}
