/*
 * Drives the animated playback screen of a Unity UI. It slides a title panel, a main control box
 * and a settings box between anchored positions set in the inspector, fades a cover image, a lyric
 * overlay and a blocking panel, collapses or expands the 3D and EQ panels, and stores a visual
 * mode in PlayerPrefs. Each animation is a coroutine that takes one step, waits 0.05 s and starts
 * a new copy of itself, measuring progress from one of three shared start-time fields, so
 * resetting a field also restarts the timing of any chain that reads it. Start must run first,
 * because ChageMode needs the stored mode and lyric base position it reads. Update then redoes the
 * layout when the cover's aspect flips, closes the play view on taps outside the control band, and
 * sorts clicks into single, double and long.
 */
#define ENABLE_LOG
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class bl_ScrollTitle : MonoBehaviour {
    
    public GameObject VisualMode_Obj;

    public bl_PlaySubMenu m_PlaySubMenu;

    public GameObject Lock3D_Obj;
    public RectTransform Lock3D_rect;
    public GameObject Lock3D_lock;
    public GameObject Lock3D_unlock;

    public GameObject LockEQ_Obj;
    public RectTransform LockEQ_rect;
    public GameObject LockEQ_lock;
    public GameObject LockEQ_unlock;

    public GameObject LockPlay_lock;
    public GameObject LockPlay_unlock;

    public AdMobMoney m_Admob;

    public RectTransform m_3Dparam;
    public RectTransform m_3Dparam2;

    public RectTransform m_EQ1;
    public RectTransform m_EQ2;

    
    public RectTransform m_LyricRect;
    public Text m_Lyric;
    public string m_Text = string.Empty;
    public CanvasGroup m_Canvas;

    /// <summary>
    /// Every animation divides elapsed time by ScrollSpeed / 20 (or / 10 for the title cross-fade),
    /// so ScrollSpeed 40 gives a 2 s slide.
    /// </summary>
    [Range(1, 100)]
    public float ScrollSpeed = 200;
    public float WaitForNextPos = 5;
    public GameObject ShowPlayButton;
    public GameObject SubMenuButton;
    public GameObject ShuffleButton;
    public GameObject DefenceBox;
    public Camera MainCamera;
    public GameObject PlayControlBox;
	public GameObject MainControlBox;
	public GameObject ControlSetBox;
	public GameObject TimeInfoBox;
	public HorizontalScrollSnap m_MainHorizontalScroll;
    public RawImage m_ImgIcon;
    public RawImage m_ImgIconAF;
	[Space(5)]
	public Text mText;
    /// <summary>
    /// DisableMusicName slides the title to APosition and EnableMusicName slides it to BPosition.
    /// </summary>
    public Vector2 APosition;
    public Vector2 BPosition;
    /// <summary>
    /// Anchored targets of the main control box for DisableMusicControlBox (C) and
    /// EnableMusicControlBox (D).
    /// </summary>
    public Vector2 CPosition;
    public Vector2 DPosition;
    /// <summary>
    /// Anchored targets of the settings box for DisableControlSetBox (E) and EnableControlSetBox
    /// (F).
    /// </summary>
    public Vector2 EPosition;
    public Vector2 FPosition;
    public Vector2 StartPosition;
    public Vector2 MiddlePosition;
    public Vector2 FinalPosition;

    protected bool isDone = false;
    protected bool mAvaible = true;
    private int state = 0;
    protected int CurrentText = 0;
    /// <summary>
    /// Progress clock for the title slides and for both ScaleMove chains, so starting either kind
    /// restarts the other's progress.
    /// </summary>
    protected float _timeStartedLerping;
    /// <summary>
    /// Progress clock shared by the main control box and settings box slides.
    /// </summary>
    protected float _timeStartedLerpingMain;
    protected float _timeStartedLerpingA;
    /// <summary>
    /// Set by the title and main box slides; cleared when either finishes or when a fade finishes.
    /// </summary>
    protected bool moveFlag = false;
    /// <summary>
    /// While true, a tap outside the play control band closes the play view unless lockPlaymode is
    /// set.
    /// </summary>
    public bool showFlag = false;
    public bool showSetFlag = false;

    private ScreenOrientation m_Screen;
    private int screenWidth;
    private int screenHeight;
    /// <summary>
    /// True when the cover image is wider than tall; ChageMode picks its layout from this and
    /// Update compares against it.
    /// </summary>
    private bool orgMode = false;

    /// <summary>
    /// lock3Dmode and lockEQmode are true after Unlock_3D or Unlock_EQ collapses the panel, and
    /// ScaleMove checks them to cancel outdated chains.
    /// </summary>
    private bool lock3Dmode = false;
    private bool lockEQmode = false;
    private bool lockPlaymode = false;

    private string key_v = "visual_basic_mode";
    /// <summary>
    /// Only zero versus non-zero is tested in this class, so modes 1 and 2 get the same layout
    /// here.
    /// </summary>
    private int basic_visual_mode = 0;
    private float lyric_pos1;
    private float lyric_pos2;

	private void Start () {
        screenWidth   = Screen.width;
        screenHeight  = Screen.height;

        // 基本表示モードの初期化
        if (PlayerPrefs.HasKey (key_v)) {
            basic_visual_mode = PlayerPrefs.GetInt (key_v, 0);
        } else {
            // On first run the key is written as 0, so later reads always find it.
            PlayerPrefs.SetInt (key_v, 0);
            basic_visual_mode = 0;
        }

        // 初期設定
        RectTransform image2 = m_ImgIcon.transform.GetComponent<RectTransform> ();
        if (image2.rect.width > image2.rect.height) {
            // The aspect test matches the one in Update, so the first Update call triggers no
            // relayout.
            orgMode = true;
        } else {
            orgMode = false;
        }

        // 歌詞位置の初期化
        lyric_pos1 = m_LyricRect.anchoredPosition.y;
        // The alternate lyric height is 200 units above the scene value, e.g. 50 becomes 250.
        lyric_pos2 = lyric_pos1 + 200;

        // Runs after basic_visual_mode and lyric_pos1/2 are set, because ChageMode uses them to
        // place the lyric.
        ChageMode(orgMode);
        lockPlaymode = false;
        m_Screen = Screen.orientation;
		// Stays hidden until EnableMusicImgIconColor shows it and fades it in.
		DefenceBox.SetActive (false);
	}

    public bool get_playmode () {
        // The cover alpha is the play-view marker: it ends at exactly 0 only after the close fade
        // completes.
        if (m_ImgIcon.color.a == 0) {
            return false;
        } else {
            return true;
        }
    }
    public int get_visualmode() {
        return basic_visual_mode;
    }
    /// <summary>
    /// Saves the mode, closes the submenu and mode picker, and reapplies the play layout if the
    /// play view is showing, so the new mode takes effect at once.
    /// </summary>
    public void on_visaulmode0 () {
        basic_visual_mode = 0;
        PlayerPrefs.SetInt (key_v, basic_visual_mode);
        m_PlaySubMenu.off_buttons ();
        VisualMode_Obj.SetActive (false);
        if (get_playmode()) {
            EnablePlayBox ();
        }
    }

    public void on_visaulmode1() {
        basic_visual_mode = 1;
        PlayerPrefs.SetInt (key_v, basic_visual_mode);
        m_PlaySubMenu.off_buttons ();
        VisualMode_Obj.SetActive (false);
        if (get_playmode()) {
            EnablePlayBox ();
        }
    }

    public void on_visaulmode2() {
        basic_visual_mode = 2;
        PlayerPrefs.SetInt (key_v, basic_visual_mode);
        m_PlaySubMenu.off_buttons ();
        VisualMode_Obj.SetActive (false);
        if (get_playmode()) {
            EnablePlayBox ();
        }
    }

    /// <summary>
    /// Clearing lockPlaymode lets a tap outside the control band close the play view again.
    /// </summary>
    public void Unlock_Play () {
        lockPlaymode = false;
        LockPlay_lock.SetActive (false);
        LockPlay_unlock.SetActive (true);
    }

    /// <summary>
    /// While locked, Update never calls deShowPlay on outside taps.
    /// </summary>
    public void Lock_Play () {
        lockPlaymode = true;
        LockPlay_lock.SetActive (true);
        LockPlay_unlock.SetActive (false);
    }


    public void Unlock_3D () {
        // 再生中の場合は変化させない
        if (m_ImgIcon.color.a == 0) {
            // Only acts when the cover alpha is 0, i.e. the play view is closed; it collapses the
            // 3D panel to y-scale 0 with ScaleMove mode 0.
            lock3Dmode = true;
            _timeStartedLerping = Time.time;
            Vector3 _scale = Lock3D_Obj.transform.GetComponent<RectTransform> ().localScale;
            _scale.y = 0;
            StartCoroutine (ScaleMove (_scale, 0));
            // ボタンの変化
            Lock3D_lock.SetActive (false);
            Lock3D_unlock.SetActive (true);
        }
    }
    
    public void Lock_3D () {
        // Has no play-view guard; it clears the flag first, so any running mode 0 chain cancels
        // itself on its next step, then expands to y-scale 1.
        lock3Dmode = false;
        _timeStartedLerping = Time.time;
        Vector3 _scale = Lock3D_Obj.transform.GetComponent<RectTransform> ().localScale;
        _scale.y = 1;
        StartCoroutine (ScaleMove (_scale, 1));
        // ボタンの変化
        Lock3D_lock.SetActive (true);
        Lock3D_unlock.SetActive (false);
    }

    public void Unlock_EQ () {
        // 再生中の場合は変化させない
        if (m_ImgIcon.color.a == 0) {
            // Same pattern as Unlock_3D, using modes 2 and 3 and the EQ flag.
            lockEQmode = true;
            _timeStartedLerping = Time.time;
            Vector3 _scale = LockEQ_Obj.transform.GetComponent<RectTransform> ().localScale;
            _scale.y = 0;
            StartCoroutine (ScaleMove (_scale, 2));
            // ボタンの変化
            LockEQ_lock.SetActive (false);
            LockEQ_unlock.SetActive (true);
        }
    }
    
    public void Lock_EQ () {
        lockEQmode = false;
        _timeStartedLerping = Time.time;
        Vector3 _scale = LockEQ_Obj.transform.GetComponent<RectTransform> ().localScale;
        _scale.y = 1;
        StartCoroutine (ScaleMove (_scale, 3));
        // ボタンの変化
        LockEQ_lock.SetActive (true);
        LockEQ_unlock.SetActive (false);
    }

    /// <summary>
    /// Animates the y-scale of the 3D or EQ panel toward TScale. Each step lerps from the current
    /// scale rather than the start scale, so movement eases out, and it reschedules itself every
    /// 0.05 s as a new coroutine. StopAllCoroutines therefore ends the whole chain.
    /// </summary>
    IEnumerator ScaleMove (Vector3 TScale, int mode) {
        // Modes 0 and 1 scale the 3D panel and modes 2 and 3 the EQ panel, so the two chains can
        // run together.
        RectTransform rect = (mode < 2 ? Lock3D_Obj : LockEQ_Obj).transform.GetComponent<RectTransform> ();
        Vector3 p = rect.localScale;
        float timeSinceStarted = Time.time - _timeStartedLerping;
        // With ScrollSpeed 20 the divisor is 1 s, so after 0.5 s the scale moves halfway from its
        // current value to TScale.
        float percentageComplete = timeSinceStarted / (ScrollSpeed / 20.0f);
        p = Vector3.Lerp (p, TScale, percentageComplete);
        // 状態が変化した場合にはキャンセル
        if ( (mode == 0 && !lock3Dmode) ||
                (mode == 1 && lock3Dmode) ||
                (mode == 2 && !lockEQmode) ||
                (mode == 3 && lockEQmode) ) {
            // A chain whose direction no longer matches the flag ends without writing the scale.
            yield return true;
            yield break;
        }

        if (percentageComplete < 1.0f) {
            rect.localScale = p;
            yield return new WaitForSeconds (0.05f);
            StartCoroutine (ScaleMove (TScale, mode));
        } else {
            // Once progress reaches 1 the exact target is written, so rounding from the easing
            // never leaves a residue.
            rect.localScale = TScale;
            yield return true;
        }
    }

    public void EnableMusicName () {
        // Stopping every coroutine also cancels ScaleMove, fade and settings-box chains that are
        // running.
        StopAllCoroutines ();
        _timeStartedLerping = Time.time;
        StartCoroutine (MovePointLerp (BPosition));
    }

    public void MoveLyricYpos(float pos) {
        Vector2 size = m_Lyric.GetComponent<RectTransform>().offsetMax;
        // The lyric's top edge offset is 19 plus pos, e.g. pos 10 gives offsetMax.y 29.
        size.y = 19 + pos;
        m_Lyric.GetComponent<RectTransform>().offsetMax = size;
    }

    public void ShowLyric(string lyric) {
        m_Lyric.text = lyric;
    }

    public void DisableMusicName () {
        StopAllCoroutines ();
        _timeStartedLerping = Time.time;
        // Closes the submenu buttons before sliding the title to APosition.
        m_PlaySubMenu.off_buttons ();
        StartCoroutine (MovePointLerp (APosition));
    }

    public void CrossMusicName (string Name, string Num) {
        StopAllCoroutines ();
        _timeStartedLerping = Time.time;
        // The texts are written now and again at the turn point in CrossPointLerp, so the new
        // title shows during the slide out as well.
        transform.FindChild ("Text").GetComponent<Text> ().text = Name;
        transform.FindChild ("Top_ID").GetComponent<Text> ().text = Num;
        StartCoroutine (CrossPointLerp (APosition, BPosition, Name, Num));
    }

    IEnumerator MovePointLerp (Vector2 TPos) {
        // Runs every step; with the 0.05 s wait plus frame time, a 1 s slide takes roughly 20
        // steps.
        moveFlag = true;
        Vector2 p = transform.GetComponent<RectTransform>().anchoredPosition;
        float timeSinceStarted = Time.time - _timeStartedLerping;
        float percentageComplete = timeSinceStarted / (ScrollSpeed / 20.0f);
        p = Vector2.Lerp (p, TPos, percentageComplete);
        if (percentageComplete < 1.0f) {
            transform.GetComponent<RectTransform>().anchoredPosition = p;
            yield return new WaitForSeconds (0.05f);
            StartCoroutine (MovePointLerp (TPos));
        } else {
            transform.GetComponent<RectTransform>().anchoredPosition = TPos;
            moveFlag = false;
            yield return true;
        }
    }

    IEnumerator CrossPointLerp (Vector2 TPos1, Vector2 TPos2, string Name, string Num) {
        // Waits before the first step, unlike the other chains.
        yield return new WaitForSeconds (0.05f);
        Vector2 p = transform.GetComponent<RectTransform> ().anchoredPosition;
        float timeSinceStarted = Time.time - _timeStartedLerping;
        float percentageComplete = timeSinceStarted / (ScrollSpeed / 10.0f); // 基本の20.0fから、２倍の速度
        Vector2 pp = Vector2.Lerp (p, TPos1, percentageComplete);
        // Stops early when the panel already sits on TPos1, so a title already at APosition turns
        // immediately.
        if (percentageComplete < 1.0f && p != TPos1) {
            transform.GetComponent<RectTransform> ().anchoredPosition = pp;
            StartCoroutine (CrossPointLerp (TPos1, TPos2, Name, Num));
        } else {
            // The clock is reset so the second leg to TPos2 starts from zero progress.
            _timeStartedLerping = Time.time;
            transform.GetComponent<RectTransform> ().anchoredPosition = TPos1;
            transform.FindChild ("Text").GetComponent<Text> ().text = Name;
            transform.FindChild ("Top_ID").GetComponent<Text> ().text = Num;
            StartCoroutine (MovePointLerp (TPos2));
            yield return true;
        }
    }

    public void EnableMusicControlBox (bool flag) {
        // Does not stop other coroutines, so EnablePlayBox must call it after EnableMusicName or
        // the slide would be cancelled.
        _timeStartedLerpingMain = Time.time;
		if ( TimeInfoBox != null ) {
			TimeInfoBox.SetActive (true);
		}
		StartCoroutine (MainControlBoxMovePointLerp (DPosition));
        // Starts the cover fade from here too, alongside the control box slide.
        EnableMusicImgIconColor ();
        showFlag = flag;
        // ボタンを隠す
        ShowPlayButton.SetActive (false);
        ShuffleButton.SetActive (false);
        SubMenuButton.SetActive (false);
    }

    IEnumerator set_showFlag(bool flag) {
        // Sets showFlag only after 0.1 s.
        yield return new WaitForSeconds (0.1f);
        showFlag = flag;
    }

    public void DisableMusicControlBox (bool flag) {
        _timeStartedLerpingMain = Time.time;
		if ( TimeInfoBox != null ) {
			TimeInfoBox.SetActive (false);
		}
		// Slides the main box back to CPosition and starts the fade-out; the title is handled
		// separately by DisableMusicName.
		StartCoroutine (MainControlBoxMovePointLerp (CPosition));
        DisableMusicImgIconColor ();
        showFlag = flag;
    }

    IEnumerator MainControlBoxMovePointLerp (Vector2 TPos) {
        moveFlag = true;
		Vector2 p = MainControlBox.transform.GetComponent<RectTransform> ().anchoredPosition;
        float timeSinceStarted = Time.time - _timeStartedLerpingMain;
        float percentageComplete = timeSinceStarted / (ScrollSpeed / 20.0f);
        p = Vector2.Lerp (p, TPos, percentageComplete);
		if (percentageComplete < 1.0f) {
			MainControlBox.GetComponent<RectTransform> ().anchoredPosition = p;
			yield return new WaitForSeconds (0.05f);
			StartCoroutine (MainControlBoxMovePointLerp (TPos));
        } else {
			MainControlBox.GetComponent<RectTransform> ().anchoredPosition = TPos;
            moveFlag = false;
            yield return true;
        }
    }

    public void EnableControlSetBox () {
        // Stops every running chain, including title and main box slides, before opening the
        // settings box.
        StopAllCoroutines ();
        _timeStartedLerpingMain = Time.time;
        showSetFlag = true;
        // Started by name so DisableControlSetBox can stop it with StopCoroutine(string), which
        // only affects coroutines started with the string overload.
        StartCoroutine ("ControlSetBoxMovePointLerp", FPosition);
    }

    public void DisableControlSetBox () {
        StopCoroutine ("ControlSetBoxMovePointLerp");
        _timeStartedLerpingMain = Time.time;
        showSetFlag = false;
        StartCoroutine ("ControlSetBoxMovePointLerp", EPosition);
    }

    IEnumerator ControlSetBoxMovePointLerp (Vector2 TPos) {
        Vector2 p = ControlSetBox.transform.GetComponent<RectTransform> ().anchoredPosition;
        float timeSinceStarted = Time.time - _timeStartedLerpingMain;
        float percentageComplete = timeSinceStarted / (ScrollSpeed / 20.0f);
        p = Vector2.Lerp (p, TPos, percentageComplete);
        if (percentageComplete < 1.0f) {
            ControlSetBox.GetComponent<RectTransform> ().anchoredPosition = p;
            yield return new WaitForSeconds (0.05f);
            // Restarts by name for the same reason, keeping every step of the chain stoppable.
            StartCoroutine ("ControlSetBoxMovePointLerp", TPos);
        } else {
            ControlSetBox.GetComponent<RectTransform> ().anchoredPosition = TPos;
            yield return true;
        }
    }

    public void EnableMusicImgIconColor () {
        // The blocking panel is enabled here and faded toward alpha 1 by MoveImgIconColor.
        DefenceBox.SetActive (true);
        _timeStartedLerpingA = Time.time;
        m_Lyric.gameObject.SetActive(true);

        float _alpha;
        Vector3 _rotate = m_LyricRect.localEulerAngles;
        Vector2 _size = m_LyricRect.anchoredPosition;
        // Mode 0 shows the cover fully opaque with a flat, outlined lyric at its base height.
        if (basic_visual_mode == 0) {
            _alpha             = 1f;
            _rotate.x = 0.0f;
            _size.y = lyric_pos1;
            m_Lyric.GetComponent<Outline>().enabled = true;
        } else {
            // Other modes dim the cover to 10% and tilt the lyric 30 degrees about x; in portrait
            // layout the lyric moves to the raised height.
            _alpha             = 0.1f;
            _rotate.x = 30.0f;
            if ( orgMode ) {
                _size.y = lyric_pos1;
            } else {
                _size.y = lyric_pos2;
            }
            m_Lyric.GetComponent<Outline>().enabled = false;
        }

        m_LyricRect.localEulerAngles = _rotate;
        m_LyricRect.anchoredPosition = _size;
        // Target 0 for m_Canvas means the fade hides that canvas group and fills in DefenceBox,
        // since DefenceBox fades toward 1 - caa.
        StartCoroutine (MoveImgIconColor (_alpha, 0.0f));
    }

    public void DisableMusicImgIconColor () {
        _timeStartedLerpingA = Time.time;
        // Reverse fade: cover to 0, m_Canvas to 1, DefenceBox to 0; reaching cover alpha 0 also
        // hides the lyric.
        StartCoroutine (MoveImgIconColor (0.0f, 1.0f));
    }

    IEnumerator MoveImgIconColor (float aa, float caa) {
        Color mcolor      = m_ImgIcon.color;
        Color mcolorAF      = m_ImgIconAF.color;
        float alpha       = mcolor.a;
        float calpha      = m_Canvas.alpha;
        float dalpha       = DefenceBox.GetComponent<CanvasGroup> ().alpha;
        float timeSinceStarted = Time.time - _timeStartedLerpingA;
        float percentageComplete = timeSinceStarted / (ScrollSpeed / 20.0f);
        // Linear blend from the current value each step, e.g. alpha 1, target 0.1, progress 0.5
        // gives 0.55.
        float a = alpha * (1 - percentageComplete) + aa * percentageComplete;
        float ca = calpha * (1 - percentageComplete) + caa * percentageComplete;
        // DefenceBox moves toward 1 - caa, so it always fades opposite to m_Canvas.
        float da = dalpha * (1 - percentageComplete) + (1 - caa)* percentageComplete;

        if (percentageComplete < 1.0f) {

            mcolor.a = a;
            mcolorAF.a = a;
            m_ImgIcon.color = mcolor;
            m_ImgIconAF.color = mcolorAF;
            DefenceBox.GetComponent<CanvasGroup> ().alpha = da;
            m_Canvas.alpha = ca;
            yield return new WaitForSeconds (0.05f);
            StartCoroutine (MoveImgIconColor (aa, caa));
        } else {
            mcolor.a = aa;
            mcolorAF.a = aa;
            m_ImgIcon.color = mcolor;
            m_ImgIconAF.color = mcolorAF;
            DefenceBox.GetComponent<CanvasGroup> ().alpha = 1 - caa;
            m_Canvas.alpha = ca;
            moveFlag = false;
            // The lyric object is hidden only at the end of a fade to 0, so it stays visible
            // throughout the fade-out.
            if ( aa == 0f ) {
                m_Lyric.gameObject.SetActive(false);
            }
            yield return true;
        }
    }

    public void EnablePlayBox () {
        // Unlocks first so the newly opened view can be dismissed by an outside tap.
        Unlock_Play();
        // EnableMusicName calls StopAllCoroutines, so it must come before the calls that start the
        // control box slide and fade.
        EnableMusicName ();
        EnableMusicControlBox (true);
        EnableMusicImgIconColor ();
    }

	public Rect RectTransformToScreenSpace(RectTransform transform) {
		// Size is the rect size times lossy scale; y is flipped with Screen.height - y, and x,y
		// are the pivot's world position, not a corner.
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		return new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
	}

	/// <summary>
	/// DisableMusicName runs first because it stops all coroutines; the box slide and fade start
	/// after it and survive.
	/// </summary>
	public void deShowPlay () {
        DisableMusicName ();
        DisableMusicControlBox (false);
        DisableMusicImgIconColor ();
        ShowPlayButton.SetActive (true);
        ShuffleButton.SetActive (true);
        SubMenuButton.SetActive (true);
    }

    /// <summary>
    /// Writes the same edge offsets to both cover images so they stay aligned.
    /// </summary>
    void set_ImgIconSize(float l, float b, float r, float t) {
        Vector2 size = m_ImgIcon.transform.GetComponent<RectTransform> ().offsetMin;
        size.x = l;
        size.y = b;
        m_ImgIcon.transform.GetComponent<RectTransform> ().offsetMin = size;
        m_ImgIconAF.transform.GetComponent<RectTransform> ().offsetMin = size;
        Vector2 size2 = m_ImgIcon.transform.GetComponent<RectTransform> ().offsetMax;
        size2.x = r;
        size2.y = t;
        m_ImgIcon.transform.GetComponent<RectTransform> ().offsetMax = size2;
        m_ImgIconAF.transform.GetComponent<RectTransform> ().offsetMax = size2;
    }

    // RectTransformの座標設定
    public void setPosOffset(RectTransform rect, float x, float y, float xs, int m) {
        // Sets the position first, then moves one edge; the edge write shifts the anchored
        // position by the pivot share of the change, so x,y is not always the final position.
        Vector2 size = rect.anchoredPosition;
        size.x = x;
        size.y = y;
        rect.anchoredPosition = size;
        // m 0 moves the right edge via offsetMax.x; any other value moves the left edge via
        // offsetMin.x.
        if ( m == 0 ) {
            Vector2 size2 = rect.offsetMax;
            size2.x = xs;
            rect.offsetMax = size2;
        } else {
            Vector2 size2 = rect.offsetMin;
            size2.x = xs;
            rect.offsetMin = size2;
        }
    }
    // RectTransformの座標設定
    public void setPosOffset2(RectTransform rect, float y, float ys, int m) {
        // Vertical version of setPosOffset: m 0 moves the top edge, any other value the bottom
        // edge.
        Vector2 size = rect.anchoredPosition;
        size.y = y;
        rect.anchoredPosition = size;
        if (m == 0) {
            Vector2 size2 = rect.offsetMax;
            size2.y = ys;
            rect.offsetMax = size2;
        } else {
            Vector2 size2 = rect.offsetMin;
            size2.y = ys;
            rect.offsetMin = size2;
        }
    }
    public void setPos2(RectTransform rect, float y) {
        Vector2 size = rect.anchoredPosition;
        size.y = y;
        rect.anchoredPosition = size;
    }

    /// <summary>
    /// m 0 sets the top edge offset, any other value the bottom edge offset, leaving
    /// anchoredPosition to follow Unity's edge rules.
    /// </summary>
    public void setOffsetY(RectTransform rect, float y, int m) {
        if (m == 0) {
            Vector2 size2 = rect.offsetMax;
            size2.y = y;
            rect.offsetMax = size2;
        } else {
            Vector2 size2 = rect.offsetMin;
            size2.y = y;
            rect.offsetMin = size2;
        }
    }

    void ChageMode(bool Mode) {
        // All edge values are collected first and written back together after the branch, using
        // the cover's current width.
        RectTransform image2 = m_ImgIcon.transform.GetComponent<RectTransform> ();
        RectTransform lyric    = m_LyricRect;
        RectTransform time    = TimeInfoBox.transform.GetComponent<RectTransform> ();
        RectTransform main     = MainControlBox.transform.GetComponent<RectTransform> ();
        Vector2 size      = image2.offsetMin;
        Vector2 size2     = image2.offsetMax;
        Vector2 size3     = lyric.offsetMin;
        Vector2 time_size = time.anchoredPosition;
        Vector2 main_size = main.anchoredPosition;
        Vector2 main_size2 = main.sizeDelta;
        Rect image_rect = image2.rect;

        if (Mode) {
            // Landscape example with width 600: cover right edge -300, lyric left edge 300, time
            // info x 150.
            size2.x = -image2.rect.width / 2;
            size.y = -19;
            size3.x = image2.rect.width / 2;
            time_size.x = image2.rect.width / 4;

            // 3D Param
            setPosOffset (m_3Dparam, 10, -190, -(image2.rect.width / 2) - 40, 0);
            setPosOffset (m_3Dparam2, 10, -190, (image2.rect.width / 2) + 40, 1);
            setPosOffset (m_EQ1, 10, -190, -(image2.rect.width / 2), 0);
            setPosOffset (m_EQ2, 10, -190, (image2.rect.width / 2), 1);
            // Each EQ panel's top edge goes to -100 and its bottom edge to -250.
            setOffsetY (m_EQ1, -100, 0);
            setOffsetY (m_EQ2, -100, 0);
            setOffsetY (m_EQ1, -250, 1);
            setOffsetY (m_EQ2, -250, 1);

            // ボタン
            setPosOffset2 (Lock3D_Obj.transform.GetComponent<RectTransform> (), -290, -90, 0);
            setPos2 (Lock3D_rect, 150);
            setPosOffset2 (LockEQ_Obj.transform.GetComponent<RectTransform> (), -290, -30, 0);
            setPos2 (LockEQ_rect, 150);

            // The main box height is forced to 80 in landscape and 100 in portrait.
            if (main_size2.y != 80) {
                main_size2.y = 80;
            }
        } else {
            // Portrait resets the cover and lyric to full width and stacks the parameter panels at
            // fixed heights.
            size2.x = 0;
            size.y = 40;
            size3.x = 0;
            time_size.x = 0;

            // 3D Param
            setPosOffset (m_3Dparam, 10, -168, -10, 0);
            setPosOffset (m_3Dparam2, 10, -337, -10, 0);
            setPosOffset (m_EQ1, 10, -148, -10, 0);
            setPosOffset (m_EQ2, 10, -337, -10, 0);

            setOffsetY (m_EQ1, -98, 0);
            setOffsetY (m_EQ2, -287, 0);
            setOffsetY (m_EQ1, -198, 1);
            setOffsetY (m_EQ2, -387, 1);

            // ボタン
            setPosOffset2 (Lock3D_Obj.transform.GetComponent<RectTransform> (), -440, -80, 0);
            setPos2 (Lock3D_rect, 5);
            setPosOffset2 (LockEQ_Obj.transform.GetComponent<RectTransform> (), -435, -30, 0);
            setPos2 (LockEQ_rect, 5);

            if (main_size2.y != 100) {
                main_size2.y = 100;
            }
        }
        image2.offsetMax = size2;
        image2.offsetMin = size;
        lyric.offsetMin = size3;
        time.anchoredPosition = time_size;
        main.sizeDelta = main_size2;
        main.anchoredPosition = main_size;
        
        // 歌詞位置の変更
        Vector2 lyric_size = lyric.anchoredPosition;
        // Landscape always uses the base lyric height; portrait uses it only in visual mode 0.
        if (Mode || basic_visual_mode == 0) {
            lyric_size.y = lyric_pos1;
        } else {
            lyric_size.y = lyric_pos2;
        }
        lyric.anchoredPosition = lyric_size;

        // Recording the mode here keeps Update from calling ChageMode again until the aspect
        // flips.
        orgMode = Mode;
    }

    // Update is called once per frame
    void Update () {
        // The layout follows the cover's current rect, so a screen rotation that changes its
        // aspect triggers a relayout.
        RectTransform image2 = m_ImgIcon.transform.GetComponent<RectTransform> ();
        bool _mode;
        if (image2.rect.width > image2.rect.height) {
            _mode = true;
        } else {
            _mode = false;
        }
        if (orgMode != _mode) {
            ChageMode (_mode);

            screenWidth = Screen.width;
            screenHeight = Screen.height;
        }

        if (Input.GetMouseButtonDown(0)) {
            // An open settings box is closed 0.2 s after any press, giving a tap on it time to
            // register first.
            if (showSetFlag) {
                StartCoroutine (OffActive ());
            }
 
            _buttonDownPhaseStart = Time.time;

            RectTransform rect      = PlayControlBox.GetComponent<RectTransform> ();
            Vector3 buttonFrameMin  = rect.position;
            // Builds the top and bottom of the play control box in world space from its edge
            // offsets scaled by lossyScale.y, then projects them to screen y.
            buttonFrameMin.y += rect.offsetMin.y*rect.lossyScale.y;
            Vector3 buttonFrameMax  = rect.position;
            buttonFrameMax.y += rect.offsetMax.y*rect.lossyScale.y;
            float min_y             = Camera.main.WorldToScreenPoint(buttonFrameMin).y;
            float max_y             = Camera.main.WorldToScreenPoint(buttonFrameMax).y;
            Rect rc = RectTransformToScreenSpace (rect);
            Vector2 _down           = Input.mousePosition;
            // Only the vertical band is tested; a press anywhere across the screen width inside it
            // counts as a click on the box.
            bool click              = _down.y > min_y && _down.y < max_y ? true : false;

            // Outside the band, with the play view shown and not locked, the view closes.
            if (showFlag && !click && !lockPlaymode) {
                deShowPlay ();
            }
            
            _doubleClicked = false;//to restart double click turn off
        }

        //For the double click.
        if (_doubleClickPhaseStart > -1 && Time.time - _doubleClickPhaseStart > 0.3f){
            Debug.Log ("single click");
            _doubleClickPhaseStart = -1;
            _doubleClicked = false;
        }

        //Button up.
        if(Input.GetMouseButtonUp(0)){
            //Is long press.
            if(Time.time - _buttonDownPhaseStart > 1f){
                Debug.Log ("long click");
                _doubleClickPhaseStart = -1;
                _doubleClicked = false;
            }
            else if(Time.time - _doubleClickPhaseStart < 0.3f){
                //Double click succeed.
                _doubleClicked = true;
                // A release within 0.3 s of the previous release counts as double, e.g. releases
                // at 2.0 s and 2.2 s.
                Debug.Log ("double click");
                _doubleClickPhaseStart = -1;
            }
            else{
                // Otherwise this release opens a new 0.3 s window for a second click.
                _doubleClickPhaseStart = Time.time;
                _doubleClicked = false;
            }
        }
    }

    /// <summary>
    /// Shared press timing used only by Update's click classification.
    /// </summary>
    public float _buttonDownPhaseStart = 0;
    public float _doubleClickPhaseStart = 0;
    public bool _doubleClicked;

    /// <summary>
    /// Delays the settings box close so a press can still reach it, then slides it to EPosition.
    /// </summary>
    IEnumerator OffActive () {
        yield return new WaitForSeconds (0.2f);
        DisableControlSetBox ();
    }
}
