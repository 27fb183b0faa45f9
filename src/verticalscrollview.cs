/*
 * Shows a long list of music entries from testList in a scrolling view by recycling a small pool
 * of row objects instead of making one row per entry. init sizes the content, builds or
 * repositions the pool and fills each row. Update calls onMovedCheck every frame, which rotates
 * rows between head and tail whenever the content has moved more than half a row from
 * preContentPos. objectPool, itemIndex and itemImagePath rotate together, so slot i of each refers
 * to the same row. MakeMusicFileList, MakeFindFileList and ReturnMusicFileList prepare testList
 * and then call init; a search first copies testList into backupList so it can be restored later.
 */
#define ENABLE_LOG
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(ScrollRectI), typeof(CanvasRenderer))]
[RequireComponent(typeof(RectTransform), typeof(ScrollRectI))]
public class VerticalScrollView : MonoBehaviour {
	/// <summary>
	/// The height of this prefab's RectTransform sets the row height and, through init, the number
	/// of pooled rows.
	/// </summary>
	public GameObject       itemPrefab;
	public FileFindAllMusic m_FileFind;
	public MusicMgr_Android m_plugInAudio;
	/// <summary>
	/// Rows are parented under this content, and its local y is compared with preContentPos to
	/// decide when rows must be recycled.
	/// </summary>
	public RectTransform    contentRect;

	/// <summary>
	/// This is the content y at which no rotation is due; each rotation moves it by one itemHeight
	/// in the direction of the shift.
	/// </summary>
	private Vector3 preContentPos;
	/// <summary>
	/// A cached value of 0 means not yet read, so it is read from the prefab on first use.
	/// </summary>
	private	float   _itemHalfH;
    private float 	_itemHeight;

	/// <summary>
	/// This is the pool size: the rows that fit in the view plus 4 spare, set by init.
	/// </summary>
	private int showCount;

	public bool isThumbnail = true;

	/// <summary>
	/// itemIndex[i] is the testList index shown by objectPool[i]; the values run consecutively,
	/// because the rotations only append last+1 or prepend first-1.
	/// </summary>
	private List<int> itemIndex = new List<int>();   //  각 item이 몇번째 데이터?

	/// <summary>
	/// A slot is set to false when its row is refilled and to true once the thumbnail pass has
	/// handled that row.
	/// </summary>
	List<bool>   itemImageDone = new List<bool>();
	public List<MusicFile> testList = new List<MusicFile>();
	/// <summary>
	/// While a search is active, this holds the full list and testList holds only the matches.
	/// </summary>
	public List<MusicFile> backupList = new List<MusicFile>();
	List<string> itemImagePath = new List<string>();
	List<RectTransform> objectPool = new List<RectTransform>();

	private RectTransform _mRect;
	private ScrollRectI _mScrollRect;
	private float _halfH;

	/// <summary>
	/// Awake replaces this default with half the content height; it only sizes the content when
	/// every entry fits in the view.
	/// </summary>
	private float initHeight = 251.0f;
	private bool  onMoveFlag;
	private bool  onMoveActive;
	private float savedPosY;
	private bool  applyLocalPosflag;
	/// <summary>
	/// This is added to every row's y; init sets it to 0 on both paths.
	/// </summary>
	private float startHeight;

	/// <summary>
	/// This is the sortMode from the last MakeMusicFileList call; 1 puts the title in the main text
	/// of each row.
	/// </summary>
	private int showTxtMode;
	private int album_shape;
	/// <summary>
	/// This is the index of the first entry whose ListAdd is not Dir, &gt;&gt; or Up; entries from
	/// here on get a numbered prefix in the sub text.
	/// </summary>
	private int sp_file_num;
	/// <summary>
	/// This flag chooses between the URL-keyed and the path-keyed favorite lists.
	/// </summary>
	private bool _thema;
	private bool isFindMode;

	private float itemHalfH {
		get {
			if (_itemHalfH == 0) {
				_itemHalfH = itemPrefab.GetComponent<RectTransform> ().rect.height * 0.5f;
			}
			return _itemHalfH;
		}
	}
    
	private float itemHeight {
		get {
			if ( _itemHeight == 0 ) {
 				_itemHeight = itemPrefab.GetComponent<RectTransform> ().rect.height; 
			}
			return _itemHeight;
		}
	}

	private RectTransform headObject {
		get {
			if( objectPool.Count == 0) {
                return null;
            }
			return objectPool[0];
		}
	}

	private RectTransform tailObject {
		get {
			if( objectPool.Count == 0) {
                return null;
            }
			return objectPool[objectPool.Count -1];
		}
	}

    private RectTransform mRect {
        get {
            if( _mRect == null ) {	
            	_mRect = GetComponent <RectTransform>();
            }			
			return _mRect;
        }
    }

	private ScrollRectI mScrollRect {
		get {
			if (_mScrollRect == null) {
				_mScrollRect = GetComponent<ScrollRectI>();
			}
			return _mScrollRect;
		}
	}

	/// <summary>
	/// This is half of this view's height, cached on first read.
	/// </summary>
	private float halfH {
		get {
			if (_halfH == 0) {
				_halfH = Math.Abs(mRect.rect.height) * 0.5f;
			}

			return _halfH;
		}
	}

	private float indexNormalized(int _index) {
		return _index / testList.Count;
	}

	/// <summary>
	/// For example, a content height of 502 gives an initHeight of 251.
	/// </summary>
	void Awake() {
    	initHeight = contentRect.sizeDelta.y / 2;
	}

	public void SetLocalPosflag(bool flag) {
		applyLocalPosflag = flag;
	}

	/// <summary>
	/// This records the content y, which SetLocalPosY puts back only after SetLocalPosflag(true)
	/// has armed it.
	/// </summary>
	public void SaveLocalPosY() {
   		Vector3 pos = contentRect.GetComponent<RectTransform>().localPosition;
  		savedPosY = pos.y;
	}

	/// <summary>
	/// The stored y is applied once and the flag is then cleared; init calls this last so that it
	/// overrides the top position init sets.
	/// </summary>
	public void SetLocalPosY() {
		if( applyLocalPosflag ) {
  			Vector3 pos = contentRect.GetComponent<RectTransform>().localPosition;
    		pos.y = savedPosY;
    		contentRect.GetComponent<RectTransform>().localPosition = pos;
			applyLocalPosflag = false;
		}
	}

	/// <summary>
	/// This zeroes the horizontal offsets, so the content's left and right edges sit on its
	/// anchors.
	/// </summary>
	private	void SetOffset() {
	    Vector2 value;
    	value = contentRect.GetComponent<RectTransform>().offsetMin;
    	value.x = 0;
    	contentRect.GetComponent<RectTransform>().offsetMin = value;
    	value = contentRect.GetComponent<RectTransform>().offsetMax;
    	value.x = 0;
    	contentRect.GetComponent<RectTransform>().offsetMax = value;
	}

	/// <summary>
	/// This rebuilds the view for the current testList, so callers fill and sort testList before
	/// calling it.
	/// </summary>
	void init() {
		string ukey = "album_shape";
		// A missing key is stored as 0, so later reads find it.
		if (PlayerPrefs.HasKey(ukey)) {
			album_shape = PlayerPrefs.GetInt(ukey,0);
		} else {
			PlayerPrefs.SetInt(ukey,0);
			album_shape = 0;
		}

		onMoveFlag = false;
		_mRect= GetComponent<RectTransform> ();    		
		RectTransform rItem = new RectTransform();
		if (itemPrefab.GetComponent<RectTransform> ()) {
			rItem = itemPrefab.GetComponent<RectTransform> ();		
		} else {
			Debug.Log("Error : 아이템에 RectTransform 없음!");
			return;
		}

		// For example, a view 1000 high with rows 100 high gives num 10 and a pool of 14 rows.
		int num = Mathf.RoundToInt (Mathf.Abs(mRect.rect.height) / rItem.rect.height);	// 보이는 아이템
		showCount = num + 4;


		int files = testList.Count;
		// With more entries than visible rows, the content is exactly one row per entry, e.g. 30
		// entries of 100 give a height of 3000; otherwise it gets a fixed height built from
		// initHeight.
		if( num < testList.Count ) {
    		contentRect.sizeDelta = new Vector2 (rItem.rect.width,rItem.rect.height *files);
    		startHeight = 0.0f;
		} else {
    		contentRect.sizeDelta = new Vector2 (rItem.rect.width,initHeight + initHeight + rItem.rect.height*0.5f);
    		startHeight = 0.0f;
		}

    	mScrollRect.verticalNormalizedPosition = 1.0f;
       	// The y becomes the current y plus one itemHeight, e.g. y 0 and rows of 100 give 100, so
       	// the first head-to-tail shift happens once the content y passes 150.
       	preContentPos = new Vector3 (contentRect.localPosition.x, contentRect.localPosition.y  - itemHeight + itemHeight*2 ,contentRect.localPosition.z);

		// The pool restarts at entries 0 to showCount-1, and every row is marked as needing its
		// picture again.
		itemIndex.Clear();
		itemImageDone.Clear();
		itemImagePath.Clear();
		for (int i = 0;i < showCount; i++) {
			itemIndex.Add (i);
			itemImageDone.Add (false);
			itemImagePath.Add (string.Empty);
		}
	
// オブジェクトの作成		
		// A pool built for another view height is replaced whole, so it keeps the length of itemIndex.
		if (objectPool.Count != showCount) {
			for( int i = 0;i < objectPool.Count; i++) {
				Destroy(objectPool[i].gameObject);
			}
			objectPool.Clear ();
		
			for (int i = 0; i < showCount; i++) {
				GameObject obj = Instantiate (itemPrefab);
				RectTransform rObj = obj.GetComponent<RectTransform>();

				rObj.name = String.Format ("item_{0}",itemIndex[i]);
				rObj.transform.SetParent (contentRect.transform);
				rObj.transform.localPosition = Vector3.zero;
				objectPool.Add (rObj);
				itemSetPosition (objectPool[i],itemIndex [i]);
				// Slots past the end of a short list are still positioned but are hidden.
				if( i >= testList.Count ) {
					objectPool[i].gameObject.SetActive(false);
				} else {
					objectPool[i].gameObject.SetActive(true);
				}
			}
// 既存オブジェクトの配置
		}else {
			for (int i = 0;i < showCount;i++) {
				RectTransform rT = contentRect.GetChild(i).GetComponent<RectTransform>();
				rT.name = String.Format ("item_{0}",itemIndex[i]);
				itemSetPosition (objectPool[i],itemIndex [i]);
				if( i >= testList.Count ) {
					objectPool[i].gameObject.SetActive(false);
				} else {
					objectPool[i].gameObject.SetActive(true);
				}
			}
		}

		Debug.Log ( "Album : allItemReset Call");
		// Every pooled row is filled with its entry here, after the positions above.
		allItemReset();

		// The y rotation of every row is reset to 0.
		for( int i = 0;i < objectPool.Count;i++ ) {
			Vector3 v = objectPool[i].transform.GetComponent<RectTransform>().localEulerAngles;
			v.y = 0f;
			objectPool[i].transform.GetComponent<RectTransform>().localEulerAngles = v;
		}
        
        mScrollRect.StopMovement();

		// Stopping first keeps only one thumbnail loop running; it also ends any fades still in
		// progress.
		if (isThumbnail) {
			StopAllCoroutines ();
			StartCoroutine(DelayedMusicAlbumThumbnail());
		}

		// Rotation in onMovedCheck stays off until the pool and itemIndex are rebuilt.
		onMoveActive = true;
		
		SetOffset();
		SetLocalPosY();
	}

	private IEnumerator DelayedMusicAlbumThumbnail() {
		yield return new WaitForSeconds(0.25f);
		StartCoroutine (MusicAlbumThumnail ());
	}

    /// <summary>
    /// Each pooled row is positioned, named and filled for its index, and its thumbnail is marked
    /// as pending.
    /// </summary>
    private void allItemReset() { 
		for (int i = 0; i < showCount; i++) {
	        itemSetting (objectPool [i], itemIndex[i]);
    	    itemImageDone [i] = false;
		}
    }

	/// <summary>
	/// Each pass moves one row and shifts preContentPos by a row, until the content is within half
	/// a row of it or 200 passes are done. For example, with rows of 100, preContentPos.y 100 and
	/// content y 420, three head-to-tail shifts bring preContentPos.y to 400 and the loop stops.
	/// </summary>
	private void onMovedCheck() {
		onMoveFlag = true;
		if (onMoveActive) {
			for (int i = 0; i < 200; i++) {
				if (contentRect.localPosition.y > preContentPos.y + itemHalfH) {
					HeadToTail ();
				} else if (contentRect.localPosition.y < preContentPos.y - itemHalfH) {
					TailToHead ();
				}
				else
				{
					break;
				}
			}
		}
		onMoveFlag = false;
	}

	/// <summary>
	/// This runs when the content has moved up: the first row is reused as the last, showing the
	/// entry after the current last. For example, with 30 entries and itemIndex 16 to 29, 30 &lt;=
	/// 30 holds and nothing moves.
	/// </summary>
	private void HeadToTail() {
		if (testList.Count <= itemIndex [itemIndex.Count -1]+1) {
			return;
		}

		objectPool.Add(objectPool[0]);				// ヒエラルキー上は移動しない。　プライベート配列をローテーションしているだけ
		objectPool.RemoveAt(0);

		itemImagePath.Add (string.Empty);
		itemImagePath.RemoveAt (0);

		// The entry leaving the view drops its reference to the row object before the row is
		// reused.
		testList [itemIndex [0]].ListObj = null;
		itemIndex.Add (itemIndex [itemIndex.Count - 1] + 1);
		itemIndex.RemoveAt (0);

		preContentPos.Set (preContentPos.x, preContentPos.y + itemHeight, preContentPos.z);

		// The recycled row, now last, is moved, named and filled for its new index, and its
		// thumbnail is marked as pending.
		if (contentRect.localPosition.y <= preContentPos.y + (itemHeight * objectPool.Count)) {
			int i = objectPool.Count - 1;
			itemSetting (objectPool [i], itemIndex [i]);
			itemImageDone [i] = false;
		}

	}

	/// <summary>
	/// This mirrors HeadToTail: the last row is reused as the first, showing the entry before
	/// itemIndex[0], and it stops at entry 0.
	/// </summary>
	private void TailToHead() {
		if (0 >= itemIndex [0]) {
			return;
		}

		objectPool.Insert(0,objectPool[objectPool.Count -1]);		// ヒエラルキー上は移動しない。　プライベート配列をローテーションしているだけ
		objectPool.RemoveAt(objectPool.Count -1 );

		itemImagePath.Insert(0,string.Empty);
		itemImagePath.RemoveAt(itemImagePath.Count -1 );

		testList [itemIndex [itemIndex.Count - 1]].ListObj = null;
		itemIndex.Insert (0, itemIndex [0] - 1);
		itemIndex.RemoveAt (itemIndex.Count - 1);

		preContentPos.Set (preContentPos.x, preContentPos.y - itemHeight, preContentPos.z);
        

		if (contentRect.localPosition.y >= preContentPos.y - (itemHeight * objectPool.Count)) {
			itemSetting (objectPool [0], itemIndex [0]);
			itemImageDone [0] = false;
		}
	}

	/// <summary>
	/// A row is positioned, then named, then filled, all for the same index.
	/// </summary>
	private void itemSetting( RectTransform _item,int _index) {
        itemSetPosition(_item,_index);
        itemSetName(_item,_index);
		SetItem(_item,_index);
	}

	/// <summary>
	/// Rows are centered one itemHeight apart counting down from half the content height. For
	/// example, a content height of 3000, index 2 and rows of 100 give 1500 - (200 + 50) + 0 =
	/// 1250.
	/// </summary>
	private void itemSetPosition( RectTransform _item,int _index) {
        float contentH = contentRect.rect.height * 0.5f;
        float itemposH = itemHeight * _index;
        float itemplusH = itemHeight * 0.5f;
        float yinit = contentH - (itemposH + itemplusH) + startHeight;

        _item.localPosition =  new Vector3(_item.localPosition.x, yinit, _item.localPosition.z);
        _item.localScale = new Vector3(1.0f,1.0f,1.0f);                             // 2015/10/19
	}

	private void itemSetName( RectTransform _item,int _index) {
        _item.name = String.Format ("item_{0}",_index);
	}

	
	/// <summary>
	/// The numbered prefix counts from sp_file_num, e.g. with sp_file_num 3, index 5 gets "3) ".
	/// </summary>
	private void SetItem(RectTransform _item,int _index) {
		string sp = string.Empty;
		if( _index >= sp_file_num) {
			sp = ((_index - sp_file_num) +1 ).ToString () + ") ";
		}
		// An album_shape of 0 turns the mask and its image on; any other value turns both off.
		if( album_shape == 0 ) {
			_item.transform.FindChild ("Mask").GetComponent<Mask> ().enabled = true;
			_item.transform.FindChild ("Mask").GetComponent<Image> ().enabled = true;
		} else {
			_item.transform.FindChild ("Mask").GetComponent<Mask> ().enabled = false;
			_item.transform.FindChild ("Mask").GetComponent<Image> ().enabled = false;
		}
		// The row's old picture is freed before the row shows another entry.
		Destroy (_item.transform.FindChild ("Mask").FindChild ("ImgIcon").GetComponent<RawImage> ().texture);
		_item.transform.FindChild ("Mask").FindChild ("ImgIcon").GetComponent<RawImage> ().texture = null;
		// The icon shows as a faint tint until a thumbnail is loaded.
		_item.transform.FindChild ("Mask").FindChild ("ImgIcon").GetComponent<RawImage> ().color = new Color (0.0f,0.0f,0.0f,0.1f);
		// For an index past the end of the list only the picture is cleared, and the texts keep
		// whatever they held.
		if (testList.Count > _index) {
			if (testList [_index].favorite) {
				_item.transform.FindChild ("Favorite").GetComponent<Text> ().color = new Color (1, 1, 1, 1);
			} else {
				_item.transform.FindChild ("Favorite").GetComponent<Text> ().color = new Color (1, 1, 1, 0);
			}
			// When showTxtMode is 1, the main text shows the title, or "Up Directory" for the ../
			// entry, or "No Title" when the title is empty; in other modes it shows Text.
			if( showTxtMode == 1 ) {
				if( testList [_index].Text == "../") {
					_item.transform.FindChild ("MainTxt").GetComponent<Text> ().text = "Up Directory";
				} else if( testList [_index].title == string.Empty ) {
					_item.transform.FindChild ("MainTxt").GetComponent<Text> ().text = "No Title";
				} else {
                    _item.transform.FindChild ("MainTxt").GetComponent<Text> ().text = testList [_index].title;
                }
			} else {
				_item.transform.FindChild ("MainTxt").GetComponent<Text> ().text = testList [_index].Text;
			}
			// SCloud entries show their license in the sub text; in the other cases the sub text
			// shows whichever of Text and title the main text does not.
			if( testList[_index].MF.ListAdd == "SCloud") {
				_item.transform.FindChild ("SubTxt").GetComponent<Text> ().text = sp + testList [_index].license;
			} else if ( showTxtMode == 1 ) {
				_item.transform.FindChild ("SubTxt").GetComponent<Text> ().text = sp + testList [_index].Text;
			} else {
				_item.transform.FindChild ("SubTxt").GetComponent<Text> ().text = sp + testList [_index].title;
			}
			_item.transform.FindChild ("Directory").GetComponent<Text> ().text = testList [_index].Directory;
			// A blank DirImage marks the row as needing a thumbnail, because the thumbnail loop
			// treats a DirImage that differs from Directory as pending.
			_item.transform.FindChild ("DirImage").GetComponent<Text> ().text = String.Empty;
			_item.transform.FindChild ("ListAdd").FindChild ("ListAddText").GetComponent<Text> ().text = testList [_index].ListAdd;
			// The button gets the entry's references before Init and SetMidButton run.
			_item.transform.GetComponent<MusicFileListButton> ().MF = testList [_index].MF;

			_item.transform.GetComponent<MusicFileListButton> ().m_AudioPlayerObj = testList [_index].m_AudioPlayerObj;
			_item.transform.GetComponent<MusicFileListButton> ().titleObject = testList [_index].titleObject;
			_item.transform.GetComponent<MusicFileListButton> ().messageObject = testList [_index].messageObject;
			_item.transform.GetComponent<MusicFileListButton> ().playListScroll = testList [_index].playListScroll;
			_item.transform.GetComponent<MusicFileListButton> ().m_FileFindObj = testList [_index].FileFindObj;
			_item.transform.GetComponent<MusicFileListButton> ().Init ();
			_item.transform.GetComponent<MusicFileListButton> ().SetMidButton ();
			testList [_index].ListObj = _item.gameObject;
		}
	}

	/// <summary>
	/// This re-reads the stored shape and passes it to every pooled row's button; the rows are not
	/// refilled.
	/// </summary>
	public void chageAlbumShape() {
		string ukey = "album_shape";
		if (PlayerPrefs.HasKey(ukey)) {
			album_shape = PlayerPrefs.GetInt (ukey, 0);
		} else {
			PlayerPrefs.SetInt(ukey,0);
			album_shape = 0;
		}

		for (int i = 0; i < objectPool.Count; i++) {
			objectPool[i].transform.GetComponent<MusicFileListButton>().setAlbumShape(album_shape);
		}
	}

	public void showListMark() {
		for (int i = 0; i < objectPool.Count; i++) {
			objectPool[i].transform.GetComponent<MusicFileListButton>().showListMark();
		}
	}

	/// <summary>
	/// This empties the list and destroys the pool without calling init, so the view stays empty
	/// until one of the list builders runs.
	/// </summary>
	public void Init_VerticalScrollView() {
        onMoveActive = false;
		itemIndex.Clear ();
		testList.Clear ();

		for( int i = 0;i < objectPool.Count; i++) {
			Destroy(objectPool[i].gameObject);
		}

		objectPool.Clear ();
		StopAllCoroutines ();
	}

	public class MusicFile
	{
		public string Text;                       // 良くわからない
		public string Directory;			      // ソート用のフルパス
		public string ListAdd;
		public bool selected;                     // 選択フラグ
		public bool favorite;                     // お気に入りフラグ
		public string title;					  // タイトル
		public string album;					  // アルバム
		public string artist;					  // アーティスト
		public string genre;					  // ジャンル
		public string duration;					  // 曲の長さ
		public string artwork_url;				  // jacket url
		public string license;					  // 著作権
		public string stream_uri;				  // URI
		public string id;						  // ID
		public VerticalScrollView.MusicFile MF;   // 一時記録用
		public GameObject FileFindObj;            // 一時記録用
		public GameObject ListObj;				  // スクロール画面位置にいるアイテムのGame Objectポインタだけを記録する。スクロール画面から出たら、nullになる。
		public GameObject m_AudioPlayerObj;
		public GameObject titleObject;
		public GameObject messageObject;
		public GameObject playListScroll;
	}

	/// <summary>
	/// The ../ entry sorts first; the other entries sort by title.
	/// </summary>
	public int SortByTitle(MusicFile a, MusicFile b){
		if (a.Text == "../") {
			return -1;
		}
		if (b.Text == "../") {
			return 1;
		}

    	return String.Compare(a.title,b.title);
	}

	/// <summary>
	/// String.Compare puts null values before any string.
	/// </summary>
	public int SortByAlbum(MusicFile a, MusicFile b){
    	return String.Compare(a.album,b.album);
	}

	public int SortByArtist(MusicFile a, MusicFile b){
    	return String.Compare(a.artist,b.artist);
	}

	public int SortByGenre(MusicFile a, MusicFile b){
    	return String.Compare(a.genre,b.genre);
	}

	/// <summary>
	/// Sorting happens only when the stored list_sort is 0, but sortMode always sets showTxtMode.
	/// </summary>
	public void MakeMusicFileList(int sortMode, bool thema) {
		// A new list ends a search, and the list backed up before it is dropped.
		isFindMode = false;
		backupList.Clear();
		string listkey = "list_sort";
		int list_sort = 0;
		if (PlayerPrefs.HasKey(listkey)) {
			list_sort = PlayerPrefs.GetInt(listkey);
		} else {
			PlayerPrefs.SetInt(listkey,0);
			list_sort = 0;
		}					
		if (list_sort == 0) {
			if (sortMode == 1) {
				testList.Sort (SortByTitle);
			} else if (sortMode == 2) {
				testList.Sort (SortByAlbum);
			} else if (sortMode == 3) {
				testList.Sort (SortByArtist);
			} else if (sortMode == 4) {
				testList.Sort (SortByGenre);
			}
		}
		showTxtMode = sortMode;

		// If every entry is a directory-type entry, this stays 0 and every row is numbered from
		// "1) ".
		sp_file_num = 0;
		for (int i = 0; i < testList.Count; i++) {
			if (testList [i].ListAdd != "Dir" && testList [i].ListAdd != ">>" && testList [i].ListAdd != "Up") {
				sp_file_num = i;
				break;
			}
		}
		_thema = thema;
		// In the theme mode, favorites are matched by "0 " plus the id in the URL list; otherwise
		// they are matched by the Directory path.
		if (thema) {
			for (int i = 0; i < testList.Count; i++) {
				string urx = "0" + " " + testList [i].id;
				if (m_FileFind.ContainsInFavoriteURLList (urx)) {
					testList[i].favorite = true;
				} else {
					testList[i].favorite = false;
				}
			}
		} else {
			for (int i = 0; i < testList.Count; i++) {
				if (m_FileFind.ContainsInFavoriteList (testList [i].Directory)) {
					testList[i].favorite = true;
				} else {
					testList[i].favorite = false;
				}
			}
		}
		Debug.Log ( "Album : MakeMusicFileList Call");
		init ();
	}

	/// <summary>
	/// This recomputes the flags using the mode of the last MakeMusicFileList call; the rows
	/// already shown are not redrawn here.
	/// </summary>
	public void Update_favorite() {
		if (_thema) {
			for (int i = 0; i < testList.Count; i++) {
				string urx = "0" + " " + testList [i].id;
				if (m_FileFind.ContainsInFavoriteURLList (urx)) {
					testList[i].favorite = true;
				} else {
					testList[i].favorite = false;
				}
			}
		} else {
			for (int i = 0; i < testList.Count; i++) {
				if (m_FileFind.ContainsInFavoriteList (testList [i].Directory)) {
					testList[i].favorite = true;
				} else {
					testList[i].favorite = false;
				}
			}
		}
	}

	/// <summary>
	/// The match ignores case through ToLower. Only the first search backs up testList, so later
	/// searches filter the full backup rather than the previous matches.
	/// </summary>
	public void MakeFindFileList( string key) {
		string findkey = key.ToLower();
		if (!isFindMode) {
			backupList.Clear();
			for (int i = 0; i < testList.Count; i++) {
				backupList.Add (testList[i]);
			}
			isFindMode = true;
		}
        // Rotation stops before the pool is destroyed; init then rebuilds the pool, because its
        // count of 0 differs from showCount.
        onMoveActive = false;
		itemIndex.Clear ();
		testList.Clear ();
		
		for( int i = 0;i < objectPool.Count; i++) {
			Destroy(objectPool[i].gameObject);
		}
		
		objectPool.Clear ();
		StopAllCoroutines ();
		// An entry matches when any of album, artist, genre, title or Text contains the key.
		for (int i = 0; i < backupList.Count; i++) {
			if (backupList [i].album.ToLower ().Contains (findkey) ||
				backupList [i].artist.ToLower ().Contains (findkey) ||
				backupList [i].genre.ToLower ().Contains (findkey) ||
				backupList [i].title.ToLower ().Contains (findkey) ||
				backupList [i].Text.ToLower ().Contains (findkey)) {
				testList.Add (backupList [i]);
			}
		}
		init ();
	}

	/// <summary>
	/// Nothing happens when there is no backup, which is the case outside a search or after
	/// MakeMusicFileList has cleared it.
	/// </summary>
	public void ReturnMusicFileList() {
		if (backupList.Count == 0) {
			return;
		}
		testList.Clear();
		for (int i = 0; i < backupList.Count; i++) {
				testList.Add (backupList [i]);
		}
		backupList.Clear();
		isFindMode = false;

        onMoveActive = false;
		itemIndex.Clear ();
		for( int i = 0;i < objectPool.Count; i++) {
			Destroy(objectPool[i].gameObject);
		}		
		objectPool.Clear ();
		StopAllCoroutines ();
		init ();
	}

	void Update(){
		onMovedCheck();
	}

	/// <summary>
	/// Every 0.25 s this walks the pool and handles each row whose DirImage differs from Directory:
	/// directory rows get the folder icon, and other rows get a thumbnail decoded by m_plugInAudio,
	/// one at a time. After each pass it starts itself again.
	/// </summary>
	private IEnumerator MusicAlbumThumnail() {
		bool is_artwork_url = false;
		if (!onMoveFlag) {
			for (int i = 0; i < showCount; i++) {
				RectTransform item = objectPool [i];
				string txt = item.transform.FindChild ("ListAdd").FindChild ("ListAddText").GetComponent<Text> ().text;
				string path = item.transform.FindChild ("Directory").GetComponent<Text> ().text;
				string Ipath = item.transform.FindChild ("DirImage").GetComponent<Text> ().text;
				if (txt == "Up" || txt == "Dir") {
					item.transform.FindChild ("Mask").FindChild ("ImgIcon").gameObject.SetActive (false);
					item.transform.FindChild ("ImgIconDir").gameObject.SetActive (true);			// ディレクトリー　アイコン
					item.transform.FindChild ("ImgIconAF").gameObject.SetActive (false);			// ノーイメージ　アイコン
				}						
				else if( !onMoveFlag && Ipath != null && Ipath != path ) {
					RawImage tex = item.transform.FindChild ("Mask").FindChild ("ImgIcon").GetComponent<RawImage> ();
					Debug.Log ( "GPS --> itemImageDone inner" );
					// A path containing the artwork host counts as remote; any other path must
					// exist as a local file.
					is_artwork_url = path.Contains("i1.sndcdn.com");
					if ( File.Exists (path) || is_artwork_url )	 {
						// Only Android decodes thumbnails; on other platforms the picture is just
						// cleared.
						if( Application.platform == RuntimePlatform.Android )
						{
							int imag_width = 2, imag_height = 2;
							// This small texture gets its native pointer redirected to the texture
							// the plug-in decodes.
							Texture2D tex2 = new Texture2D (imag_width, imag_height,TextureFormat.RGB24, false,false);
							// The loop waits until the plug-in reports that it is free before
							// starting a decode.
							while( !m_plugInAudio.isReady_TD() ) { 
								yield return new WaitForSeconds (0.01f); 
							}
							string I2path = item.transform.FindChild ("DirImage").GetComponent<Text> ().text;
							// DirImage is blanked by SetItem whenever a row is refilled, and
							// Directory then names the new entry. If either no longer matches the
							// value read before the wait, the row was recycled while waiting and
							// the decode is not started.
							if ( Ipath == I2path && path == item.transform.FindChild ("Directory").GetComponent<Text> ().text ) {
								Debug.Log ( "GPS --> : " + is_artwork_url.ToString() + ":" + path );
								m_plugInAudio.TextureDecodingStart ( 1, path, 4, is_artwork_url);
								while( !m_plugInAudio.isReady_TD() ) { 
									yield return new WaitForSeconds (0.02f); 
								}
								string I3path = item.transform.FindChild ("DirImage").GetComponent<Text> ().text;
								if ( Ipath == I3path && path == item.transform.FindChild ("Directory").GetComponent<Text> ().text ) {
									int texPtr = m_plugInAudio.getTextureID_TD();
									Debug.Log( "GPS --> Album : tex ptr : " + texPtr.ToString());
									
									// A texture id of -1 means no picture, so the no-image icon is
									// shown instead.
									if ( texPtr != -1 )
									{
										Texture2D nativeTexture = Texture2D.CreateExternalTexture (imag_width, imag_height, TextureFormat.RGB24, false, false, (IntPtr)texPtr);
							
										tex2.UpdateExternalTexture( nativeTexture.GetNativeTexturePtr() );

										Debug.Log ( "GPS -->Album : 5 " + tex2 );
							
										if ( tex2 != null )
										{
											tex.texture = tex2;
											tex.color = new Color (0.0f, 0.0f, 0.0f, 0.0f);
											// The y scale of -1 flips the decoded picture
											// vertically.
											item.transform.FindChild ("Mask").FindChild ("ImgIcon").GetComponent<RectTransform> ().localScale = new Vector3 (1f, -1f, 1f);
											item.transform.FindChild ("Mask").FindChild ("ImgIcon").gameObject.SetActive (true);
											item.transform.FindChild ("ImgIconDir").gameObject.SetActive (false);			// ディレクトリー　アイコン
											item.transform.FindChild ("ImgIconAF").gameObject.SetActive (false);			// ノーイメージ　アイコン
											StartCoroutine (MoveColor (tex));
										}
									}
									else
									{
											Debug.Log ( "GPS -->Album : 55" );
										tex.texture = null;
										tex.color = new Color (0.0f, 0.0f, 0.0f, 0.5f);
										// ImgIcon Display OFF
										item.transform.FindChild ("Mask").FindChild ("ImgIcon").gameObject.SetActive (false);			// 曲アイコン
										item.transform.FindChild ("ImgIconDir").gameObject.SetActive (false);			// ディレクトリー　アイコン
										// The fade starts only when the icon is turned on, so
										// repeated passes do not restart it.
										bool act = item.transform.FindChild ("ImgIconAF").gameObject.active;
										if( !act ) {
											// No Image Display ON
											item.transform.FindChild ("ImgIconAF").gameObject.SetActive (true);			// ノーイメージ　アイコン
											StartCoroutine (MoveColor (item.transform.FindChild ("ImgIconAF").GetComponent<RawImage> ()));
										}
									}

									// Setting DirImage to the path marks the row as done so later
									// passes skip it, but only if the row still shows the same
									// entry.
									string I4path = item.transform.FindChild ("DirImage").GetComponent<Text> ().text;
									if ( Ipath == I4path && path == item.transform.FindChild ("Directory").GetComponent<Text> ().text ) {
										item.transform.FindChild ("DirImage").GetComponent<Text> ().text = path;
									}
								}
							}
							// A texture that no row took is freed.
							if ( tex.texture != tex2 ) {
								Destroy (tex2);
							}
							// The plug-in is put back into the ready state so the next row's
							// decode can start.
							m_plugInAudio.setStateReady_TD();
						}
						else
						{
							Texture2D texture = null;
							tex.texture = texture;
						}
					}
					else
					{		// No Image
							Debug.Log ( "GPS -->Album : 55" );
						bool act = item.transform.FindChild ("ImgIconAF").gameObject.active;
						if( !act ) {
							// No Image Display ON
							item.transform.FindChild ("ImgIconAF").gameObject.SetActive (true);			// ノーイメージ　アイコン
							StartCoroutine (MoveColor (item.transform.FindChild ("ImgIconAF").GetComponent<RawImage> ()));
						}
					}
					// This is set by slot number, even on passes where the decode found the row
					// recycled.
					itemImageDone[i] = true;
				}
			}
		}
		yield return new WaitForSeconds(0.25f);
		StartCoroutine (MusicAlbumThumnail ());
	}

	/// <summary>
	/// The image fades in from alpha 0 to 0.9 in ten steps 0.02 s apart, then ends at full white;
	/// steps taken while the texture is null set nothing and do not wait.
	/// </summary>
	private IEnumerator MoveColor(RawImage ImgIcon) {
		for (int i = 0; i < 10; i++) {
        	var c = new Color (1f, 1f, 1f, i * 0.1f);
			if( ImgIcon.texture != null ) {
	        	ImgIcon.color = c;
            	yield return new WaitForSeconds(0.02f);
			}
        }
        if( ImgIcon.texture != null) {
	        var d = new Color (1f, 1f, 1f, 1f);
        	ImgIcon.color = d;
		}
	}

}
