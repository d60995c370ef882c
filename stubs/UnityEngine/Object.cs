// Stands in for the Unity engine: objects, the hierarchy, components and scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// This compares references only, so a destroyed object's Equals(null) is false here.
        /// Unity's Equals, like its ==, treats a destroyed object as null.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent);
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.pendingDestroy.Add(obj);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }

        /// <summary>This object, then its descendants depth-first in child order, active or not.</summary>
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.Hierarchy()) yield return g;
        }

        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too. Unity's GetComponentInChildren, without
            // includeInactive, skips components on inactive objects.
            foreach (GameObject g in Hierarchy()) { T t = g.GetComponent<T>(); if (t != null) return t; }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Hierarchy())
                foreach (Component c in g.components) if (!c.destroyed && c is T t) found.Add(t);
            return found.ToArray();
        }

        /// <summary>Calls the named method, of any visibility, on every script of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour m) Engine.Call(m, methodName);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/')) return Engine.FindPath(name, true);
            return Engine.objects.Find(g => g.activeInHierarchy && g.name == name);
        }

        /// <summary>
        /// With no list of defined tags, an undefined tag just gives null here. Unity throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.objects.Find(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    /// <summary>Position, z rotation and scale, composed through the parents.</summary>
    public class Transform : Component
    {
        internal Vector3 localPos;
        internal float localAngle;
        internal Vector3 scale = new Vector3(1, 1, 1);
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get => parentTransform; set => SetParent(value); }

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 p = position, s = lossyScale;
            float a = worldAngle;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = p;
            localAngle = a - (newParent is null ? 0 : newParent.worldAngle);
            Vector3 ps = newParent is null ? new Vector3(1, 1, 1) : newParent.lossyScale;
            scale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;
        internal float worldAngle => localAngle + (parentTransform is null ? 0 : parentTransform.worldAngle);
        internal Vector3 lossyScale
        {
            get
            {
                if (parentTransform is null) return scale;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform is null) return localPos;
                Vector3 s = parentTransform.lossyScale;
                return parentTransform.position + parentTransform.rotation.Rotate(new Vector3(localPos.x * s.x, localPos.y * s.y, localPos.z * s.z));
            }
            set
            {
                if (parentTransform is null) { localPos = value; return; }
                Vector3 s = parentTransform.lossyScale;
                Vector3 v = new Quaternion(-parentTransform.worldAngle).Rotate(value - parentTransform.position);
                localPos = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Quaternion rotation
        {
            get => new Quaternion(worldAngle);
            set => localAngle = value.angle - (parentTransform is null ? 0 : parentTransform.worldAngle);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(0, 0, value.z); }

        public Vector3 right
        {
            get => rotation.Rotate(Vector3.right);
            set => rotation = new Quaternion((float)(Math.Atan2(value.y, value.x) * 180 / Math.PI));
        }
        public Vector3 up
        {
            get => rotation.Rotate(Vector3.up);
            set => rotation = new Quaternion((float)(Math.Atan2(value.y, value.x) * 180 / Math.PI) - 90);
        }

        /// <summary>A direct child by name, active or not; "a/b" walks down.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }
    }

    /// <summary>The size of a UI element; Image, RawImage and Text add one.</summary>
    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; EnabledChanged(); }
        }
        internal virtual void EnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void EnabledChanged()
        {
            if (awoken && gameObject.activeInHierarchy) Engine.Call(this, enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>Runs the routine at once up to its first yield; it resumes after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(c => c.routine == routine);
        /// <summary>Stops the coroutines started by name; nothing here starts one that way.</summary>
        public void StopCoroutine(string methodName) { }
        /// <summary>
        /// This writes to Host.output, so Host.Run(string) returns it along with the commands'
        /// output. Unity's print goes to its log through Debug.Log.
        /// </summary>
        public static void print(object message) => Host.output.WriteLine(message);
    }
}
