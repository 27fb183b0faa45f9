/*
 * Drags a top bar, a bottom bar and a scroll area's lower offset together with a vertical gesture,
 * then settles all three into one of two resting layouts. While m_ScrollRectEx.routeToParent is
 * false, each drag event moves them by a quarter of the pointer's vertical delta within fixed
 * limits. On release, the top bar's position picks the layout and three coroutine chains ease
 * toward it; a new drag stops those chains.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MoveTopBottomMenu : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
{
    public RectTransform m_ScrollBarRect;
    public ScrollRectExI m_ScrollRectEx;
    public RectTransform TopContent;
    public RectTransform BottomContent;
    public RectTransform MainPanel;
    public float up_y = -46;

    public bool isDrag;

    private Vector2 startPos;

    private float ScrollSpeed = 1.0f;
    private float _timeStartedLerping;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    #region IBeginDragHandler implementation
    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log(">>> begindrag");
        isDrag = true;

        startPos = MainPanel.anchoredPosition;

        StopAllCoroutines();
    }

    #endregion

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {
        // The top bar moves with the pointer and the other two move against it: delta.y = 40
        // raises TopContent by 10 and lowers BottomContent and the offset by 10, limited to ±up_y
        // (±46 by default), ±15 and 0..60.
        if (!m_ScrollRectEx.routeToParent)
        {
            var newPos = TopContent.anchoredPosition;
            newPos.y += eventData.delta.y * 0.25f;
            if (newPos.y < up_y)
            {
                newPos.y = up_y;
            }

            if (newPos.y >= -up_y)
            {
                newPos.y = -up_y;
            }

            TopContent.anchoredPosition = newPos;

            newPos = BottomContent.anchoredPosition;
            newPos.y -= eventData.delta.y * 0.25f;
            if (newPos.y < -15f)
            {
                newPos.y = -15f;
            }

            if (newPos.y >= 15)
            {
                newPos.y = 15;
            }

            BottomContent.anchoredPosition = newPos;
            newPos = m_ScrollBarRect.offsetMin;
            newPos.y -= eventData.delta.y * 0.25f;

            if (newPos.y < 0)
            {
                newPos.y = 0;
            }

            if (newPos.y >= 60)
            {
                newPos.y = 60;
            }

            m_ScrollBarRect.offsetMin = newPos;
        }

        isDrag = true;
    }

    #endregion

    #region IEndDragHandler implementation

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log(">>> enddrag");
        isDrag = false;
        var newPos = TopContent.anchoredPosition;

        // A single shared start time makes all three chains reach their targets together after
        // ScrollSpeed seconds.
        _timeStartedLerping = Time.time;
        StopAllCoroutines();

        // If the top bar is below 0 it settles at up_y, with the bottom bar at 15 and the offset
        // at 60; otherwise it settles at -up_y, with the bottom bar at -15 and the offset at 0.
        if (newPos.y < 0)
        {
            newPos.y = up_y;
            StartCoroutine(MovePointLerp(TopContent, newPos));
            newPos = BottomContent.anchoredPosition;
            newPos.y = 15;
            StartCoroutine(MovePointLerp(BottomContent, newPos));
            newPos = m_ScrollBarRect.offsetMin;
            newPos.y = 60;
            StartCoroutine(MoveOffsetLerp(m_ScrollBarRect, newPos));
        }
        else
        {
            newPos.y = -up_y;
            StartCoroutine(MovePointLerp(TopContent, newPos));
            newPos = BottomContent.anchoredPosition;
            newPos.y = -15;
            StartCoroutine(MovePointLerp(BottomContent, newPos));
            newPos = m_ScrollBarRect.offsetMin;
            newPos.y = 0;
            StartCoroutine(MoveOffsetLerp(m_ScrollBarRect, newPos));
        }
    }

    IEnumerator MoveOffsetLerp(RectTransform go, Vector2 TPos)
    {
        // Each step lerps from the current, already moved offset by the fraction of ScrollSpeed
        // elapsed, then after 0.05 s starts a fresh coroutine for the next step, which gives an
        // ease-out; at 0.5 s the step covers half of what remains. Once the fraction reaches 1 the
        // exact target is set.
        Vector2 startPosition = go.offsetMin;
        float timeSinceStarted = Time.time - _timeStartedLerping;
        float percentageComplete = timeSinceStarted / ScrollSpeed;

        startPosition = Vector2.Lerp(startPosition, TPos, percentageComplete);
        if (percentageComplete < 1.0f)
        {
            go.offsetMin = startPosition;
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(MoveOffsetLerp(go, TPos));
        }
        else
        {
            go.offsetMin = TPos;
            yield break;
        }
    }
    IEnumerator MovePointLerp(RectTransform go, Vector2 TPos)
    {
        // Uses the same stepping as MoveOffsetLerp, applied to anchoredPosition.
        Vector2 startPosition = go.anchoredPosition;
        float timeSinceStarted = Time.time - _timeStartedLerping;
        float percentageComplete = timeSinceStarted / ScrollSpeed;

        startPosition = Vector2.Lerp(startPosition, TPos, percentageComplete);
        if (percentageComplete < 1.0f)
        {
            go.anchoredPosition = startPosition;
            yield return new WaitForSeconds(0.05f);
            StartCoroutine(MovePointLerp(go, TPos));
        }
        else
        {
            go.anchoredPosition = TPos;
            yield break;
        }
    }
    #endregion
}
