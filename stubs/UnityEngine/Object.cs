// Stand-in for the Unity engine (not Unity's code): objects, components, the hierarchy and
// Unity's null-on-destroy rule, only as far as the game's scripts and the host need them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>False once Destroy has taken effect, on the object or (for a component) its GameObject.</summary>
        internal virtual bool Alive { get { return !destroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive, bNull = b is null || !b.Alive;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        /// <summary>
        /// Equals compares references only, so a destroyed object's Equals(null) is false in this
        /// stub, while Unity's Equals treats it as null just as == does.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Unity's ToString adds the type in parentheses; this stub returns the bare name.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
        public static void Destroy(Object o) { Engine.Destroy(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset;
        bool active = true;
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in its tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>A prefab or other asset: outside every scene, never woken, found or unloaded.</summary>
        public bool isAsset { get { return asset || (transform.parent != null && transform.parent.gameObject.isAsset); } set { asset = value; } }

        /// <summary>
        /// Changing activity here only wakes behaviours or stops coroutines; Unity also sends
        /// OnEnable and OnDisable, which this stub never sends.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.WakeTree(this);
            if (was && !activeInHierarchy) Engine.StopCoroutinesIn(this);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.Alive && !o.isAsset && o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            Serialization.ApplyDefaults(c);
            components.Add(c);
            Engine.OnAdded(c);
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => c.Alive).OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }
        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!Alive || (!includeInactive && !activeInHierarchy)) return;
            found.AddRange(components.Where(c => c.Alive).OfType<T>());
            foreach (var child in transform.children.ToList()) child.gameObject.Collect(found, includeInactive);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal override bool Alive { get { return !destroyed && go != null && !go.destroyed; } }
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && Alive && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>Euler angles in degrees, applied z, then x, then y, as Unity does.</summary>
        public Vector3 localEulerAngles;

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + Rotate(localEulerAngles, Vector3.Scale(localScale, p));
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var p = (parentT == null ? w : parentT.InverseTransformPoint(w)) - localPosition;
            p = Unrotate(localEulerAngles, p);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            var r = Rotate(localEulerAngles, d);
            return parentT == null ? r : parentT.TransformDirection(r);
        }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(float x, float y, float z) { position = position + TransformDirection(new Vector3(x, y, z)); }

        static Vector3 Rotate(Vector3 e, Vector3 v) { return Axis(Axis(Axis(v, 2, e.z), 0, e.x), 1, e.y); }
        static Vector3 Unrotate(Vector3 e, Vector3 v) { return Axis(Axis(Axis(v, 1, -e.y), 0, -e.x), 2, -e.z); }
        static Vector3 Axis(Vector3 v, int axis, float degrees)
        {
            if (degrees == 0) return v;
            double r = degrees * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            switch (axis)
            {
                case 0: return new Vector3(v.x, (float)(v.y * c - v.z * s), (float)(v.y * s + v.z * c));
                case 1: return new Vector3((float)(v.x * c + v.z * s), v.y, (float)(-v.x * s + v.z * c));
                default: return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
            }
        }
    }
}
