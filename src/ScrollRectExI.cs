using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect that hands a drag across its own axis to the drag handlers of its parents instead of
/// scrolling. routeToParent stays true while it does.
/// </summary>
public class ScrollRectExI : ScrollRect
{
    public bool routeToParent = false;

    // 부모 중 처음으로 해당 핸들러를 가진 오브젝트에 전달
    private void DoForParents<T>(Action<T> action) where T : IEventSystemHandler
    {
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            T[] handlers = parent.GetComponents<T>();
            if (handlers.Length > 0)
            {
                foreach (T handler in handlers)
                {
                    action(handler);
                }
                return;
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        bool acrossX = Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y);
        routeToParent = (!horizontal && acrossX) || (!vertical && !acrossX);
        if (routeToParent)
        {
            DoForParents<IBeginDragHandler>(parent => parent.OnBeginDrag(eventData));
        }
        else
        {
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            DoForParents<IDragHandler>(parent => parent.OnDrag(eventData));
        }
        else
        {
            base.OnDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (routeToParent)
        {
            DoForParents<IEndDragHandler>(parent => parent.OnEndDrag(eventData));
        }
        else
        {
            base.OnEndDrag(eventData);
        }
        routeToParent = false;
    }
}
