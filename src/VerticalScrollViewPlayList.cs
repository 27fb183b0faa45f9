/*
 * Shows a long playlist in a vertical scroll view with only a few row objects, recycling them as
 * the content scrolls. init sizes the content from testList and builds a pool of showCount rows,
 * each paired with a data index in itemIndex. Every frame Update calls onMovedCheck, which rotates
 * rows from head to tail or tail to head once the content moves past preContentPos by half a row.
 * The moved row is then re-placed and rebound through itemSetting to bl_ClipInfo. Searching moves
 * the full list into backupList and keeps only matches in testList, and ReturnMusicFilePlayList
 * restores the full list; each path rebuilds the pool by calling init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 아이템의 위치에 따라 개체를 새활용 시키는 스크롤뷰
/// </summary>

[RequireComponent(typeof(RectTransform), typeof(ScrollRectI))]
[RequireComponent(typeof(RectTransform), typeof(ScrollRectI), typeof(CanvasRenderer))]

public class VerticalScrollViewPlayList : MonoBehaviour
{
    /// <summary>
    /// One playlist entry; SetItem hands the entry itself to bl_ClipInfo as MP and passes its dir,
    /// ID and attribute to GetInfo.
    /// </summary>
    public class MusicPlayList
    {
        public int ID;
        public string dir;
        public string attribute;
        public bool selected;
        public string duration;
    }

    public GameObject itemPrefab;
    public RectTransform contentRect;
    /// <summary>
    /// Data index shown by each pooled row: itemIndex[i] belongs to objectPool[i], and both lists
    /// are rotated together so they stay the same length and hold consecutive ascending indices.
    /// </summary>
    List<int> itemIndex = new List<int>();
    /// <summary>
    /// Entries currently displayed; while a search is active this holds only the matches.
    /// </summary>
    public List<MusicPlayList> testList = new List<MusicPlayList>();
    public List<MusicPlayList> backupList = new List<MusicPlayList>(); // 검색 모드에서 원리스트를 가지고 있음
    // 전역 변수
    List<RectTransform> objectPool = new List<RectTransform>();
    /// <summary>
    /// Content y at which the rows were last balanced; onMovedCheck compares the content against it
    /// plus or minus half a row, and each rotation shifts it by one row height.
    /// </summary>
    private Vector3 preContentPos;
    private float _itemHalfH;
    private float _itemHeight;
    private int showCount = 0; // 보여줄 아이템의 개수
    private RectTransform _mRect;
    private ScrollRectI _mScrollRect;
    private float _halfH;
    /// <summary>
    /// Extra y offset added to every row position; init sets it to 0 in both branches.
    /// </summary>
    private float startHeight;
    /// <summary>
    /// Replaced in Awake by half the content's starting height; init uses it to size the content
    /// when the whole list fits in the pool.
    /// </summary>
    private float initHeight = 251;

    /// <summary>
    /// True while testList is a filtered copy; it keeps later searches from overwriting backupList
    /// with an earlier search result.
    /// </summary>
    private bool isFindMode;

    // 프로퍼티
    private float itemHalfH
    {
        get
        {
            // Zero means not yet measured, so a prefab with zero height is measured again on every
            // read.
            if (_itemHalfH == 0)
            { // 필요할 때만 계산한다
                _itemHalfH = itemPrefab.GetComponent<RectTransform>().rect.height * 0.5f;
            }
            return _itemHalfH;
        }
    }
    private float itemHeight
    {
        get
        {
            if (_itemHeight == 0)
            { // 필요할 때만 계산한다
                _itemHeight = itemPrefab.GetComponent<RectTransform>().rect.height;
            }
            return _itemHeight;
        }
    }
    private RectTransform headObject
    {
        get
        {
            // Null when the pool is empty, which is the case before init and after any reset
            // method.
            if (objectPool.Count != 0)
            {
                return objectPool[0];
            }
            return null;
        }
    }
    private RectTransform tailObject
    {
        get
        {
            if (objectPool.Count != 0)
            {
                return objectPool[objectPool.Count - 1];
            }
            return null;
        }
    }
    // 컴포넌트 캐싱
    private RectTransform mRect
    {
        get
        {
            if (_mRect == null)
            { // 필요할 때만 계산한다
                _mRect = GetComponent<RectTransform>();
            }
            return _mRect;
        }
    }
    private ScrollRectI mScrollRect
    {
        get
        {
            if (_mScrollRect == null)
            { // 필요할 때만 계산한다
                _mScrollRect = GetComponent<ScrollRectI>();
            }
            return _mScrollRect;
        }
    }
    // 뷰포트(스크롤뷰 Rect) 높이의 절반
    private float halfH
    {
        get
        {
            // Measured once and kept, so later resizing of the viewport does not change this
            // value.
            if (_halfH == 0)
            { // 필요할 때만 계산한다
                _halfH = Math.Abs(mRect.rect.height) * 0.5f;
            }
            return _halfH;
        }
    }

    /// <summary>
    /// Fraction of the list that comes before an index; for example, index 5 of 20 entries gives
    /// 0.25.
    /// </summary>
    private float indexNormalized(int _index)
    {
        return (float)_index / testList.Count;
    }

    // Use this for initialization
    void Awake()
    {
        // Awake runs before any init call, so the fallback content height is taken from the size
        // the content has in the scene.
        initHeight = contentRect.sizeDelta.y / 2f;
    }

    /// <summary>
    /// Zeroes the horizontal offsets so the content's left and right edges sit exactly on its
    /// anchors.
    /// </summary>
    private void SetOffset()
    {
        RectTransform tempContent = contentRect.GetComponent<RectTransform>();

        Vector2 tempVec2 = tempContent.offsetMin;
        tempVec2.x = 0;
        tempContent.offsetMin = tempVec2;

        tempVec2 = tempContent.offsetMax;
        tempVec2.x = 0;
        tempContent.offsetMax = tempVec2;
    }

    // 초기화
    void init()
    {
        RectTransform item = new RectTransform();

        if (itemPrefab.GetComponent<RectTransform>())
        {
            item = itemPrefab.GetComponent<RectTransform>();
        }
        else
        {
            Debug.Log("Error : 아이템에 RectTransform 없음!");
            return;
        }
        // 표시할 아이템 개수 계산
        showCount = Mathf.RoundToInt(Mathf.Abs(mRect.rect.height) / item.rect.height) + 4;

        int itemCount = testList.Count;

        // With 50 entries of height 100, the content becomes 5000 high, so the scrollbar spans the
        // whole list; a list that fits in the pool gets a fixed height instead.
        if (showCount < testList.Count)
        {
            contentRect.sizeDelta = new Vector2(item.rect.width, item.rect.height * itemCount);

            startHeight = 0;

        }
        else
        {
            contentRect.sizeDelta = new Vector2(item.rect.width, initHeight * 2 + item.rect.height * 0.5f);
            startHeight = 0;

        }

        // The view is scrolled to the top so that rows 0 to showCount-1 match what is visible; the
        // tracking point below ends up one row height above the content's y.
        mScrollRect.verticalNormalizedPosition = 1f;

        // 스크롤 진행 추적에 사용되는 변수
        preContentPos = new Vector3(
            contentRect.localPosition.x,
            contentRect.localPosition.y - itemHeight + itemHeight * 2,
            contentRect.localPosition.z
            );

        // 평소 스크롤뷰의 스크롤의 경우 Content의 높이가 넓다.
        // 엄청 많아봤자 밑에 것들은 보이지않기 때문에 메모리를 낭비시키고 렉걸림.

        itemIndex.Clear();
        // Rows start with data indexes 0 to showCount-1, matching the scroll-to-top above.
        for (int i = 0; i < showCount; i++)
        {
            itemIndex.Add(i);
        }

        // 컨텐츠 하위에 showCount 만큼 오브젝트 생성
        // 재사용을 위함.

        // objectPool.Count does not match the # of items: a pool built for another view height is
        // replaced whole, so it keeps the length of itemIndex.
        if (objectPool.Count != showCount)
        {
            for (int i = 0; i < objectPool.Count; i++)
            {
                Destroy(objectPool[i].gameObject);
            }
            objectPool.Clear();
            for (int i = 0; i < showCount; i++)
            {
                GameObject obj = Instantiate(itemPrefab);
                RectTransform objRect = obj.GetComponent<RectTransform>();
                objRect.name = string.Format("item_{0}", itemIndex[i]); // 생성할때
                objRect.transform.SetParent(contentRect.transform);
                objRect.transform.localPosition = Vector3.zero;
                objectPool.Add(objRect);

                itemSetPosition(objectPool[i], itemIndex[i]);

                // Extra rows stay in the pool but are hidden; for example, 3 entries with 12 rows
                // show only 3.
                if (i >= testList.Count)
                {
                    objectPool[i].gameObject.SetActive(false);
                }
                else
                {
                    itemSetPosition(objectPool[i], itemIndex[i]);
                    objectPool[i].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < showCount; i++)
            {
                RectTransform rc = contentRect.GetChild(i).GetComponent<RectTransform>();
                rc.name = string.Format("item_{0}", itemIndex[i]); // 생성할때
                itemSetPosition(objectPool[i], itemIndex[i]);

                if (i >= testList.Count)
                {
                    objectPool[i].gameObject.SetActive(false);
                }
                else
                {
                    itemSetPosition(objectPool[i], itemIndex[i]);
                    objectPool[i].gameObject.SetActive(true);
                }
            }
        }

        // Binds data to every row, including the hidden ones; SetItem skips indexes past the end
        // of testList.
        allItemReset();

        for (int i = 0; i < objectPool.Count; i++)
        {
            Vector3 tempVec = objectPool[i].transform.GetComponent<RectTransform>().localEulerAngles;

            tempVec.y = 0;
            objectPool[i].transform.GetComponent<RectTransform>().localEulerAngles = tempVec;
        }
        // Cancels any leftover scroll inertia so that rotation only starts once the user scrolls.
        mScrollRect.StopMovement();



        SetOffset();
    }

    // 모든 아이템 위치 재설정
    void allItemReset()
    {
        for (int i = 0; i < showCount; i++)
        {
            itemSetting(objectPool[i], itemIndex[i]);
        }
    }

    // 스크롤 체크하여 개체 재활용
    void onMovedCheck()
    {
        // A fast fling can rotate several rows in one frame. HeadToTail and TailToHead return
        // without moving preContentPos at the ends of the list, so the condition can stay true;
        // the cap of 200 passes ends the loop.
        int roopIndex = 0;
        while (true)
        {
            if (contentRect.localPosition.y > preContentPos.y + itemHalfH)
            {
                HeadToTail();
            }
            else if (contentRect.localPosition.y < preContentPos.y - itemHalfH)
            {
                TailToHead();
            }
            else
            {
                break;
            }
            roopIndex++;
            if (roopIndex >= 200)
            {

                break;
            }
        }
    }

    // 상단에서 사라진 개체를 하단으로 재활용
    private void HeadToTail()
    {
        // 컨텐츠 높이를 넘어서면 추가하지 않는다
        if (testList.Count <= itemIndex[itemIndex.Count - 1] + 1)
        {
            return;
        }
        // 개체를 재활용
        objectPool.Add(objectPool[0]); // 하단(Tail)에 사용될 개체 추가
        objectPool.RemoveAt(0); // 상단(Head)에 있던 개체 제거
        // 인덱스를 여기서 뒤에 놓는다
        itemIndex.Add(itemIndex[itemIndex.Count - 1] + 1);
        itemIndex.RemoveAt(0);
        preContentPos.Set(preContentPos.x, preContentPos.y + itemHeight, preContentPos.z);

        // The moved row is repositioned and rebound only while the content lies within the pool's
        // span of the new threshold.
        if (contentRect.localPosition.y <= preContentPos.y + (itemHeight) * this.objectPool.Count)
        {
            int index = objectPool.Count - 1;
            itemSetting(objectPool[index], itemIndex[index]);
        }
    }

    // 하단에서 사라진 개체를 상단으로 재활용
    private void TailToHead()
    {
        // 컨텐츠 상단을 넘어서면 추가하지 않는다
        if (0 >= itemIndex[0])
        {
            return;
        }

        // 개체를 재활용
        objectPool.Insert(0, objectPool[objectPool.Count - 1]); // 상단(Head)에 사용될 개체 추가
        objectPool.RemoveAt(objectPool.Count - 1);              // 하단(Tail)에 있던 개체 제거
        itemIndex.Insert(0, itemIndex[0] - 1);
        itemIndex.RemoveAt(itemIndex.Count - 1);
        preContentPos.Set(preContentPos.x, preContentPos.y - itemHeight, preContentPos.z);

        if (contentRect.localPosition.y >= preContentPos.y - itemHeight * this.objectPool.Count)
        {
            itemSetting(objectPool[0], itemIndex[0]);
        }
    }

    // 아이템 위치/이름/컨텐츠 재설정
    void itemSetting(RectTransform _item, int _index)
    {
        itemSetPosition(_item, _index);
        itemSetName(_item, _index);
        SetItem(_item, _index);
    }

    // 아이템 위치
    void itemSetPosition(RectTransform _item, int _index)
    {
        // Example: with a content height of 5000, rows 100 high and index 3, the row's y is 2500 -
        // (300 + 50) + 0 = 2150. Each row sits half a row height further down than its index alone
        // would place it.
        float height = contentRect.rect.height * 0.5f;
        float target = itemHeight * _index;
        float increment = itemHeight * 0.5f;

        float position = height - (target + increment) + startHeight;

        _item.localPosition = new Vector3(
            _item.localPosition.x,
            position,
            _item.localPosition.z
            );

        _item.localScale = new Vector3(1, 1, 1);    // 간헐적으로 스케일 바뀜 방지
    }

    // 아이템 인덱스(오브젝트명)
    void itemSetName(RectTransform _item, int _index)
    {
        _item.name = string.Format("item_{0}", _index);
    }

    // 아이템 콘텐츠
    void SetItem(RectTransform _item, int _index)
    {
        // A row whose index is past the end of the list keeps whatever it showed before.
        if (testList.Count > _index)
        {
            bl_ClipInfo temp = _item.transform.GetComponent<bl_ClipInfo>();
            temp.MP = testList[_index];
            temp.GetInfo(testList[_index].dir, testList[_index].ID, testList[_index].attribute);
        }
    }

    /// <summary>
    /// Forwards the call to every pooled row, hidden ones included.
    /// </summary>
    public void showListMark()
    {
        for (int i = 0; i < objectPool.Count; i++)
        {
            objectPool[i].transform.GetComponent<bl_ClipInfo>().showListMark();
        }
    }

    public void Init_VerticalScrollView()
    {
        // Clears the list and the rows, and ends a search with the list backed up before it. Update
        // does nothing until init builds rows again.
        itemIndex.Clear();
        testList.Clear();
        backupList.Clear();
        isFindMode = false;

        for (int i = 0; i < objectPool.Count; i++)
        {
            Destroy(objectPool[i].gameObject);
        }

        objectPool.Clear();

        StopAllCoroutines();
    }

    /// <summary>
    /// Destroys only the rows, keeping testList and the search state, so a following init rebuilds
    /// the same data.
    /// </summary>
    public void Init_ObectPool()
    {
        itemIndex.Clear();

        for (int i = 0; i < objectPool.Count; i++)
        {
            Destroy(objectPool[i].gameObject);
        }

        objectPool.Clear();
    }

    /// <summary>
    /// This is the entry point once testList has been filled.
    /// </summary>
    public void MakeMusicPlayListList()
    {
        init();
    }

    /// <summary>
    /// Matching ignores case because both the key and dir are lowercased; an empty key matches
    /// every entry.
    /// </summary>
    public void MakeFindFilePlayList(string key)
    {
        string tempKey = key.ToLower();

        // backup 으로 원본을 관리

        if (!isFindMode)
        {
            // Only the first search copies the full list. Later searches filter that saved copy,
            // so a broader second key brings back entries that the first search dropped.
            backupList.Clear();
            for (int i = 0; i < testList.Count; i++)
            {
                backupList.Add(testList[i]);
            }

            isFindMode = true;
        }

        itemIndex.Clear();
        testList.Clear();

        // Emptying the pool makes init build fresh rows sized for the filtered list.
        for (int i = 0; i < objectPool.Count; i++)
        {
            Destroy(objectPool[i].gameObject);
        }
        objectPool.Clear();

        StopAllCoroutines();

        for (int i = 0; i < backupList.Count; i++)
        {
            if (backupList[i].dir.ToLower().Contains(tempKey))
            {
                testList.Add(backupList[i]);
            }
        }
        init();
    }

    public void ReturnMusicFilePlayList()
    {
        // Nothing is restored if no search has run since the last reset, because
        // Init_VerticalScrollView and this method both empty backupList.
        if (backupList.Count == 0)
        {
            return;
        }

        testList.Clear();

        for (int i = 0; i < backupList.Count; i++)
        {
            testList.Add(backupList[i]);
        }
        backupList.Clear();

        isFindMode = false;

        itemIndex.Clear();

        for (int i = 0; i < objectPool.Count; i++)
        {
            Destroy(objectPool[i].gameObject);
        }
        objectPool.Clear();

        StopAllCoroutines();

        init();
    }

    // Update is called once per frame
    void Update()
    {
        // Scrolling is checked only after init has built rows; each reset method empties the pool
        // and so stops recycling.
        if (objectPool.Count > 0)
        {
            onMovedCheck();
        }
    }
}
