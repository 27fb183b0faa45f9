using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect that also hands its drags to the HorizontalScrollSnap on the same object, after the
/// content has moved.
/// </summary>
public class ScrollRectI : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        HorizontalScrollSnap snap = GetComponent<HorizontalScrollSnap>();
        if (snap != null) snap.DragBegin();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        HorizontalScrollSnap snap = GetComponent<HorizontalScrollSnap>();
        if (snap != null) snap.OnDrag();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        HorizontalScrollSnap snap = GetComponent<HorizontalScrollSnap>();
        if (snap != null) snap.DragEnd();
    }
}
