// Stand-in for the Unity engine (UnityEngine): object model and scene graph as plain data, no rendering; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool isAsset;     // loaded through Resources: Destroy leaves it alone, as Unity does
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }

        // Destroyed at once (Unity waits for the end of the frame). A destroyed object equals null.
        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj.isAsset) { Console.Error.WriteLine("[UnityEngine] Destroy of asset '" + obj.name + "' ignored (use Resources.UnloadAsset)"); return; }
            obj.OnDestroy();
            obj.destroyed = true;
        }
        internal virtual void OnDestroy() { }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// This gives the short type name, as in "Player (Transform)". Unity prints the type with
        /// its namespace, as in "Player (UnityEngine.Transform)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public Transform transform => owner?.transform;
        public Camera camera => owner?.GetComponent<Camera>();              // Unity-4 shortcut
        public T GetComponent<T>() where T : Component => owner?.GetComponent<T>();
        internal override void OnDestroy()
        {
            if (owner != null && !(this is Transform)) owner.components.Remove(this);
            if (this is MonoBehaviour mb) Engine.Remove(mb);
        }
    }

    public class Behaviour : Component { public bool enabled { get; set; } = true; }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int lastStepFrame;
        internal MonoBehaviour owner;
        public bool finished { get; internal set; }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield now; the frame loop resumes it (see Engine).
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();
        // Every GameObject not yet destroyed, in creation order (for a host that walks the scene).
        public static IReadOnlyList<GameObject> all => live;

        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform { owner = this };
            transform = t;
            components.Add(t);
            live.Add(this);
        }

        public Transform transform { get; }
        public Camera camera => GetComponent<Camera>();                     // Unity-4 shortcut
        public Animation animation => GetComponent<Animation>();            // Unity-4 shortcut
        public int layer { get; set; }
        public bool active { get => activeSelfFlag; set => activeSelfFlag = value; }   // Unity-4 legacy
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActiveRecursively(bool state)
        {
            activeSelfFlag = state;
            foreach (Transform c in transform.children) c.gameObject.SetActiveRecursively(state);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Add(mb);
            return c;
        }
        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T t) return t;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == type || t.FullName == type) return c;
            return null;
        }
        // This object and every descendant, depth first.
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            // Components on inactive child objects are collected too. Unity's overload without
            // includeInactive skips them.
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list) where T : Component
        {
            foreach (Component c in go.components) if (c is T t) list.Add(t);
            foreach (Transform ch in go.transform.children) Collect(ch.gameObject, list);
        }

        // A live object by name; active objects first, as Unity finds only active ones.
        public static GameObject Find(string name)
        {
            GameObject inactive = null;
            foreach (GameObject g in live)
                if (g.name == name) { if (g.activeInHierarchy) return g; inactive ??= g; }
            return inactive;
        }

        internal override void OnDestroy()
        {
            foreach (Transform ch in transform.children.ToArray()) Destroy(ch.gameObject);
            foreach (Component c in components.ToArray()) if (!(c is Transform)) Destroy(c);
            transform.parent = null;
            transform.destroyed = true;
            live.Remove(this);
        }
        internal static void ClearAll() { foreach (GameObject g in live.ToArray()) Destroy(g); live.Clear(); }
    }

    public class Transform : Component
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalized(value); }

        public Transform parent
        {
            get => parentT;
            set
            {   // keeps the world position and rotation, as Unity 4 does
                if (ReferenceEquals(value, parentT)) return;
                Vector3 p = position; Quaternion r = rotation;
                parentT?.children.Remove(this);
                parentT = (object)value == null || value.destroyed ? null : value;
                parentT?.children.Add(this);
                position = p; rotation = r;
            }
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * Quaternion.Normalized(value);
        }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRot * Vector3.Scale(localScale, p) + localPosition;
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentT == null ? p : parentT.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPosition);
            Vector3 s = localScale;
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.magnitude > 1e-6f) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        // Euler degrees in local space.
        public void Rotate(Vector3 eulerAngles) => localRotation = localRot * Quaternion.Euler(eulerAngles);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    }
}
