/*
 * Snaps a horizontally scrolled row of pages to whole pages and tilts each page and a camera pivot
 * by its offset from the view. Snap positions are sampled by setting the ScrollRectI's normalized
 * position to each page in turn and reading ScreensContainer's local position. changeRect repeats
 * this sampling after resizing the scroll area to the canvas width, and Update triggers it
 * whenever the screen size changes. DragBegin, OnDrag and DragEnd record a gesture and choose a
 * target page, which Update then eases toward with SmoothDamp.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRectI))]
public class HorizontalScrollSnap : MonoBehaviour
{
    [Tooltip("how many screens or pages are there within the content")]
    public int Screens = 1;
    [Tooltip("which screen or page to start on (starting at 1 for you designers)")]
    public int StartingScreen = 1;
    [Tooltip("the container the screens or pages belong to")]
    public Transform ScreensContainer;
    public Transform mCameraPivot;
    public RectTransform mScreen0;
    public RectTransform mScreen1;
    public RectTransform mScreen2;
    public RectTransform mScreen3;
    public RectTransform mScreen4;
    public RectTransform mScreen5;
    public RectTransform canVasRect;
    public RectTransform conTainer;

    private ScreenOrientation m_Screen;
    private float canVasXdelta;
    private int screenWidth, screenHeight;
    private List<Vector3> _positions;
    private ScrollRectI _scroll_rect;
    private Vector3 _lerp_target;
    private bool _lerp;
    private Vector3 _localpositionP;
    private Vector3 _localpositionBegin;

    private float _h_distance;
    private int _index;
    private bool _start;

    void Start()
    {
        _scroll_rect = gameObject.GetComponent<ScrollRectI>();
        _scroll_rect.inertia = false;
        _lerp = false;
        _start = true;
        _h_distance = 0;
        // Holds the 1-based StartingScreen only until changeRect(true) calls FindClosestFromShift
        // with shift 0, which replaces it with the 0-based nearest page.
        _index = StartingScreen;
        _localpositionP = ScreensContainer.localPosition;
        _localpositionBegin = ScreensContainer.localPosition;
        m_Screen = Screen.orientation;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        canVasXdelta = canVasRect.sizeDelta.x;

        _positions = new List<Vector3>();
        if (Screens > 0)
        {
            // Samples one resting position per page: with Screens = 4 the normalized positions are
            // 0, 1/3, 2/3 and 1, so _positions[k] is where the content rests on page k.
            for (int i = 0; i < Screens; ++i)
            {
                _scroll_rect.horizontalNormalizedPosition = (float)i / ((float)Screens - 1);
                _positions.Add(ScreensContainer.localPosition);
            }
        }
        _scroll_rect.horizontalNormalizedPosition = (float)(StartingScreen - 1) / ((float)Screens - 1);

        StartCoroutine(changeRect(true));
    }

    /// <summary>
    /// Turns the camera pivot 45° per full container width of offset from the starting page,
    /// without clamping: with a 3000 wide container and b - c = 750, y becomes -11.25°.
    /// </summary>
    public void setCameraAngle()
    {
        float a = conTainer.sizeDelta.x;
        float b = _positions[StartingScreen - 1].x;
        float c = ScreensContainer.localPosition.x;
        float d = b - c;
        float e = (-d) / a;
        Vector3 rotation = mCameraPivot.localEulerAngles;
        rotation.y = e * 45f;
        mCameraPivot.localEulerAngles = rotation;
    }

    /// <summary>
    /// Tilts rect by its page's offset from the current content position, with one page width
    /// giving the full 45°: offset 250 at width 500 gives 22.5°, and anything beyond one width
    /// stays at ±45°.
    /// </summary>
    public void setAngle(RectTransform rect, int n, float width)
    {
        float a = _positions[n].x;
        float b = ScreensContainer.localPosition.x;
        //패널이 -w/2 ~ w/2 사이에 있는동안
        float c = a - b;
        //로테이션값은 -45~45도 
        float d = c / width;
        d = Mathf.Clamp(d, -1, 1);
        Vector3 rotation = rect.localEulerAngles;
        rotation.y = d * 45f;
        rect.localEulerAngles = rotation;
    }

    public void SetRotateOfScreen()
    {
        float xx = conTainer.sizeDelta.x;
        float width = xx / Screens;

        setCameraAngle();
        // Indexes 0 to 5 are read from _positions, so at least six pages must have been sampled.
        setAngle(mScreen0, 0, width);
        setAngle(mScreen1, 1, width);
        setAngle(mScreen2, 2, width);
        setAngle(mScreen3, 3, width);
        setAngle(mScreen4, 4, width);
        setAngle(mScreen5, 5, width);
    }

    public void ChangeOri()
    {
        // Cancels any changeRect still waiting, so only the newest one resizes the layout.
        StopAllCoroutines();
        StartCoroutine(changeRect(false));
    }

    IEnumerator changeRect(bool go)
    {
        int c = 0;
        // Remembers the nearest page before resizing, so the same page can be restored afterwards.
        FindClosestFromShift(ScreensContainer.localPosition, _positions, 0);
        c = _index;
        if (!go)
        {
            // When not starting up, polls every 0.1 s until the canvas width differs from the last
            // recorded width.
            while (canVasXdelta == canVasRect.sizeDelta.x)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        canVasXdelta = canVasRect.sizeDelta.x;

        RectTransform rectScroll = GetComponent<RectTransform>();
        Vector2 pos = rectScroll.anchoredPosition;
        Vector2 pmax = rectScroll.offsetMax;
        Vector2 pmin = rectScroll.offsetMin;
        Vector2 tpos = conTainer.anchoredPosition;
        Vector2 tmax = conTainer.offsetMax;
        Vector2 tmin = conTainer.offsetMin;
        Vector2 cmax = canVasRect.offsetMax;
        Vector2 cmin = canVasRect.offsetMin;

        pmax.x = canVasRect.sizeDelta.x;
        pos.x = canVasRect.sizeDelta.x / 2;

        rectScroll.offsetMax = pmax;
        rectScroll.anchoredPosition = pos;

        // Sizes the container to one canvas width per page: with width 1080 and 6 pages the
        // offsets become -1080 and 5400, a span of 6480.
        tmin.x = -canVasRect.sizeDelta.x;
        tmax.x = canVasRect.sizeDelta.x * Screens + tmin.x;
        tpos.x = canVasRect.sizeDelta.x;

        Debug.Log("KPS : changeRect " + canVasRect.sizeDelta.x.ToString());

        conTainer.offsetMin = tmin;
        conTainer.offsetMax = tmax;
        conTainer.anchoredPosition = tpos;

        _positions.Clear();

        for (int i = 0; i < Screens; ++i)
        {
            _scroll_rect.horizontalNormalizedPosition = (float)i / ((float)Screens - 1);
            _positions.Add(ScreensContainer.localPosition);
        }

        _scroll_rect.horizontalNormalizedPosition = (float)c / ((float)Screens - 1);

        // Snaps onto the restored page and makes it the lerp target, so a running lerp in Update
        // does not pull the content back to a pre-resize position.
        ScreensContainer.localPosition = FindClosestFromShift(ScreensContainer.localPosition, _positions, 0);
        _lerp_target = ScreensContainer.localPosition;

        yield return new WaitForSeconds(0.3f);
        SetRotateOfScreen();
    }

    void Update()
    {
        if (Screen.width != screenWidth || Screen.height != screenHeight)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            ChangeOri();
        }


        if (_lerp)
        {
            // time is SmoothDamp's velocity argument and restarts at 0.01 every frame because it
            // is local; passing 5 × deltaTime advances the damping five times faster than real
            // time.
            float time = 0.01f;
            float lerpTime = 0.6f;
            Vector3 position = ScreensContainer.localPosition;
            position.x = Mathf.SmoothDamp(position.x, _lerp_target.x, ref time, lerpTime, Mathf.Infinity, 5 * Time.deltaTime);
            ScreensContainer.localPosition = position;
            SetRotateOfScreen();

            // Stops within 0.001 units of the target; OnDrag also stops it.
            if (Vector3.Distance(ScreensContainer.localPosition, _lerp_target) < 0.001f)
            {
                _lerp = false;
            }
        }
    }

    public int getIndex()
    {
        return _index;
    }

    public void DragBegin()
    {
        _start = true;
    }

    public void DragEnd()
    {
        _start = true;
        if (_scroll_rect.horizontal)
        {
            int shift = 0;
            _lerp = true;
            // A page change needs both the total displacement since the drag began and the largest
            // single step to exceed 10 in the same direction: a drag from 0 to -60 whose biggest
            // step is -15 gives shift 1, the next page, while a short or slow drag snaps to the
            // nearest page.
            float val = ScreensContainer.localPosition.x - _localpositionBegin.x;
            if (val < -10 && _h_distance < -10)
            {
                shift = 1;
            }

            if (val > 10 && _h_distance > 10)
            {
                shift = -1;
            }

            _lerp_target = FindClosestFromShift(ScreensContainer.localPosition, _positions, shift);
        }
    }

    public void OnDrag()
    {
        // The first call of a gesture records the baseline and clears the largest step.
        if (_start == true)
        {
            _localpositionP = ScreensContainer.localPosition;
            _localpositionBegin = ScreensContainer.localPosition;
            _h_distance = 0;
            _start = false;
        }

        _lerp = false;
        Vector3 v = ScreensContainer.localPosition;
        float distance = v.x - _localpositionP.x;
        // _h_distance keeps the signed per-call movement with the largest magnitude, so steps -4,
        // -15 and +6 leave -15.
        if (Mathf.Abs(distance) > Mathf.Abs(_h_distance))
        {
            _h_distance = distance;
        }

        _localpositionP = ScreensContainer.localPosition;
        SetRotateOfScreen();
    }

    private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
    {
        Vector3 closest = Vector3.zero;
        float distance = Mathf.Infinity;

        foreach (Vector3 position in _positions)
        {
            if (Vector3.Distance(start, position) < distance)
            {
                distance = Vector3.Distance(start, position);
                closest = position;
            }
        }

        return closest;
    }

    private Vector3 FindClosestFromShift(Vector3 start, List<Vector3> positions, int shift)
    {
        Vector3 closest = Vector3.zero;
        float distance = Mathf.Infinity;

        int p = 0;
        for (int k = 0; k < positions.Count; ++k)
        {
            if (Vector3.Distance(start, positions[k]) < distance)
            {
                distance = Vector3.Distance(start, positions[k]);
                closest = positions[k];
                p = k;
            }
        }

        if (shift == 0)
        {
            _index = p;
        }
        else
        {
            // A shift moves from the stored _index, not from the nearest page, and is clamped to
            // 0..Screens-1, so a flick on the last page stays there.
            _index += shift;
            if (_index < 0) _index = 0;
            if (_index >= Screens) _index = Screens - 1;
            closest = positions[_index];
        }

        return closest;
    }
}
