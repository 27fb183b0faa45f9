// Stand-in for the Unity engine's UI (UnityEngine.UI), its events and event-system handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in m_Calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 delta;
        public Vector2 position;
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour { public float alpha = 1; }
    public class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = string.Empty; }
    public class Image : Graphic { }
    public class RawImage : Graphic { public Texture texture; }
    public class Mask : Behaviour { }
    public class Outline : Behaviour { }

    public class Button : Behaviour { }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_Value;

        /// <summary>A change of value fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                // The value is not clamped to any range; Unity's Slider keeps it between its
                // minValue and maxValue.
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Behaviour
    {
        public class SubmitEvent : UnityEvent<string> { }
        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>
        /// Both do nothing here; in Unity they focus the field for typing.
        /// </summary>
        public void ActivateInputField() { }
        public void Select() { }
    }

    /// <summary>Moves its content by the pointer's delta, within the view, with inertia after a drag.</summary>
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public Vector2 velocity;
        bool m_Dragging;

        RectTransform View { get { return (RectTransform)transform; } }

        float Hidden(int axis) { return Axis(content.rect.size, axis) - Axis(View.rect.size, axis); }
        float ContentMin(int axis) { return Axis(content.localPosition, axis) + Axis(content.rect.min, axis); }
        static float Axis(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        float GetNormalized(int axis)
        {
            float hidden = Hidden(axis), viewMin = Axis(View.rect.min, axis);
            if (hidden <= 0) return viewMin > ContentMin(axis) ? 1 : 0;
            return (viewMin - ContentMin(axis)) / hidden;
        }

        void SetNormalized(int axis, float value)
        {
            float shift = Axis(View.rect.min, axis) - value * Hidden(axis) - ContentMin(axis);
            Vector3 p = content.localPosition;
            if (axis == 0) p.x += shift; else p.y += shift;
            content.localPosition = p;
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

        public virtual void OnBeginDrag(PointerEventData eventData) { m_Dragging = true; velocity = Vector2.zero; }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Move(eventData.delta);
            if (Time.deltaTime > 0) velocity = eventData.delta / Time.deltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
        public virtual void OnScroll(PointerEventData eventData) { Move(eventData.delta); }
        public void StopMovement() { velocity = Vector2.zero; }

        void Move(Vector2 delta)
        {
            if (!horizontal) delta.x = 0;
            if (!vertical) delta.y = 0;
            content.anchoredPosition += delta;
            for (int axis = 0; axis < 2; axis++)
            {
                float n = GetNormalized(axis);
                // Content is clamped inside the view at once; Unity's default elastic movement
                // lets it overshoot and spring back.
                if (Hidden(axis) > 0 && (n < 0 || n > 1)) SetNormalized(axis, Mathf.Clamp01(n));
            }
        }

        void Update()
        {
            if (m_Dragging || velocity.magnitude < 1) return;
            if (!inertia) { velocity = Vector2.zero; return; }
            velocity = velocity * Mathf.Pow(decelerationRate, Time.deltaTime);
            Move(velocity * Time.deltaTime);
        }
    }
}
