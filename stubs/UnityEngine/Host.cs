// Stands in for the Unity engine's player: it runs the frames and reads commands, one a line,
// that stand in for the keyboard, the mouse, the animator controllers and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static TextWriter output = Console.Out;
        public static bool quit;
        /// <summary>Every exception a script threw, also printed when it happened.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static void AddScene(int index, Action build) => Engine.scenes[index] = build;

        /// <summary>Loads a scene at once, as the player does at its start.</summary>
        public static void Load(int index) => Engine.LoadNow(index);

        /// <summary>Back to a fresh start: time, input, quit and errors.</summary>
        public static void Reset()
        {
            Time.timeScale = 1;
            Input.Clear();
            quit = false;
            errors.Clear();
        }

        /// <summary>
        /// Fixed step (FixedUpdate, physics, triggers), Update, coroutines, LateUpdate, renderer
        /// visibility, then destroys and a pending scene load.
        /// </summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !quit; i++)
            {
                Time.frameCount++;
                Time.scaledTime += Time.fixedStep * Time.timeScale;
                Input.BeginFrame();
                Engine.RunStarts();
                if (Time.timeScale > 0)
                {
                    Time.inFixedStep = true;
                    Engine.Broadcast("FixedUpdate");
                    Physics2D.Step(Time.fixedStep);
                    Time.inFixedStep = false;
                }
                Engine.RunStarts();
                Engine.Broadcast("Update");
                Engine.RunCoroutines();
                Engine.Broadcast("LateUpdate");
                Engine.Visibility();
                Engine.EndFrame();
            }
        }

        /// <summary>The object at a hierarchy path; of several matches the first active one.</summary>
        public static GameObject Find(string path) => Engine.FindPath(path, false);

        static string PathOf(GameObject g) => g.transform.parent is null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        /// <summary>Each active Text, RawImage, Image, SpriteRenderer, Slider and Scrollbar, in hierarchy order.</summary>
        public static string Look()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject root in Engine.objects.Where(g => !g.destroyed && g.transform.parent is null).ToArray())
                foreach (GameObject g in root.Hierarchy())
                {
                    if (!g.activeInHierarchy) continue;
                    foreach (Component c in g.components)
                    {
                        string shown = c switch
                        {
                            Text t when t.enabled => "Text " + PathOf(g) + ": " + t.text,
                            RawImage r when r.enabled => "RawImage " + PathOf(g) + ": " + (r.texture == null ? "none" : r.texture.name) + Faded(r.color),
                            Image i when i.enabled => "Image " + PathOf(g) + ": " + g.GetComponent<RectTransform>().sizeDelta,
                            SpriteRenderer s when s.enabled => "Sprite " + PathOf(g) + ": " + (Vector2)g.transform.position + Faded(s.color),
                            Slider l when l.enabled => "Slider " + PathOf(g) + ": " + l.value,
                            Scrollbar b when b.enabled => "Scrollbar " + PathOf(g) + ": " + b.size,
                            _ => null
                        };
                        if (shown != null) screen.AppendLine(shown);
                    }
                }
            return screen.ToString();
        }

        static string Faded(Color c) => c.a <= 0 ? " (transparent)" : "";

        /// <summary>Runs commands from a reader until it ends or the game quits.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while (!quit && (line = input.ReadLine()) != null) Command(line);
        }

        /// <summary>Runs the commands and gives back what they printed.</summary>
        public static string Run(string commands)
        {
            TextWriter before = output;
            StringWriter printed = new StringWriter();
            output = printed;
            try { Run(new StringReader(commands)); }
            finally { output = before; }
            return printed.ToString();
        }

        public static void Command(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            int last = rest.LastIndexOf(' ');
            string head = last < 0 ? rest : rest.Substring(0, last), tail = last < 0 ? "" : rest.Substring(last + 1);
            try
            {
                if (verb == "click" || verb == "drag") Engine.RunStarts(); // the scene has been drawn before it is clicked
                switch (verb)
                {
                    case "frames": Frames(int.Parse(rest)); break;
                    case "press": case "hold": case "release": Input.pending.Add((verb, rest)); break;
                    case "axis": Input.axes[head] = Number(tail); break;
                    case "mouse": Input.mousePosition = new Vector3(Number(head), Number(tail), 0); break;
                    case "click": Need(rest).GetComponent<Button>().onClick.Invoke(); break;
                    case "drag": Drag(Need(head), Find(tail)); break;
                    case "play": Need(head).GetComponent<Animator>().Play(tail); break;
                    case "event": Need(head).SendMessage(tail); break;
                    case "look": output.Write(Look()); break;
                    default: output.WriteLine("Unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                Engine.Report(e, line);
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static GameObject Need(string path) => Find(path) ?? throw new ArgumentException("no object at " + path);

        /// <summary>Begin, drag and end handlers of the dragged object, dropped on the target.</summary>
        static void Drag(GameObject dragged, GameObject target)
        {
            PointerEventData data = new PointerEventData();
            foreach (IBeginDragHandler h in dragged.components.OfType<IBeginDragHandler>().ToArray()) h.OnBeginDrag(data);
            foreach (IDragHandler h in dragged.components.OfType<IDragHandler>().ToArray()) h.OnDrag(data);
            data.pointerCurrentRaycast.gameObject = target;
            foreach (IEndDragHandler h in dragged.components.OfType<IEndDragHandler>().ToArray()) h.OnEndDrag(data);
        }
    }
}
