// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform,
// MonoBehaviour. Only the members src/ calls, plus the blank-object rules of shared/STANDIN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; } = "";
        internal bool destroyed;

        static bool dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => dead(a) || dead(b) ? dead(a) && dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o) => Host.destroyLater(o, 0f);
        public static void Destroy(Object o, float t) => Host.destroyLater(o, t);

        public static T Instantiate<T>(T original) where T : Object => (T)Host.instantiate(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.instantiate(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Host.instantiate(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Host.instantiate(original, parent, true, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Host.instantiate(original, null, true, (position, rotation));

        // A blank asset's copy (assets hold no references to remap).
        internal virtual Object cloneAsset() => (Object)MemberwiseClone();
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool blank, prefab, childrenMade;
        internal Scene scene;
        bool active = true;

        internal GameObject(string name, bool blank, bool prefab = false)
        {
            this.name = name;
            this.blank = blank;
            this.prefab = prefab;
            // Every object gets a RectTransform as its first component, so transform is always
            // one; in Unity a plain GameObject has a Transform, and only UI objects have a
            // RectTransform.
            addComponentRaw(new RectTransform());
            if (!prefab) Host.register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && !prefab && active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Host.activated(this);
            if (was && !activeInHierarchy) Host.deactivated(this);
        }

        internal Component addComponentRaw(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type t) => Host.addComponent(this, t);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type t)
        {
            if (t == typeof(Transform) || t == typeof(RectTransform)) return transform;
            foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            // A blank object asked for a concrete component type it lacks gets one added and
            // returned, while Unity's GetComponent returns null for a missing component.
            if (blank && !t.IsAbstract && typeof(Component).IsAssignableFrom(t)) return AddComponent(t);
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var list = components.Where(c => !c.destroyed && c is T).Cast<T>().ToList();
            // When a blank object has no T, BlankCount (32) new components are added and returned,
            // where Unity gives an empty array.
            if (list.Count == 0 && blank && !typeof(T).IsAbstract)
                for (int i = 0; i < Host.BlankCount; i++) list.Add((T)(object)AddComponent(typeof(T)));
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var all = new List<T>();
            _ = transform.childCount; // a blank object's children are made now; theirs are not
            collect(transform, all, includeInactive);
            return all.ToArray();
        }

        static void collect<T>(Transform t, List<T> all, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.prefab) return;
            var own = t.gameObject.components.Where(c => !c.destroyed && c is T).Cast<T>().ToList();
            if (own.Count == 0 && t.gameObject.blank && !typeof(T).IsAbstract) own.Add(t.gameObject.GetComponent<T>());
            all.AddRange(own);
            foreach (var child in t.children.ToList()) collect(child, all, includeInactive);
        }

        /// <summary>
        /// Matches only the exact name of an active object in the current scene; Unity's Find also
        /// accepts a path with '/' and walks down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.find(name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual Component cloneComponent() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour m && gameObject.activeInHierarchy) Host.call(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Host.invoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.invoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Host.cancelInvoke(this, methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => Host.startCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // a blank object asked for its parent gets a blank one (every object the scripts reach exists)
        public Transform parent
        {
            get
            {
                // Unity returns null for a root's parent; here a live, non-prefab blank object
                // gets a new blank parent named after it plus "_parent", and keeps it.
                if (parentT == null && gameObject.blank && !gameObject.prefab && !destroyed)
                    SetParent(new GameObject(name + "_parent", true).transform, false);
                return parentT;
            }
            set => SetParent(value, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scl = lossyScale;
            bool was = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(div(scl.x, ps.x), div(scl.y, ps.y), div(scl.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Host.activated(gameObject);
            if (was && !now) Host.deactivated(gameObject);
        }

        static float div(float a, float b) => Math.Abs(b) < 1e-9f ? 0f : a / b;

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(div(v.x, s.x), div(v.y, s.y), div(v.z, s.z));
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        void makeChildren()
        {
            var go = gameObject;
            if (!go.blank || go.childrenMade) return;
            go.childrenMade = true;
            // The first childCount or GetChild call on a blank object creates BlankCount (32)
            // blank children named "0" to "31", once per object; Unity counts only children that
            // exist.
            for (int i = 0; i < Host.BlankCount; i++) Host.blankChild(this, i);
        }

        public int childCount { get { makeChildren(); return children.Count; } }
        public Transform GetChild(int index)
        {
            makeChildren();
            while (gameObject.blank && index >= children.Count) Host.blankChild(this, children.Count);
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public void SetAsLastSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        /// <summary>
        /// Always centred on the object, as with a middle pivot; Unity's rect depends on the pivot,
        /// which this stub does not have.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        public enum Axis { Horizontal, Vertical }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    public class UnityException : Exception { public UnityException(string m) : base(m) { } }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal bool done;
    }
}
