// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour): an in-process world without rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { if (obj) Player.destroyQueue.Add(obj); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only GameObjects and Components can be copied here: for any other Object the source
            // is null and Clone throws, whereas Unity's Instantiate clones any Object.
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            GameObject copy = source.Clone(parent);
            return original is Component ? (T)(Object)copy.GetComponent(original.GetType()) : (T)(Object)copy;
        }

        internal virtual void DestroyNow() { destroyed = true; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool m_active = true;

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && !destroyed && (transform == null || transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform, where Unity gives a new GameObject a
            // plain Transform, so casting transform to RectTransform succeeds here where Unity's
            // cast would throw.
            transform = AddComponent<RectTransform>();
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (transform != null && typeof(Transform).IsAssignableFrom(type))
                return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Player.Register(c);
            if (activeInHierarchy) c.Awaken();
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (value == m_active) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (was != activeInHierarchy) OnActiveChanged(value);
        }

        void OnActiveChanged(bool active)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed) continue;
                if (active) c.Awaken();
                else if (c is Behaviour b && b.enabled)
                {
                    if (b is MonoBehaviour mb) Player.StopCoroutines(mb);
                    Player.Send(b, "OnDisable");
                }
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.m_active) child.gameObject.OnActiveChanged(active);
        }

        /// <summary>
        /// Matches the name alone, where Unity's Find also takes a slash-separated path.
        /// </summary>
        public static GameObject Find(string name) { return FindActive(go => go.name == name); }
        /// <summary>
        /// Any tag is accepted and an unknown one gives null, unlike Unity, which throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return FindActive(go => go.tag == tag); }

        static GameObject FindActive(Func<GameObject, bool> match)
        {
            return Player.components.Where(c => !c.destroyed && c is Transform && c.gameObject.activeInHierarchy)
                .Select(c => c.gameObject).FirstOrDefault(match);
        }

        internal GameObject Clone(Transform parent)
        {
            // The copy keeps the source's name, where Unity appends (Clone) to it.
            GameObject copy = new GameObject(name);
            copy.m_active = m_active;
            copy.layer = layer;
            copy.tag = tag;
            copy.transform.CopyFrom(transform);
            copy.transform.SetParent(parent, false);
            foreach (Component c in components)
            {
                if (c.destroyed || c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized) f.SetValue(cc, f.GetValue(c));
                cc.gameObject = copy;
                copy.components.Add(cc);
                Player.Register(cc);
            }
            foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
            if (copy.activeInHierarchy)
                foreach (Component c in copy.components.ToArray()) c.Awaken();
            return copy;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            transform.DestroyNow();
            destroyed = true;
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        bool awoken;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                Player.Send(this, "Awake");
            }
            if (!destroyed && this is Behaviour b && b.enabled) Player.Send(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb) Player.StopCoroutines(mb);
            if (this is Behaviour b && b.enabled && gameObject.activeInHierarchy && awoken) Player.Send(this, "OnDisable");
            if (awoken) Player.Send(this, "OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled) return;
                m_enabled = value;
                if (gameObject.activeInHierarchy) Player.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }
}
