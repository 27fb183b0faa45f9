/*
 * Drives a 3D audio effect and a 12-band equalizer from Unity UI sliders. Every setting is saved
 * in PlayerPrefs and sent either to the Android native player m_plugInAudio or, on other
 * platforms, to a managed bl_Soul3D instance. Init must run first: it sends the preset tables to
 * the native side or creates m_soul3D, then restores the base mode, the EQ gains and the speaker
 * state. The ten 3D levels live in Param3D, which the slider handlers, the slot save/load in
 * onChange3D_mode and BaseEffectMode_Set all share; EQ presets live in eq_M and are selected by
 * EQ_mode. Each slider has a change handler that stores, labels and applies its value, and most
 * have a typed-input handler that range-checks the text before calling the change handler.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


/// <summary>
/// Unity adds an AudioSource when this component is added and keeps it while this component is
/// present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class bl_AudioEffect : MonoBehaviour {

	/// <summary>
	/// Native Android player, used for every effect call on Android; SpeakerModeToggle_Set uses it
	/// whenever it is non-null, whatever the platform.
	/// </summary>
	public MusicMgr_Android m_plugInAudio;

	/// <summary>
	/// Popup root that DelayedMessageHidden0 and DelayedMessageHidden show and that QuitProcess
	/// hides again after one second.
	/// </summary>
	public GameObject messageObj;
	/// <summary>
	/// Receives the slot-saved or not-found text before messageObj is shown.
	/// </summary>
	public Text text_message;

	// 3d effect mode
	[Header ("Effect Param")]
	public GameObject kernelEP_Button_Obj;
	/// <summary>
	/// kernelEP_Button_Obj, this one and Headphone_Button_Obj stand for base modes 0, 1 and 2 in
	/// Buttons_alpha_set.
	/// </summary>
	public GameObject OpenEP_Button_Obj;
	public GameObject Headphone_Button_Obj;
	/// <summary>
	/// Its Image alpha reflects the speaker toggle: 0.5 when on, 0.15 when off.
	/// </summary>
	public GameObject Speaker_Button_Obj;
	/// <summary>
	/// Preset-choice panel, hidden at the end of every onChangeEQ_mode call.
	/// </summary>
	public GameObject EQ_Buttons_Obj;
	/// <summary>
	/// Slot panel, hidden after a save or a successful load in onChange3D_mode.
	/// </summary>
	public GameObject M3DSL_Buttons_Obj;
	/// <summary>
	/// Shows eq_S[EQ_mode], so after mode 12 it reads "User".
	/// </summary>
	public Text EQ_Text;

	// 3D_Soul
	public int hangoverSample = 44100;

	/// <summary>
	/// Row index into eq_M and eq_S, 0-11. Row 11 is the user preset and row 10 is Flat, which
	/// initialize_EQgain selects.
	/// </summary>
	public int EQ_mode = 0;

	// 3d mode params
	
	public GameObject Slider_Bass;
	public GameObject Slider_Comp;
	public GameObject Slider_RefOrg;
	public GameObject Slider_RefAdd;
	public GameObject Slider_RefMix;
	public GameObject Slider_RefFlt;
	public GameObject Slider_Spatial;
	public GameObject Slider_SoftM;
	public GameObject Slider_SoftR;
	public GameObject Slider_Dream;
	/// <summary>
	/// Shows Param3D[3], the same value as Slider_RefAdd; SetSliderBassMixerValue and
	/// onChange3D_mode set both from index 3.
	/// </summary>
	public GameObject Slider_Amp;


	/// <summary>
	/// Current 3D levels by index: 0 bass, 1 comp, 2 reforg, 3 refadd/amp, 4 refmix, 5 refflt, 6
	/// spatial, 7 softm, 8 softr, 9 dream. Each index is also the channel number passed to
	/// musicSoul3D_onChangeBassMix_gain, and the typed-input handlers accept only 0 to 1 for these.
	/// </summary>
	public float[] Param3D = new float[10];
	/// <summary>
	/// Default 3D levels per base mode, one row for each effectMode 0-2, with columns in Param3D
	/// order. BaseEffectMode_Set copies a row into Param3D before any saved values override it, and
	/// SetParamter_plugInAudio sends all three rows to the native side. The three rows currently
	/// hold identical values.
	/// </summary>
	private float[,] P_BM = new float[,]{
		// kernelEP
		{ 0.00F, 0.50F, 0.90F, 0.50F, 0.00F, 0.50F, 0.40F, 0.5F, 1.0F, 0.0F },
		// open 
		{ 0.00F, 0.50F, 0.90F, 0.50F, 0.00F, 0.50F, 0.40F, 0.5F, 1.0F, 0.0F },
		// headphone 
		{ 0.00F, 0.50F, 0.90F, 0.50F, 0.00F, 0.50F, 0.40F, 0.5F, 1.0F, 0.0F }		
	};

	/// <summary>
	/// Integer table indexed [mode 0-2, n 0-1, i 0-1, column 0-9]. SetParamter_plugInAudio sends
	/// every [m,n,i] row natively. The managed path, through RefDelayAllSet with n = 0, reads only
	/// i = 0, so mode 1 gives Ref_delay = {1800, 840, 1100, 800, ...}.
	/// </summary>
	private int[,,,] P_allpD = new int[,,,]{
		// kernelEP
		{ { { 1000, 440,  550, 400,  300, 150 ,  1000,  350, 400, 450 },
		    { 1000, 440,  550, 400,  300, 150 ,  1000,  350, 400, 450 } },
		  { {  100, 200,  300, 400,  500, 600 ,   300,  400, 500, 800 },
		    {  120, 230,  340, 450,  560, 670 ,   300,  400, 500, 800 } }
		} ,
		// open 
		{ { { 1800, 840, 1100, 800,  600, 300 ,  1000,  350, 400, 450 },
		    { 2000, 940, 1200, 900,  500, 350 ,  1000,  350, 400, 450 } },
		  { {  400, 800,  900, 1000, 2000, 2200 , 1000, 1000, 1000, 1000 },
		    {  500, 900, 1000, 1100, 2100, 2200 , 1000, 1000, 1000, 1000 } }
		} ,
		// headphone 
		{ { { 1800, 840, 1100, 800,  600, 300 ,  1000,  350, 400, 450 },
		    { 1800, 840, 1100, 800,  600, 300 ,  1000,  350, 400, 450 } },
		  { {  800, 1600, 1750, 3000, 3200, 3400 ,  300,  400, 500, 800 },
		    {  900, 1700, 1850, 3100, 3400, 3500 ,  300,  400, 500, 800 } }
		}
	};

	/// <summary>
	/// One row of ten values per base mode. RefGainAllSet copies the row into m_soul3D.Ref_gain, or
	/// it is sent natively through musicSoul3D_SetP_allpass2_feedback.
	/// </summary>
	private float[,] P_allpass2_feedback = new float[,]{
		// kernelEP
		{ -0.7F, -0.5F,	-0.5F,	-0.5F,	-0.5F,	-0.5F,	 -0.7F,	-0.7F,	-0.5F,	-0.3F },
		  // open 
		{	-0.8F, -0.6F,	-0.5F,	-0.6F,	-0.6F,	-0.5F,	 -0.7F,	-0.6F,	-0.5F,	-0.3F },
		  // headphone 
		{	-0.6F, -0.5F,	-0.5F,	-0.6F,	-0.6F,	-0.6F,	 -0.6F,	-0.5F,	-0.3F,	-0.3F }
	};

	/// <summary>
	/// One row of ten values per base mode, copied into m_soul3D.Ref_Again by RefAGainAllSet or
	/// sent natively through musicSoul3D_SetP_allAg.
	/// </summary>
	private float[,] P_allAg = new float[,]{
		// kernelEP
		{	-0.3F, -0.6F,	-0.3F,	 0.3F,	 0.2F,	 0.1F,	  1.0F,	 1.0F,	1.0F,	1.0F },
		  // open 
		{	-0.3F, -0.4F,	-0.3F,	 0.4F,	 0.2F,	 0.1F,	  1.0F,	 1.0F,	1.0F,	1.0F },
		  // headphone 
		{	-0.3F, -0.6F,	-0.3F,	 0.3F,	 0.2F,	 0.1F,	  1.0F,	 1.0F,	1.0F,	1.0F }
	};

	
	/// <summary>
	/// Twelve presets by twelve bands, with rows in the same order as the names in eq_S. Row 11 is
	/// overwritten at runtime by LoadEQUser0. onChangeEQ_mode writes preset values straight to
	/// sliders and storage, so values such as Full treble's 16 skip the -12 to 12 check that the
	/// typed EQ input applies.
	/// </summary>
	private float[,] eq_M = new float[,]{//gain
		{	.0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   -7.0F, -7.0F, -7.0F, -12.0F },//Classical
		{	-5.0F, -4.0F, .0F,   4.0F,  5.0F,  6.0F,  6.0F,  5.0F,  4.0F,  3.0F,  2.0F,  1.0F },//Club
		{	15.0F, 5.0F,  3.0F,  1.0F,  .0F,   .0F,   .0F,   -5.0F, -6.0F, -6.0F, .0F,   .0F },//Dance
		{	10.0F, 10.0F, 9.0F,  8.0F,  6.0F,  .0F,   -6.0F, -7.0F, -8.0F, -9.0F, -10.0F,-10.0F},//Full bass
		{	-10.0F,-10.0F,-10.0F,-6.0F, -3.0F, 2.0F,  9.0F,  12.0F, 16.0F, 16.0F, 16.0F, 16.0F},//Full treble
		{	10.0F, 10.0F, 10.0F, 5.0F,  5.0F,  .0F,   -5.0F, -4.0F, -4.0F, -4.0F, -5.0F, .0F},//Large hall
		{	-6.0F, -5.0F, .0F,   4.0F,  5.0F,  5.0F,  5.0F,  5.0F,  4.0F,  3.0F,  2.0F,  1.0F },//Live
		{	-3.0F, -3.0F, 4.0F,  6.0F,  7.0F,  4.0F,  -2.0F, -3.0F, -3.0F, -3.0F, -2.0F, -1.0F },//Pop
		{	8.0F,  7.0F,  4.0F,  -6.0F, -8.0F, -4.0F, 4.0F,  8.0F,  9.0F,  10.0F, 10.0F, 10.0F},//Rock
		{	6.0F,  6.0F,  5.0F,  3.0F,  .0F,   .0F,   3.0F,  4.0F,  5.0F,  6.0F,  7.0F,  8.0F},//Speaker
		{	.0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F},//Flat
		{	.0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F,   .0F}//User
	};


		// UI - Slider EQ gain
	public GameObject[] Slider_EQAg;

	/// <summary>
	/// Preset labels shown in EQ_Text, indexed by EQ_mode; index 11 is the user preset.
	/// </summary>
	private string[] eq_S = new string[]
	{
		"Classical",
		"Club",
		"Dance",
		"Full bass",
		"Full treble",
		" Large hall",
		"Live",
		"Pop",
		"Rock",
		"Speaker",
		"Flat",
		"User"
	};


	// 3D_Soul

	private int effectMode = 0;
	/// <summary>
	/// Created only off Android, in Init. Every managed branch dereferences it, so none of them may
	/// run before Init; fcount_zero checks it for null because it stays null on Android.
	/// </summary>
	private bl_Soul3D m_soul3D;


	/// <summary>
	/// Must run before any handler. On Android it uploads the preset tables to m_plugInAudio;
	/// elsewhere it creates the managed effect. It then restores base mode, the user EQ row, the
	/// band gains and the speaker button state, in that order.
	/// </summary>
	public void Init () {
		if ( Application.platform == RuntimePlatform.Android)
		{

				// Android Native
			Debug.Log ("MV3D : q21");
			SetParamter_plugInAudio();
		} else
		{
			// Unity - C# Soulmate plug-in
			m_soul3D = new bl_Soul3D();
			m_soul3D.Init ();
		}

		// Without a saved key, effectMode keeps its field default of 0.
		if( PlayerPrefs.HasKey( "base_mode") ) { effectMode = PlayerPrefs.GetInt ("base_mode");}

		// Loads the user row of eq_M before the band gains are restored, so it reflects storage
		// before any preset is chosen.
		LoadEQUser0();

		// Restores the twelve stored band gains. A missing key is created as 0 so later reads find
		// it. Off Android the gains reach only the sliders, because the managed path has no EQ
		// call.
		for (int m = 0; m < 12; m++)
		{
			string nameGain = "eq" + m.ToString() + "_gain";	
			if( PlayerPrefs.HasKey( nameGain ))
			{
				float v = PlayerPrefs.GetFloat (nameGain);
				// Slider_EQAg must have twelve entries here, or indexing throws.
				SetSliderValue(Slider_EQAg[m], v);
				SetSliderTxtValue(Slider_EQAg[m], v);

				// Left
				if ( Application.platform == RuntimePlatform.Android )
				{
					m_plugInAudio.musicSoul3D_onChangeEQ_gain( v, m);
				} 
			} 
			else{ PlayerPrefs.SetFloat (nameGain, 0.0F); } 
		}

		Debug.Log ("MV3D : q22");
		// Applies effectMode's defaults, then overlays the saved 3D levels and pushes them to the
		// audio path.
		BaseEffectMode_Set (effectMode);//Set
		Debug.Log ("MV3D : q23");

		// Each call flips the speaker flag. On the managed path these two calls leave it where it
		// started, and the button alpha ends up matching the final state.
		SpeakerModeToggle_Set();
		Debug.Log ("MV3D : q24");
		SpeakerModeToggle_Set();
		Debug.Log ("MV3D : q25");
	}


	/// <summary>
	/// Sends all three modes' tables to the native player. For each mode m it sends one P_BM row,
	/// four P_allpD rows (n and i each 0-1), one feedback row and one P_allAg row: seven calls per
	/// mode, 21 in all. m_plugInAudio must be assigned.
	/// </summary>
	public void SetParamter_plugInAudio()
	{
		Debug.Log ("Unity : MS3D : SetParamter_plugInAudio 1");

		// Set initial parameter
		for (int m = 0; m < 3; m++) { 
			m_plugInAudio.musicSoul3D_SetP_BM(m, P_BM[m,0],P_BM[m,1],P_BM[m,2],P_BM[m,3],P_BM[m,4],P_BM[m,5],P_BM[m,6],P_BM[m,7],P_BM[m,8],P_BM[m,9]);

			for (int n = 0; n < 2; n++) {
				for (int i = 0; i < 2; i++) {
					// F
					m_plugInAudio.musicSoul3D_SetP_allpD(m,n,i,P_allpD[m,n,i,0],P_allpD[m,n,i,1],P_allpD[m,n,i,2],P_allpD[m,n,i,3],P_allpD[m,n,i,4],P_allpD[m,n,i,5],P_allpD[m,n,i,6],P_allpD[m,n,i,7],P_allpD[m,n,i,8],P_allpD[m,n,i,9]);
				}
			}

			// G
			m_plugInAudio.musicSoul3D_SetP_allpass2_feedback(m, P_allpass2_feedback[m,0],P_allpass2_feedback[m,1],P_allpass2_feedback[m,2],P_allpass2_feedback[m,3],P_allpass2_feedback[m,4],P_allpass2_feedback[m,5],P_allpass2_feedback[m,6],P_allpass2_feedback[m,7],P_allpass2_feedback[m,8],P_allpass2_feedback[m,9]);

			// A
			m_plugInAudio.musicSoul3D_SetP_allAg(m, P_allAg[m,0],P_allAg[m,1],P_allAg[m,2],P_allAg[m,3],P_allAg[m,4],P_allAg[m,5],P_allAg[m,6],P_allAg[m,7],P_allAg[m,8],P_allAg[m,9]);
		}

		Debug.Log ("Unity : MS3D : SetParamter_plugInAudio end");
	}


	/// <summary>
	/// Writes the value with two decimals (0.5 shows as "0.50") into the child "value" Text and the
	/// child "Input" InputField when each exists. A null slider object skips everything.
	/// </summary>
	private void SetSliderTxtValue(GameObject SliderObj, float value) {
		if ( SliderObj != null )
		{
			Transform trans = SliderObj.transform.Find(string.Format("value"));
			Transform inpu = SliderObj.transform.Find(string.Format("Input"));

			if ( trans != null )
			{
				trans.GetComponent<Text>().text = String.Format("{0:F2}", value);
			}
			if ( inpu != null )
			{
				inpu.GetComponent<InputField>().text = String.Format("{0:F2}", value);
			}
		}
	}


	/// <summary>
	/// m is the 0-based slot number from onChange3D_mode; the Korean or English text is picked by
	/// system language, and the popup hides again after a second.
	/// </summary>
	public void DelayedMessageHidden0(int m) {
		if(Application.systemLanguage == SystemLanguage.Korean)
		{
			text_message.text = "Slot " + m.ToString() + "에 저장되었습니다.";
		}else
		{
			text_message.text = "Parameter is saved in slot " + m.ToString () + ".";
		}
		messageObj.SetActive(true);
		StartCoroutine(QuitProcess());
	}


	/// <summary>
	/// Shown when a slot load finds a missing key; it also hides itself after one second.
	/// </summary>
	public void DelayedMessageHidden() {
		if(Application.systemLanguage == SystemLanguage.Korean)
		{
			text_message.text = "Save 데이터가 없습니다.";
		}else
		{
			text_message.text = "Save data is not found.";
		}
		messageObj.SetActive(true);
		StartCoroutine(QuitProcess());
	}

    /// <summary>
    /// Waits one second of scaled time, then hides the popup. Each message starts its own
    /// coroutine, so an earlier coroutine can hide a message shown after it.
    /// </summary>
    private IEnumerator QuitProcess()
    {
        yield return new WaitForSeconds(1);
        messageObj.SetActive(false);
    }


	// 3D mode
	public void onChange3D_mode (int mode) {

		// Accepted modes are 0-10. Modes 0-4 load slots 0-4 and modes 5-10 save to slots 0-5; mode
		// 7, for example, saves slot 2.
		if (mode < 0) return;
		if (mode > 10) return;

		// Key suffixes in Param3D index order; index 3 uses amp_gain, the same list
		// BaseEffectMode_Set reads.
		string[] nameArray = new string[]{	// 10
			"bass_gain","comp_gain","reforg_gain","amp_gain",
			"refmix_gain","refflt_gain",	"spatial_gain",
			"softm_gain","softr_gain",	"dream_gain"
		};

		// Save writes all ten Param3D values under keys such as save2_bass_gain for mode 7, then
		// shows the slot message.
		if ( mode >= 5 ) { // save
			int m = mode - 5 ;
			string nameSlot = "save" + m.ToString()+"_";
			for (int i = 0; i < 10; i++) {
				string nameSum = nameSlot + nameArray[i];
				PlayerPrefs.SetFloat (nameSum, Param3D[i]);
			}
			DelayedMessageHidden0(m);

		} else 
		{	// load
			// Keys are read in index order. The first missing key shows the not-found message and
			// returns; Param3D entries already read stay overwritten, but nothing is applied to
			// audio or sliders.
			string nameSlot = "save" + mode.ToString()+"_";
			for (int i = 0; i < 10; i++) { 
				string nameSum = nameSlot + nameArray[i];
				if (PlayerPrefs.HasKey (nameSum)) {
					Param3D[i] = PlayerPrefs.GetFloat (nameSum);
				} else
				{
					DelayedMessageHidden();
					return;
				}
			}
			// A complete load is pushed to all ten native channels, or to the managed properties
			// with index 3 feeding both RefAdd and Amp.
			if (Application.platform == RuntimePlatform.Android) { 
				for (int i = 0; i < 10; i++) { 
					m_plugInAudio.musicSoul3D_onChangeBassMix_gain (Param3D [i], i); 
				}
			} else {
				m_soul3D.BASS_gain = Param3D[0];
				m_soul3D.Comp_gain = Param3D[1];
				m_soul3D.RefOrg_gain = Param3D[2];
				m_soul3D.RefAdd_gain = Param3D[3];
				m_soul3D.Amp_gain = Param3D[3];
				m_soul3D.RefMix_gain = Param3D[4];
				m_soul3D.RefFlt_gain = Param3D[5];
				m_soul3D.Spatial_gain = Param3D[6];
				m_soul3D.SoftM_gain = Param3D[7];
				m_soul3D.SoftR_gain = Param3D[8];
				m_soul3D.Dream_gain = Param3D[9];
			}

				// Slider positions follow the loaded values; SetSliderValue also refreshes their
				// text children.
				SetSliderValue(Slider_Bass, Param3D[0]);
				SetSliderValue(Slider_Comp, Param3D[1]);
				SetSliderValue(Slider_RefOrg, Param3D[2]);
				SetSliderValue(Slider_RefAdd, Param3D[3]);
				SetSliderValue(Slider_RefMix, Param3D[4]);
				SetSliderValue(Slider_RefFlt, Param3D[5]);
				SetSliderValue(Slider_Spatial, Param3D[6]);
				SetSliderValue(Slider_SoftM, Param3D[7]);
				SetSliderValue(Slider_SoftR, Param3D[8]);
				SetSliderValue(Slider_Dream, Param3D[9]);
				SetSliderValue(Slider_Amp, Param3D[3]);

			}
			// Reached after a save or a complete load. An out-of-range mode or a missing key
			// returns earlier and leaves the panel open.
			if( M3DSL_Buttons_Obj != null ) { M3DSL_Buttons_Obj.SetActive(false); }
	}

	/// <summary>
	/// Refreshes eq_M row 11 from eq0_user0 to eq11_user0, each defaulting to 0, so a never-saved
	/// user preset equals Flat.
	/// </summary>
	public void LoadEQUser0()
	{
		int m = 11; //User

		eq_M[m,0]  = PlayerPrefs.GetFloat ("eq0_user0", 0.0F); 
		eq_M[m,1]  = PlayerPrefs.GetFloat ("eq1_user0", 0.0F);
		eq_M[m,2]  = PlayerPrefs.GetFloat ("eq2_user0", 0.0F); 
		eq_M[m,3]  = PlayerPrefs.GetFloat ("eq3_user0", 0.0F); 
		eq_M[m,4]  = PlayerPrefs.GetFloat ("eq4_user0", 0.0F ); 
		eq_M[m,5]  = PlayerPrefs.GetFloat ("eq5_user0", 0.0F); 
		eq_M[m,6]  = PlayerPrefs.GetFloat ("eq6_user0", 0.0F ); 
		eq_M[m,7]  = PlayerPrefs.GetFloat ("eq7_user0", 0.0F ); 
		eq_M[m,8]  = PlayerPrefs.GetFloat ("eq8_user0", 0.0F); 
		eq_M[m,9]  = PlayerPrefs.GetFloat ("eq9_user0", 0.0F); 
		eq_M[m,10] = PlayerPrefs.GetFloat ("eq10_user0", 0.0F); 
		eq_M[m,11] = PlayerPrefs.GetFloat ("eq11_user0", 0.0F); 
	}

    // EQ mode
    public void onChangeEQ_mode(int mode)
    {
        // Out-of-range modes are clamped, not rejected: -3 becomes 0 (Classical) and 15 becomes
        // 12.
        if (mode < 0)
        {
            mode = 0;
        }
        if (mode > 12)
        {
            mode = 12;
        }

        // 12 is a command, not a preset. It stores the current EQ slider values as the user preset
        // and selects the User label, but it does not touch eq_M row 11, the eqN_gain keys or the
        // native gains. Row 11 changes at the next LoadEQUser0.
        if (mode == 12) // update user
        {
            EQ_mode = 11;
            //User
            PlayerPrefs.SetFloat("eq0_user0", Slider_EQAg[0].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq1_user0", Slider_EQAg[1].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq2_user0", Slider_EQAg[2].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq3_user0", Slider_EQAg[3].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq4_user0", Slider_EQAg[4].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq5_user0", Slider_EQAg[5].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq6_user0", Slider_EQAg[6].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq7_user0", Slider_EQAg[7].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq8_user0", Slider_EQAg[8].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq9_user0", Slider_EQAg[9].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq10_user0", Slider_EQAg[10].GetComponent<Slider>().value);
            PlayerPrefs.SetFloat("eq11_user0", Slider_EQAg[11].GetComponent<Slider>().value);
        }
        else
        {
            //Set Change Point
            EQ_mode = mode;

            // Reloads the user row so that choosing User picks up the last stored user values, not
            // the row loaded at Init.
            if (EQ_mode == 11) // in case of User
            {
                LoadEQUser0();
            }

            // Moves the sliders to the chosen row before the same values are stored and sent
            // natively.
            SetSliderEQAgainValue();

            // Storing the preset as the current band gains lets Init restore it on the next start.
            PlayerPrefs.SetFloat("eq0_gain", eq_M[mode, 0]);
            PlayerPrefs.SetFloat("eq1_gain", eq_M[mode, 1]);
            PlayerPrefs.SetFloat("eq2_gain", eq_M[mode, 2]);
            PlayerPrefs.SetFloat("eq3_gain", eq_M[mode, 3]);
            PlayerPrefs.SetFloat("eq4_gain", eq_M[mode, 4]);
            PlayerPrefs.SetFloat("eq5_gain", eq_M[mode, 5]);
            PlayerPrefs.SetFloat("eq6_gain", eq_M[mode, 6]);
            PlayerPrefs.SetFloat("eq7_gain", eq_M[mode, 7]);
            PlayerPrefs.SetFloat("eq8_gain", eq_M[mode, 8]);
            PlayerPrefs.SetFloat("eq9_gain", eq_M[mode, 9]);
            PlayerPrefs.SetFloat("eq10_gain", eq_M[mode, 10]);
            PlayerPrefs.SetFloat("eq11_gain", eq_M[mode, 11]);

            // Left
            if (Application.platform == RuntimePlatform.Android)
            {
                // Native bands receive the preset only on Android; elsewhere the preset changes
                // only the sliders and the stored keys.
                for (int m = 0; m < 12; m++)
                {
                    m_plugInAudio.musicSoul3D_onChangeEQ_gain(eq_M[mode, m], m);
                }
            }
        }


        // Reads EQ_mode rather than mode, so the label is correct for both the command path and
        // the preset path.
        if (EQ_Text != null)
            {
                EQ_Text.text = eq_S[EQ_mode];
            }
        if (EQ_Buttons_Obj != null)
        {
            EQ_Buttons_Obj.SetActive(false);
        }
     }


    /// <summary>
    /// Pattern shared by the ten 3D change handlers: store the key, update the text, record the
    /// value in Param3D, then apply it through the native channel of the same index or the matching
    /// m_soul3D property.
    /// </summary>
    public void onChangeBass_gain (float v) {

		PlayerPrefs.SetFloat ("bass_gain", v);  

		SetSliderTxtValue(Slider_Bass, v);

		Param3D[0] = v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 0);
		} else 
		{
			m_soul3D.BASS_gain = v;
		}
	}

	/// <summary>
	/// Typed input is accepted only within 0-1, the range of the 3D level sliders. Any other number,
	/// or text that is no number, puts the slider's own value back into the text.
	/// </summary>
	public void onInputChangeBass_gain () {
		// Requires an "Input" child with an InputField under Slider_Bass.
		string tt = Slider_Bass.transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		// Parsing follows the current culture's decimal separator. NaN fails both comparisons
		// below, so unparsable text takes the else branch.
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }
		if( value >= 0.0F && value <= 1.0F )
		{
			// Moves the slider first; onChangeBass_gain then stores and applies the value.
			SetSliderValue(Slider_Bass, value);

			onChangeBass_gain(value);
			Param3D[0]= value;
		}else {
			// Setting the slider to its own value rewrites the text field through
			// SetSliderTxtValue, discarding the typed text.
			SetSliderValue(Slider_Bass, Slider_Bass.GetComponent<Slider>().value);
		}
	}

	// Compensation
	public void onChangeComp_gain (float v) {

		PlayerPrefs.SetFloat ("comp_gain", v);

		SetSliderTxtValue(Slider_Comp, v);

		Param3D[1]= v;

		if (Application.platform == RuntimePlatform.Android) {
			// Channel 1 matches Param3D index 1.
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 1);
		} else 
		{
			m_soul3D.Comp_gain = v;
		}
	}

	// RefOrg
	public void onChangeRefOrg_gain (float v) {

		PlayerPrefs.SetFloat ("reforg_gain", v);

		SetSliderTxtValue(Slider_RefOrg, v);

		Param3D[2]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 2);
		} else 
		{
			m_soul3D.RefOrg_gain = v;
		}
	}

	// RefAdd
	public void onChangeRefAdd_gain (float v) {

		// Because index 3 is saved under amp_gain, BaseEffectMode_Set and slot loads later restore
		// it into both Slider_RefAdd and Slider_Amp. This handler updates only Slider_RefAdd's
		// text.
		PlayerPrefs.SetFloat ("amp_gain", v);

		SetSliderTxtValue(Slider_RefAdd, v);

		Param3D[3]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 3);
		} else 
		{
			// The managed path sets only RefAdd_gain here, while onChangeAmp_gain sets both
			// RefAdd_gain and Amp_gain.
			m_soul3D.RefAdd_gain = v;
		}
	}

	// RefMix
	public void onChangeRefMix_gain (float v) {

	 	PlayerPrefs.SetFloat ("refmix_gain", v);  

		SetSliderTxtValue(Slider_RefMix, v);

		Param3D[4]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 4);
		} else 
		{
			m_soul3D.RefMix_gain = v;
		}
	}

	// RefFlt
	public void onChangeRefFlt_gain (float v) {

		PlayerPrefs.SetFloat ("refflt_gain", v);

		SetSliderTxtValue(Slider_RefFlt, v);

		Param3D[5]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 5);
		} else 
		{
			m_soul3D.RefFlt_gain = v;
		}
	}

	// 3D depth (Spatial)
	public void onChangeSpatial_gain (float v) {

		PlayerPrefs.SetFloat ("spatial_gain", v);

		SetSliderTxtValue(Slider_Spatial, v);

		Param3D[6]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 6);
		} else 
		{
			m_soul3D.Spatial_gain = v;
		}
	}

	/// <summary>
	/// Same 0 to 1 check and revert behaviour as onInputChangeBass_gain, for Param3D index 6.
	/// </summary>
	public void onInputChangeSpatial_gain () {
		string tt = Slider_Spatial.transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }
		if( value >= 0.0F && value <= 1.0F )
		{
			SetSliderValue(Slider_Spatial, value);
		
			onChangeSpatial_gain(value);
			Param3D[6]= value;
		}else {
			SetSliderValue(Slider_Spatial, Slider_Spatial.GetComponent<Slider>().value);
		}
	}

	// 3D depth (SoftM)
	public void onChangeSoftM_gain (float v) {

		PlayerPrefs.SetFloat ("softm_gain", v);

		SetSliderTxtValue(Slider_SoftM, v );

		Param3D[7]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 7);
		} else 
		{
			
			m_soul3D.SoftM_gain = v;
		}
	}

	/// <summary>
	/// Same check as the other typed 3D inputs, for index 7.
	/// </summary>
	public void onInputChangeSoftM_gain () {
		string tt = Slider_SoftM.transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }
		if( value >= 0.0F && value <= 1.0F )
		{
			SetSliderValue(Slider_SoftM, value);

			onChangeSoftM_gain(value);
			Param3D[7]= value;
		}else {
			SetSliderValue(Slider_SoftM, Slider_SoftM.GetComponent<Slider>().value);
		}
	}

	// 3D depth (SoftR)
	public void onChangeSoftR_gain (float v) {

		PlayerPrefs.SetFloat ("softr_gain", v);

		SetSliderTxtValue(Slider_SoftR, v);

		Param3D[8]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 8);
		} else 
		{
			m_soul3D.SoftR_gain = v;
		}
	}

	/// <summary>
	/// Same check as the other typed 3D inputs, for index 8.
	/// </summary>
	public void onInputChangeSoftR_gain () {
		string tt = Slider_SoftR.transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }
		if( value >= 0.0F && value <= 1.0F )
		{
			SetSliderValue(Slider_SoftR, value);

			onChangeSoftR_gain(value);
			Param3D[8]= value;
		}else {
			SetSliderValue(Slider_SoftR, Slider_SoftR.GetComponent<Slider>().value);
		}
	}

	// 3D depth (Dream)
	public void onChangeDream_gain (float v) {

		PlayerPrefs.SetFloat ("dream_gain", v);

		SetSliderTxtValue(Slider_Dream, v);

		Param3D[9]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 9);
		} else 
		{
			m_soul3D.Dream_gain = v;
		}
	}

	/// <summary>
	/// Same check as the other typed 3D inputs, for index 9.
	/// </summary>
	public void onInputChangeDream_gain () {
		string tt = Slider_Dream.transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }
		if( value >= 0.0F && value <= 1.0F )
		{
			SetSliderValue(Slider_Dream, value);

			onChangeDream_gain(value);
			Param3D[9]= value;
		}else {
			SetSliderValue(Slider_Dream, Slider_Dream.GetComponent<Slider>().value);
		}
	}

	// overall Amp control
	public void onChangeAmp_gain (float v) {

		// Amp and RefAdd share Param3D[3] and native index 3, and both save it as "amp_gain".
		PlayerPrefs.SetFloat ("amp_gain", v);

		// Both labels are updated because one value drives both controls.
		SetSliderTxtValue ( Slider_RefAdd , v );
		SetSliderTxtValue ( Slider_Amp , v );

		Param3D[3]= v;

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeBassMix_gain (v, 3);
		} else 
		{
			// Sets both managed properties, keeping them equal as BaseEffectMode_Set and
			// BassMixerAllSet do.
			m_soul3D.RefAdd_gain = v;
			m_soul3D.Amp_gain = v;
		}
	}
	/// <summary>
	/// Only Slider_Amp's position is set here; Slider_RefAdd receives the new value only as text,
	/// through onChangeAmp_gain.
	/// </summary>
	public void onInputChangeAmp_gain () {
		string tt = Slider_Amp.transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }
		if( value >= 0.0F && value <= 1.0F )
		{
			SetSliderValue(Slider_Amp, value);

			onChangeAmp_gain(value);
			Param3D[3]= value;
		}else {
			SetSliderValue(Slider_Amp, Slider_Amp.GetComponent<Slider>().value);
		}
	}
	//==================================


	// eq gain 00
	public void onChangeEQ00_Again (float v) {

		// Pattern for all twelve EQ change handlers: store eqN_gain, update the text, and send the
		// gain to native band N on Android only. EQ_mode and eq_M are left alone, so EQ_Text keeps
		// the preset name after a manual change.
		PlayerPrefs.SetFloat ("eq0_gain", v);

		SetSliderTxtValue(Slider_EQAg[0], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 0);
		} 
	}

	public void onInputChangeEQ00_Again () {
		string tt = Slider_EQAg[0].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		// The typed EQ range is -12 to 12. "12.5" or "abc" reverts the text to the slider's value.
		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[0], value);

			onChangeEQ00_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[0], Slider_EQAg[0].GetComponent<Slider>().value);
		}
	}


	// eq gain 01
	public void onChangeEQ01_Again (float v) {

		PlayerPrefs.SetFloat ("eq1_gain", v);

		SetSliderTxtValue(Slider_EQAg[1], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			// Band index 1 in the native call matches the key eq1_gain.
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 1);
		} 
	}

	public void onInputChangeEQ01_Again () {
		string tt = Slider_EQAg[1].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[1], value);

			onChangeEQ01_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[1], Slider_EQAg[1].GetComponent<Slider>().value);
		}
	}


	// eq gain 02
	public void onChangeEQ02_Again (float v) {

		PlayerPrefs.SetFloat ("eq2_gain", v);

		SetSliderTxtValue(Slider_EQAg[2], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 2);
		} 
	}

	public void onInputChangeEQ02_Again () {
		string tt = Slider_EQAg[2].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[2], value);

			onChangeEQ02_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[2], Slider_EQAg[2].GetComponent<Slider>().value);
		}
	}


	// eq gain 03
	public void onChangeEQ03_Again (float v) {

		PlayerPrefs.SetFloat ("eq3_gain", v);

		SetSliderTxtValue(Slider_EQAg[3], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 3);
		} 
	}

	public void onInputChangeEQ03_Again () {
		string tt = Slider_EQAg[3].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[3], value);

			onChangeEQ03_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[3], Slider_EQAg[3].GetComponent<Slider>().value);
		}
	}

	// eq gain 04
	public void onChangeEQ04_Again (float v) {

		PlayerPrefs.SetFloat ("eq4_gain", v);

		SetSliderTxtValue(Slider_EQAg[4], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			// Band 4; off Android nothing beyond storage and text changes.
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 4);
		} 
	}

	public void onInputChangeEQ04_Again () {
		string tt = Slider_EQAg[4].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[4], value);

			onChangeEQ04_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[4], Slider_EQAg[4].GetComponent<Slider>().value);
		}
	}


	// eq gain 05
	public void onChangeEQ05_Again (float v) {

		PlayerPrefs.SetFloat ("eq5_gain", v);

		SetSliderTxtValue(Slider_EQAg[5], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 5);
		} 
	}

	public void onInputChangeEQ05_Again () {
		string tt = Slider_EQAg[5].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[5], value);

			onChangeEQ05_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[5], Slider_EQAg[5].GetComponent<Slider>().value);
		}
	}

	// eq gain 06
	public void onChangeEQ06_Again (float v) {

		PlayerPrefs.SetFloat ("eq6_gain", v);

		SetSliderTxtValue(Slider_EQAg[6], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 6);
		} 
	}

	public void onInputChangeEQ06_Again () {
		string tt = Slider_EQAg[6].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[6], value);

			onChangeEQ06_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[6], Slider_EQAg[6].GetComponent<Slider>().value);
		}
	}

	// eq gain 07
	public void onChangeEQ07_Again (float v) {

		PlayerPrefs.SetFloat ("eq7_gain", v);

		SetSliderTxtValue(Slider_EQAg[7], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			// Band 7, same pattern as band 0.
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 7);
		} 
	}
	public void onInputChangeEQ07_Again () {
		string tt = Slider_EQAg[7].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[7], value);

			onChangeEQ07_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[7], Slider_EQAg[7].GetComponent<Slider>().value);
		}
	}
	// eq gain 08
	public void onChangeEQ08_Again (float v) {

		PlayerPrefs.SetFloat ("eq8_gain", v);

		SetSliderTxtValue(Slider_EQAg[8], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 8);
		} 
	}
	public void onInputChangeEQ08_Again () {
		string tt = Slider_EQAg[8].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[8], value);

			onChangeEQ08_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[8], Slider_EQAg[8].GetComponent<Slider>().value);
		}
	}
	// eq gain 09
	public void onChangeEQ09_Again (float v) {

		PlayerPrefs.SetFloat ("eq9_gain", v);

		SetSliderTxtValue(Slider_EQAg[9], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 9);
		} 
	}
	public void onInputChangeEQ09_Again () {
		string tt = Slider_EQAg[9].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[9], value);

			onChangeEQ09_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[9], Slider_EQAg[9].GetComponent<Slider>().value);
		}
	}
	// eq gain 10
	public void onChangeEQ10_Again (float v) {

		PlayerPrefs.SetFloat ("eq10_gain", v);

		SetSliderTxtValue(Slider_EQAg[10], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			// Band 10, same pattern as band 0.
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 10);
		} 
	}
	public void onInputChangeEQ10_Again () {
		string tt = Slider_EQAg[10].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[10], value);

			onChangeEQ10_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[10], Slider_EQAg[10].GetComponent<Slider>().value);
		}
	}
	// eq gain 11
	public void onChangeEQ11_Again (float v) {

		PlayerPrefs.SetFloat ("eq11_gain", v);

		SetSliderTxtValue(Slider_EQAg[11], v);

		// Left
		if (Application.platform == RuntimePlatform.Android) {
			// Band 11, the last of the twelve.
			m_plugInAudio.musicSoul3D_onChangeEQ_gain (v, 11);
		} 
	}
	public void onInputChangeEQ11_Again () {
		string tt = Slider_EQAg[11].transform.Find(string.Format("Input")).GetComponent<InputField>().text;
		float value;
		if( !float.TryParse( tt, out value ) ) { value = float.NaN; }

		if( value >= -12.0F && value <= 12.0F )
		{
			SetSliderValue(Slider_EQAg[11], value);

			onChangeEQ11_Again(value);

		}else {
			SetSliderValue(Slider_EQAg[11], Slider_EQAg[11].GetComponent<Slider>().value);
		}
	}

	/// <summary>
	/// Shows Flat (row 10, all zeros) on the sliders and zeros the native bands. The eqN_gain keys
	/// and EQ_Text are left unchanged, so Init restores the earlier gains on the next start.
	/// </summary>
	public void initialize_EQgain () {
		EQ_mode = 10;
		SetSliderEQAgainValue();

		if (Application.platform == RuntimePlatform.Android) {
			for (int m = 0; m < 12; m++) {
				m_plugInAudio.musicSoul3D_onChangeEQ_gain (0.0F, m);
			}
		} 
	}

	/// <summary>
	/// The native side resets itself; the managed path copies effectMode's P_BM row into m_soul3D
	/// and Param3D. The sliders then show Param3D, which on Android is not read back from the
	/// native reset.
	/// </summary>
	public void initialize_BassMixer () {
		// Call BassMixer

		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_initialize_BassMixer ();
		} else 
		{
			BassMixerAllSet (effectMode);
		}

		SetSliderBassMixerValue();
	}

	/// <summary>
	/// Managed path copies effectMode's feedback row into Ref_gain.
	/// </summary>
	public void initialize_Refector_gain () {
		// The fallback exists only off Android, as in initialize_BassMixer.
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_initialize_Reflector_gain ();
		} else {
			RefGainAllSet(effectMode, P_allpass2_feedback);
		}
	}

	/// <summary>
	/// Managed path takes only the delay row [effectMode, 0, 0].
	/// </summary>
	public void initialize_Refector_time () {
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_initialize_Reflector_time ();
		} else {
			RefDelayAllSet(effectMode, 0, P_allpD);
		}
	}

	/// <summary>
	/// Managed path copies effectMode's P_allAg row into Ref_Again.
	/// </summary>
	public void initialize_Refector_Again () {
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_initialize_Reflector_Again ();
		} else {
			RefAGainAllSet(effectMode, P_allAg);
		}
	}

	/// <summary>
	/// Passes the sample buffer and flag to the managed effect off Android; on Android this method
	/// does nothing.
	/// </summary>
	public void SoulMateEffectSetereo (float[] data, bool mode)
	{
		if (Application.platform != RuntimePlatform.Android) {
				m_soul3D.SoulMateEffectSetereo (data, mode);
		}
	}

	/// <summary>
	/// Resets whichever backend the platform uses; off Android it requires Init to have run.
	/// </summary>
	public void SoulMate_Status_Init () {
		if (Application.platform == RuntimePlatform.Android) {
			m_plugInAudio.musicSoul3D_Status_Init ();
		}  
		else { 
			m_soul3D.SoulMate_Status_Init ();
		}
	}

	// GUI
	private void SetSliderValue(GameObject SliderObj, float value) { 
		// A null slider still reaches SetSliderTxtValue, which does its own null check.
		if ( SliderObj != null )
		{
			SliderObj.GetComponent<Slider>().value = value;
		}
		SetSliderTxtValue(SliderObj, value);
	}

	// GUI
	public void Buttons_alpha_set (int m)
	{
		Color color;
		// a1 marks the selected mode button and a2 dims the others.
		float a1 = 0.80F, a2 = 0.15F;
		if( kernelEP_Button_Obj != null )
		{
			// Each button needs a child named "Mode" with an Image; only its alpha changes, so the
			// color stays.
			color = kernelEP_Button_Obj.transform.FindChild( "Mode" ).GetComponent<Image>().color;
			color.a = m==0? a1 : a2;
			kernelEP_Button_Obj.transform.FindChild( "Mode" ).GetComponent<Image>().color = color;
		}
		if( OpenEP_Button_Obj != null )
		{
			color = OpenEP_Button_Obj.transform.FindChild( "Mode" ).GetComponent<Image>().color;
			color.a = m==1? a1 : a2;
			OpenEP_Button_Obj.transform.FindChild( "Mode" ).GetComponent<Image>().color = color;
		}
		if( Headphone_Button_Obj != null )
		{
			color = Headphone_Button_Obj.transform.FindChild( "Mode" ).GetComponent<Image>().color;
			color.a = m==2? a1 : a2;
			Headphone_Button_Obj.transform.FindChild( "Mode" ).GetComponent<Image>().color = color;
		}
	}

	// base 3d effect mode
	public void BaseEffectMode_Set(int mode)
	{
		// Callers must pass 0-2, because effectMode indexes the three rows of P_BM and the other
		// tables.
		effectMode = mode;

		PlayerPrefs.SetInt ("base_mode", effectMode);  

		Buttons_alpha_set (effectMode);

		// Android selects the native type for the mode and takes P_BM defaults into Param3D. The
		// managed path's four setters load the tables, and BassMixerAllSet fills Param3D.
		if (Application.platform == RuntimePlatform.Android) {

			if (effectMode == 0) {
				m_plugInAudio.musicSoul3D_KernelType_Earphone_Set ();
			} else if (effectMode == 1) {
				m_plugInAudio.musicSoul3D_OpenType_Earphone_Set ();
			} else {
				m_plugInAudio.musicSoul3D_Headphone_Set ();
			}

			for (int i = 0; i < 10; i++) { 
				Param3D [i] = P_BM [effectMode, i]; 
			}

		} 
		else { 

			BassMixerAllSet (effectMode);
			RefGainAllSet (effectMode, P_allpass2_feedback);
			RefDelayAllSet (effectMode, 0, P_allpD);
			RefAGainAllSet (effectMode, P_allAg);
		}

		// Load saved 3dsl value
		string[] nameArray = new string[]{	
			"bass_gain","comp_gain","reforg_gain","amp_gain",
			"refmix_gain","refflt_gain",	"spatial_gain",
			"softm_gain","softr_gain",	"dream_gain"
		};

		// Saved keys override the defaults, and missing keys are written with the defaults. After
		// the first call every key exists, so later mode switches keep the stored levels instead
		// of the new mode's P_BM row.
		for ( int m = 0; m < 10; m++ ) {
			if( PlayerPrefs.HasKey( nameArray[m]) ) {
				Param3D[m] = PlayerPrefs.GetFloat(nameArray[m]); 
			} else {
				PlayerPrefs.SetFloat(nameArray[m], Param3D[m]);
			}
		}

		// Pushes the final ten levels so the audio matches Param3D and the sliders.
		if (Application.platform == RuntimePlatform.Android) { 
			for ( int m = 0; m < 10; m++ ) { 
				m_plugInAudio.musicSoul3D_onChangeBassMix_gain (Param3D[m], m); 
			} 
		} else 
		{
			m_soul3D.BASS_gain = Param3D[0];
			m_soul3D.Comp_gain = Param3D[1];
			m_soul3D.RefOrg_gain = Param3D[2];
			m_soul3D.RefAdd_gain = Param3D[3];
			m_soul3D.Amp_gain = Param3D[3];
			m_soul3D.RefMix_gain = Param3D[4];
			m_soul3D.RefFlt_gain = Param3D[5];
			m_soul3D.Spatial_gain = Param3D[6];
			m_soul3D.SoftM_gain = Param3D[7];
			m_soul3D.SoftR_gain = Param3D[8];
			m_soul3D.Dream_gain = Param3D[9];
		}

		SetSliderBassMixerValue();
	}


	public void SpeakerModeToggle_Set () {
		bool new_mode = false;
		// A non-null native player takes priority. Otherwise m_soul3D must already exist.
		if ( m_plugInAudio != null ) {
			// Reads the native flag and writes back its inverse.
			new_mode = m_plugInAudio.musicSoul3D_SpeakerGet ();
			new_mode = !new_mode;
			m_plugInAudio.musicSoul3D_SpeakerSet ( new_mode );
		}
		else {
			new_mode = m_soul3D.isSpeaker;
			new_mode = !new_mode;
			m_soul3D.isSpeaker = new_mode;
		} 

		float a;
		// 0.5 alpha marks the speaker as on, 0.15 as off.
		if( new_mode )     { a = 0.5F; }
		else { a = 0.15F; }
		if( Speaker_Button_Obj != null )
		{
			Color color = Speaker_Button_Obj.GetComponent<Image>().color;
			color.a = a;
			Speaker_Button_Obj.GetComponent<Image>().color = color;
		}
	}

	// GUI
	private void SetSliderBassMixerValue()
	{
		// Slider_Amp and Slider_RefAdd both follow index 3.
		SetSliderValue(Slider_Bass, Param3D[0]);
		SetSliderValue(Slider_Comp, Param3D[1]);
		SetSliderValue(Slider_RefOrg, Param3D[2]);
		SetSliderValue(Slider_RefAdd, Param3D[3]);
		SetSliderValue(Slider_RefMix, Param3D[4]);
		SetSliderValue(Slider_RefFlt, Param3D[5]);
		SetSliderValue(Slider_Spatial, Param3D[6]);
		SetSliderValue(Slider_SoftM, Param3D[7]);
		SetSliderValue(Slider_SoftR, Param3D[8]);
		SetSliderValue(Slider_Dream, Param3D[9]);
		SetSliderValue(Slider_Amp, Param3D[3]);
	}
	// GUI
	private void SetSliderEQAgainValue()
	{
		// Requires twelve entries in Slider_EQAg and EQ_mode within 0-11.
		for (int i = 0; i < 12; i++) { 
			SetSliderValue(Slider_EQAg[i], eq_M[EQ_mode,i]); 
		}
	}

	// 3d effect mode all set
	private void BassMixerAllSet(int m) {
		// effect mode setting
		m_soul3D.BASS_gain = P_BM[m,0];
		m_soul3D.Comp_gain = P_BM[m,1];
		m_soul3D.RefOrg_gain = P_BM[m,2];
		m_soul3D.RefAdd_gain = P_BM[m,3];
		m_soul3D.RefMix_gain = P_BM[m,4];
		m_soul3D.RefFlt_gain = P_BM[m,5];
		m_soul3D.Spatial_gain = P_BM[m,6];
		m_soul3D.SoftM_gain = P_BM[m,7];
		m_soul3D.SoftR_gain = P_BM[m,8];
		m_soul3D.Dream_gain = P_BM[m,9];
		// Amp takes column 3, the same as RefAdd.
		m_soul3D.Amp_gain = P_BM[m,3];

		// Param3D follows the mode defaults so the sliders and later slot saves see them.
		for (int i = 0; i < 10; i++) { 
			Param3D[i] = P_BM[m,i]; 
		}
	}

	// 3d effect mode all set
	private void RefGainAllSet(int m, float[,] allpass_feedback) {
		// effect mode setting
		for (int i = 0; i < 10; i++) { 
			// Copies effectMode's row of ten values, in column order.
			m_soul3D.Ref_gain[i] = allpass_feedback[m,i]; 
		}
	}

	// 3d effect mode all set
	private void RefDelayAllSet(int m, int n, int[,,,] allpDelay) {
		// effect mode setting
		for (int i = 0; i < 10; i++) { 
			// n picks the second table index; the third index is fixed at 0.
			m_soul3D.Ref_delay[i] = allpDelay[m,n,0,i]; 
		}
	}

	// 3d effect mode all set
	private void RefAGainAllSet(int m, float[,] allpGain) {
		// effect mode setting
		for (int i = 0; i < 10; i++) { 
			// Copies the ten gains for mode m.
			m_soul3D.Ref_Again[i] = allpGain[m,i]; 
		}
	}

	/// <summary>
	/// The null check lets this run on Android, where m_soul3D is never created.
	/// </summary>
	public void fcount_zero () {
		if ( m_soul3D != null )
		{
			m_soul3D.fcount_zero ();
		}
	}
}
