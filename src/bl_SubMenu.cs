/*
 * Drives a pop-up menu of three buttons (favorite, play, play list) for the track or clip picked
 * in one of four modes held in m_menuMode. EnableSubMenu places the menu at the pointer and works
 * out the item path and whether it is already a favorite or in the play list. It then starts three
 * MovePointLerp coroutines that grow the buttons out to their set positions and angles;
 * DisableSubMenu runs them back to zero. The button handlers act on that path, then hide the menu.
 * A press picked up in Update closes the menu 0.2 s later unless a handler cancels it first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class bl_SubMenu : MonoBehaviour {
	public bl_ScrollTitle m_blScroll;
	public GameObject subMenu_Control;
	public MusicMgr_Android m_plugInAudio;
	public GameObject wifi_YN;
	public Text wifi_YN_text;
	public FileFindAllMusic m_FileFind;
	public VerticalScrollViewPlayList m_VerticalSViewPlayList;
	private int screenWidth = 0;
	private int screenHeight = 0;
	private bool orgMode = false;
	public RectTransform mainRect;
	
	public MusicFileListButton m_musicfilelist;
	public bl_ClipInfo m_clipinfo;
	
	public RectTransform pivot_favorite;
	public RectTransform pivot_play;
	public RectTransform pivot_playlist;
	
	
	public GameObject m_button_favorite;
	public GameObject m_button_play;
	public GameObject m_button_playlist;
	
	
	public Text text1_favorite;
	public Text text1_play;
	public Text text1_playlist;
	
	
	public Text text2_favorite;
	public Text text2_play;
	public Text text2_playlist;
	
	
	public Vector2 Pos_favorite;
	public Vector2 Pos_play;
	public Vector2 Pos_playlist;

	public float angle_favorite;
	public float angle_play;
	public float angle_playlist;

	public int m_menuMode;
	public float ScrollSpeed = 50;
	
	public float WaitForNextPos = 5;
	
	protected float _timeStartedLerping;
	private bool off = false;

	/// <summary>
	/// Key for the selected item, set in EnableSubMenu and read by the favorite and play list
	/// buttons; null in mode 3, so those buttons only close the menu.
	/// </summary>
	private string path;
	private int index;
	/// <summary>
	/// True when the item was already in the list at open time; the buttons send its negation, so a
	/// press removes a listed item and adds an unlisted one.
	/// </summary>
	private bool Favorite_addOrdel;
	private bool Playlist_addOrdel;
	/// <summary>
	/// Start time shared by all three MovePointLerp chains, so the buttons finish together.
	/// </summary>
	protected bool moveFlag = false;
	void Start ()
	{
		reset_size_pos(pivot_favorite,m_button_favorite);
		reset_size_pos(pivot_play,m_button_play);
		reset_size_pos(pivot_playlist,m_button_playlist);

	}

	public void on_pointerdown()
	{
		// StopAllCoroutines also cancels a pending OffActive, which keeps the menu open for this
		// press.
		StopAllCoroutines ();
	}
	
	public void on_button_favorite()
	{//추가 버튼 누르면, 1.리스트에 추가됐는지 여부 체크표시 2.리스트에 추가.
		// Cancels the OffActive that Update started on this same click, so the close below happens
		// only once and after the list change.
		StopAllCoroutines ();
		if (path != null)
		{
			if (m_menuMode == 2){
				m_FileFind.AddFavoriteURLMusicList (path, !Favorite_addOrdel);
			}else{
				m_FileFind.AddFavoriteMusicList (path, !Favorite_addOrdel);
			}
			// Only a row of the lists (modes 0 and 2) has a star to change.
			if (m_menuMode == 0 || m_menuMode == 2){
				m_musicfilelist.set_favorite(!Favorite_addOrdel);
			}
		}
		gameObject.SetActive(false);
	}
	
	public void on_button_play()
	{
		StopAllCoroutines ();
		if (m_menuMode == 0)
		{//Local File Mode
			m_musicfilelist.SelfPlayButton();
		}
		if(m_menuMode == 1)
		{//MYClip Mode
			m_clipinfo.PlayClip();
		}
		//플레이중 Wifi 체크
		if ((m_menuMode == 2) || ((m_menuMode == 3)))
		{
			if(m_plugInAudio.isWifi())
			{
				if (m_menuMode == 2)
				{
					m_musicfilelist.SCloudPlay();
				}
				if (m_menuMode == 3)
				{
					m_musicfilelist.URLPlay();
				}
			}
			else
			{
				if(Application.systemLanguage == SystemLanguage.Korean)
				{
					wifi_YN_text.text = "Wifi 상태가 아닙니다. 데이터 요금이 부과될 수 있습니다. 계속 하시겠습니까?";
				}else
				{
					wifi_YN_text.text = "Wifi is off. Data Fees may apply. continue ? ";
				}
				wifi_YN.SetActive(true);
				subMenu_Control.SetActive(false);
				return;
			}
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Answer to the Wifi prompt: plays only if act is true, then restores subMenu_Control, which
	/// on_button_play hid.
	/// </summary>
	public void on_net_streamming_play(bool act)
	{
		if (act)
		{
			if (m_menuMode == 2)
			{
				m_musicfilelist.SCloudPlay();
			}
			if (m_menuMode == 3)
			{
				m_musicfilelist.URLPlay();
			}
		}
		subMenu_Control.SetActive(true);
		gameObject.SetActive(false);
	}
	
	public void on_button_playlist()
	{
		StopAllCoroutines ();
		if (path != null)
		{
			m_FileFind.AddMusicFileInPlayList(path, !Playlist_addOrdel);
		}
		gameObject.SetActive(false);
	}

	public bool ContainsInPlaylist(string dir)
	{
		// Linear scan by exact dir match; an empty list gives false.
		for(int i=0; i < m_VerticalSViewPlayList.testList.Count; i++)
		{
			if (m_VerticalSViewPlayList.testList[i].dir == dir)
			{
				return true;
			}
		}
		return false;
	}
	//메뉴가 켜짐
	public void EnableSubMenu()
	{
		// While showSetFlag is set, the menu closes at once instead of opening.
		if (m_blScroll.showSetFlag)
		{
			gameObject.SetActive(false);
			return ;
		}
		move_menu_pos();//메뉴가 움직일 위치에서 움직임.
		reset_size_pos(pivot_favorite,m_button_favorite);
		reset_size_pos(pivot_play,m_button_play);
		reset_size_pos(pivot_playlist,m_button_playlist);
		index =0;
		if (m_menuMode == 0){
			path =  m_musicfilelist.MF.Directory;
		}else if (m_menuMode == 1){
			path = m_clipinfo.MP.dir;
		}else if (m_menuMode == 2){
			// Mode 2 items are keyed as "0 " followed by the track id in the URL favorite list.
			path = "0 " + m_musicfilelist.MF.id;
		}else{
			path = null;//순차재생 디비이면 널.
		}
		if (m_menuMode == 2)
		{
			Favorite_addOrdel = m_FileFind.ContainsInFavoriteURLList (path);
		}else{
			Favorite_addOrdel = m_FileFind.ContainsInFavoriteList (path);
		}
		if (Favorite_addOrdel)
		{
			text1_favorite.text="☆";
		}else{
			text1_favorite.text="★";
		}
		// A mode 2 track (the sound service's) is never in the play list.
		Playlist_addOrdel = m_menuMode != 2 && ContainsInPlaylist(path);
		if (Playlist_addOrdel)
		{
			text1_playlist.text = "≪";
		}else{
			text1_playlist.text = "≫";
		}
		
		{
			off=false;
			Vector2 scale1 = new Vector2(1,1);
			// Stops any open or close animation still running before restarting all three from the
			// current state.
			StopAllCoroutines();
			_timeStartedLerping = Time.time;
			StartCoroutine(MovePointLerp(pivot_favorite, m_button_favorite, Pos_favorite, scale1, angle_favorite));
			StartCoroutine(MovePointLerp(pivot_play, m_button_play, Pos_play, scale1, angle_play));
			StartCoroutine(MovePointLerp(pivot_playlist, m_button_playlist, Pos_playlist, scale1, angle_playlist));
		}
	}
	//메뉴가 꺼짐.
	public void DisableSubMenu()
	{
		off = true;
		Vector2 v0 = new Vector2(0, 0);
		StopAllCoroutines();
		_timeStartedLerping = Time.time;
		// With angle 0, each button ends at 360 degrees and its pivot at 0; off makes the last
		// step deactivate the menu.
		StartCoroutine(MovePointLerp(pivot_favorite, m_button_favorite, v0, v0, 0));
		StartCoroutine(MovePointLerp(pivot_play, m_button_play, v0, v0, 0));
		StartCoroutine(MovePointLerp(pivot_playlist, m_button_playlist, v0, v0, 0));
	}
	//위치선정
	public void move_menu_pos()
	{
		RectTransform rt  = mainRect;
		Vector3 TPos = Input.mousePosition;
		Vector2 XPos = new Vector2();
		// Converts the pointer's screen point into mainRect's local space through Camera.main, so
		// the menu opens where the user pressed.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, TPos, Camera.main, out XPos);
		GetComponent<RectTransform>().anchoredPosition = XPos;
	}
	//사이즈 설정, Label 각도 0으로 리셋.
	public void reset_size_pos(RectTransform pivot,GameObject go)
	{
		Vector2 def_pos = new Vector2(0,0);
		Vector3 def_angle = new Vector3(0,0,0);
		go.transform.GetComponent<RectTransform>().anchoredPosition = def_pos;
		// A zero scale hides the buttons until MovePointLerp grows them.
		go.transform.GetComponent<RectTransform>().localScale = def_pos;
		pivot.transform.GetComponent<RectTransform>().localEulerAngles = def_angle;
		go.transform.GetComponent<RectTransform>().localEulerAngles = def_angle;
	}
	
	/// <summary>
	/// Each step rereads the current transform and lerps toward the target by
	/// elapsed/(ScrollSpeed/300) seconds, then waits 0.05 s and starts a fresh copy of itself.
	/// Because each step starts from the last result, motion eases out. With ScrollSpeed 50 the run
	/// lasts about 0.167 s: at 0.05 s it moves 30% of the remaining gap.
	/// </summary>
	IEnumerator MovePointLerp(RectTransform pivot,GameObject go, Vector2 TPos,Vector2 TScale, float angle)
	{
		
		moveFlag = true;
		Vector2 nowPos = go.transform.GetComponent<RectTransform>().anchoredPosition;
		Vector2 nowScale = go.transform.GetComponent<RectTransform>().localScale;
		Vector3 nowAngle1 = go.transform.GetComponent<RectTransform>().localEulerAngles;
		Vector3 nowAngle2 = pivot.transform.GetComponent<RectTransform>().localEulerAngles;
		// The button turns to 360-angle while its pivot turns to angle.
		Vector3 TAngle1 = new Vector3(0,0,360-angle);
		Vector3 TAngle2 = new Vector3(0,0,angle);
		
		float timeSinceStarted = Time.time - _timeStartedLerping;
		float percentageComplete = timeSinceStarted / (ScrollSpeed/300);
		nowPos = Vector2.Lerp(nowPos, TPos, percentageComplete);
		nowScale = Vector2.Lerp(nowScale, TScale, percentageComplete);
		nowAngle1 = Vector3.Lerp(nowAngle1, TAngle1, percentageComplete);
		nowAngle2 = Vector3.Lerp(nowAngle2, TAngle2, percentageComplete);
		// Past 100% the values are set exactly to the targets, so no overshoot is left.
		if (percentageComplete < 1)
		{
			go.transform.GetComponent<RectTransform>().anchoredPosition = nowPos;
			go.transform.GetComponent<RectTransform>().localScale = nowScale;
			go.transform.GetComponent<RectTransform>().localEulerAngles = nowAngle1;
			pivot.transform.GetComponent<RectTransform>().localEulerAngles  = nowAngle2;
			yield return new WaitForSeconds(0.05f);
			StartCoroutine(MovePointLerp(pivot, go, TPos, TScale, angle));
		}else
		{
			go.transform.GetComponent<RectTransform>().anchoredPosition = TPos;
			go.transform.GetComponent<RectTransform>().localScale = TScale;
			go.transform.GetComponent<RectTransform>().localEulerAngles = TAngle1;
			pivot.transform.GetComponent<RectTransform>().localEulerAngles  = TAngle2;
			moveFlag = false;
			if(off)
			{
				gameObject.SetActive(false);
			}
			yield break;
		}
	}

	void Update ()
	{
		if ((Input.GetMouseButtonDown(0)))
		{
			// Any left press starts a delayed close, which gives a button handler on the same
			// press 0.2 s to run and stop it.
			StartCoroutine(OffActive());
		}
	}

	IEnumerator OffActive()
	{
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
	}
}
