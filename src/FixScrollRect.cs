/*
 * Forwards drag and scroll events to MainScroll and stops its movement on a tap. A pointer press
 * starts a 0.1 s check that halts scrolling unless a drag has begun by then. isDrag is shared by
 * these handlers and is cleared only 0.11 s after a drag ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixScrollRect : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
{
    public ScrollRect MainScroll;
    public bool isDrag;

    public void OnPointerDown(PointerEventData eventData)
    {
        StartCoroutine(checkStopMovement());
    }
    IEnumerator checkStopMovement()
    {
        yield return new WaitForSeconds(0.1f);
        if (!isDrag)
        {
            MainScroll.StopMovement();
        }
    }

    #region IBeginDragHandler implementation
    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log(">>> begindrag");
        // Cancels a pending tap check and a pending isDrag reset, so an earlier gesture cannot
        // stop this drag or mark it finished.
        StopAllCoroutines();
        isDrag = true;
        MainScroll.OnBeginDrag(eventData);
    }

    #endregion

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {
        MainScroll.OnDrag(eventData);
        isDrag = true;
    }
    IEnumerator onDragAgain(PointerEventData eventData)
    {
        yield return new WaitForSeconds(0.02f);
        MainScroll.OnDrag(eventData);
    }
    #endregion

    #region IEndDragHandler implementation

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log(">>> enddrag");
        MainScroll.OnEndDrag(eventData);
        StartCoroutine(Dragfalse());
    }
    IEnumerator Dragfalse()
    {
        // Waits slightly past the 0.1 s tap-check window before isDrag is cleared.
        yield return new WaitForSeconds(0.11f);
        isDrag = false;
    }
    #endregion

    #region IScrollHandler implementation

    public void OnScroll(PointerEventData data)
    {
        Debug.Log(">>> scroll");
        MainScroll.OnScroll(data);
    }

    #endregion
}
