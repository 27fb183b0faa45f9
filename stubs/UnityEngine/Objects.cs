// Stand-in for the Unity engine: objects, components, behaviours and coroutines, in their plainest form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = string.Empty;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        /// <summary>A deep copy of the object, its children and components; references inside the copied tree point at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject or a Component can be copied here, and any other Object fails the
            // cast; Unity also clones assets such as materials.
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            foreach (Object o in map.Values)
            {
                if (o is Component c && !(c is Transform)) Remap(c, map);
            }
            copy.name = source.name + "(Clone)";
            Engine.Activated(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            go.transform.CopyFrom(source.transform);
            map[source.transform] = go.transform;
            if (parent != null) go.transform.Attach(parent);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, private ones included, and leaves list and
                // array fields shared with the original; Unity copies serialized fields through
                // serialization, so the copy gets its own collections.
                var clone = (Component)c.MemberwiseClone();
                clone.Reset(go);
                go.m_Components.Add(clone);
                Engine.Register(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.m_Children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields that hold an Object directly are remapped, so references inside
                    // arrays or lists still point at the original tree; Unity remaps those too.
                    if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object copy)) f.SetValue(c, copy);
                }
            }
        }

        /// <summary>The object is destroyed at the end of the frame; until then it stays as it is.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) Engine.Destroy(go);
            else if (obj is Component c && !(c is Transform))
            {
                // A component is marked destroyed and removed at once; Unity keeps it until the
                // end of the frame. Destroy on a Transform does nothing here, while Unity logs an
                // error.
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                T t = go.GetComponent<T>();
                if (t != null) return t;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;

        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            m_Components.Add(transform);
            Engine.s_Objects.Add(this);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool active { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the component and, first, those that its [RequireComponent] names.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (need != null && GetComponent(need) == null) AddComponent(need);
                }
            }
            if (type == typeof(RectTransform))
            {
                var rt = new RectTransform();
                rt.Replace(transform);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            m_Components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy) Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Components.OfType<T>());
            foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, includeInactive, list);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        internal virtual void Reset(GameObject owner)
        {
            gameObject = owner;
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too; Unity's GetComponentInParent without
            // includeInactive returns only components on active objects.
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so setting it calls no OnEnable or OnDisable; in Unity it is a property
        /// that does.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeTime;
        internal int m_ResumeFrame;
        internal bool m_Done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        internal override void Reset(GameObject owner)
        {
            base.Reset(owner);
            m_Awoken = false;
            m_Started = false;
        }

        /// <summary>Runs the routine at once up to its first yield, then each frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return BeginCoroutine(routine, null);
        }

        /// <summary>Starts the routine that the method of that name returns; StopCoroutine(name) stops it.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return BeginCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null), methodName);
        }

        /// <summary>The same, handing the method one argument.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            return BeginCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, new[] { value }), methodName);
        }

        Coroutine BeginCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = this, m_Name = methodName };
            co.m_Stack.Push(routine);
            Engine.s_Coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        /// <summary>Stops every coroutine of this behaviour that was started by that method name.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.s_Coroutines)
            {
                if (co.m_Owner == this && co.m_Name == methodName) co.m_Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.s_Coroutines)
            {
                if (co.m_Owner == this) co.m_Done = true;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
        public RequireComponent(Type type, Type type2, Type type3) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
    }

    /// <summary>
    /// The constructors drop their arguments, so the tooltip, header, range and height can't be
    /// read back; Unity's attributes keep them.
    /// </summary>
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
}
