// Stands in for the Unity engine: sprites, the camera, animators without controller assets, and
// textures and text assets as plain named objects. Nothing is drawn; the host's `look` prints.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public int sortingOrder;
        internal bool visible;
    }

    /// <summary>An orthographic camera looking at a 1920×1080 screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 10;
        internal const float width = 1920, height = 1080;

        public static Camera main
        {
            get
            {
                GameObject g = GameObject.FindWithTag("MainCamera");
                return g == null ? null : g.GetComponent<Camera>();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float unit = height / 2 / orthographicSize;
            return new Vector3(width / 2 + (p.x - c.x) * unit, height / 2 + (p.y - c.y) * unit, p.z - c.z);
        }

        internal bool Sees(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return s.x >= 0 && s.x <= width && s.y >= 0 && s.y <= height;
        }
    }

    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>
    /// Parameters and a current state. There are no controller assets: the scene names the first
    /// state with Play, and the host's `play` command stands in for the controller's transitions.
    /// Enabling the object again goes back to the first state with the parameters cleared.
    /// </summary>
    public class Animator : Behaviour
    {
        internal Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        internal HashSet<string> triggers = new HashSet<string>();
        internal string state, firstState;
        /// <summary>The sprite colour a state's clip leaves behind (a fade, say), as the scene gives it.</summary>
        public Dictionary<string, Color> stateColors = new Dictionary<string, Color>();
        /// <summary>The sideways speed a state's clip moves its body at, along local x (mirrored by localScale), as the scene gives it.</summary>
        public Dictionary<string, float> stateSpeeds = new Dictionary<string, float>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>Also true for a trigger that is set.</summary>
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool v) && v || triggers.Contains(name);
        /// <summary>A trigger stays set until a state is played, as a transition would use it up.</summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void Play(string stateName)
        {
            if (firstState == null) firstState = stateName;
            if (state != null && stateSpeeds.ContainsKey(state) && GetComponent<Rigidbody2D>() is Rigidbody2D body) body.velocity.x = 0;
            state = stateName;
            triggers.Clear();
            if (stateColors.TryGetValue(stateName, out Color color)) GetComponent<SpriteRenderer>().color = color;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state };

        internal void Restart()
        {
            parameters.Clear();
            if (firstState != null) Play(firstState);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string stateName) => name == stateName;
    }

    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}
