// Stand-in for the Unity engine: Transform and RectTransform, laid out as the engine does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        private Vector3 m_LocalEulerAngles;
        private Vector3 m_LocalScale = Vector3.one;

        internal virtual void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalEulerAngles = t.m_LocalEulerAngles;
            m_LocalScale = t.m_LocalScale;
        }

        /// <summary>Takes the place of another transform on its object, with its parent and children.</summary>
        internal void Replace(Transform old)
        {
            GameObject go = old.gameObject;
            gameObject = go;
            go.m_Components[go.m_Components.IndexOf(old)] = this;
            go.transform = this;
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            m_Children = old.m_Children;
            foreach (Transform c in m_Children) c.m_Parent = this;
        }

        internal void Attach(Transform parent)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
        }

        public virtual Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 position
        {
            // Parent rotation is ignored, so a child's world position comes only from its parents'
            // positions and scales; in Unity, a turned parent also turns its children's positions.
            get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition); }
            set
            {
                if (m_Parent == null) { localPosition = value; return; }
                Vector3 s = m_Parent.lossyScale;
                Vector3 d = value - m_Parent.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        public Vector3 localEulerAngles { get { return m_LocalEulerAngles; } set { m_LocalEulerAngles = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool before = gameObject.activeInHierarchy;
            Vector3 world = position;
            Attach(parent);
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(gameObject, before);
        }

        public Transform GetChild(int index) { return m_Children[index]; }

        /// <summary>A child by name, or a descendant by a path such as "a/b"; inactive ones too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.m_Children.FirstOrDefault(c => c.name == part && !c.gameObject.m_Destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

        /// <summary>Turns the transform about an axis through a world point, by angle degrees.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Vector3 k = axis.normalized;
            Vector3 v = position - point;
            float r = angle * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
            Vector3 turned = v * c + Vector3.Cross(k, v) * s + k * (Vector3.Dot(k, v) * (1 - c));
            position = point + turned;
            // The turn is added component-wise to the stored angles; Unity composes it with the
            // current rotation.
            m_LocalEulerAngles = m_LocalEulerAngles + k * angle;
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100, 100);
        private Vector2 m_AnchoredPosition;

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            var r = (RectTransform)t;
            m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot;
            m_SizeDelta = r.m_SizeDelta; m_AnchoredPosition = r.m_AnchoredPosition;
        }

        // A root object with a Canvas is as large as the screen, centred on it.
        private bool IsCanvas { get { return m_Parent == null && gameObject != null && gameObject.GetComponent<Canvas>() != null; } }
        private Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 min = pr.min + Vector2.Scale(pr.size, anchorMin);
                Vector2 max = pr.min + Vector2.Scale(pr.size, anchorMax);
                return min + Vector2.Scale(max - min, pivot);
            }
        }

        public Vector2 anchorMin { get { return IsCanvas ? Vector2.zero : m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return IsCanvas ? Vector2.zero : m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return IsCanvas ? new Vector2(Screen.width, Screen.height) : m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (IsCanvas) return new Vector3(Screen.width / 2f, Screen.height / 2f, m_LocalPosition.z);
                Vector2 p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition.z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera and any rotation are ignored, and the result is always true; Unity
            // returns false when the screen ray misses the rectangle's plane.
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2((screenPoint.x - p.x) / s.x, (screenPoint.y - p.y) / s.y);
            return true;
        }
    }
}
