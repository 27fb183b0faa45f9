/*
 * Shows interstitial ads at a set rate and keeps an ad-free deadline, stored as a date string in
 * PlayerPrefs under music_date. show_AdmobInterstitial counts calls only while that deadline has
 * passed, and once the count reaches showFreqNum it loads an interstitial and polls until the ad
 * can be shown. showStopAdText maps the time left before the deadline to a level from 0 to 5 with
 * a colour and text, and it schedules itself again through adShow about once a second.
 * Update_DateTimeForStopAd moves the deadline further ahead by a step that depends on how much
 * time is left. Start must run with isActive true before any ad is loaded, because the
 * interstitial and the request are created only there.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdMobMoney : MonoBehaviour
{
    /// <summary>
    /// The same ad unit id is given to both the interstitial and the banner view.
    /// </summary>
    string banner_id = "YOUR_ADMOB_AD_UNIT_ID";
    BannerView bannerView;
    InterstitialAd interstitial;
    AdRequest request;

    /// <summary>
    /// Counts qualifying calls since the last ad load and is reset to 0 when it reaches
    /// showFreqNum.
    /// </summary>
    private int count;
    /// <summary>
    /// With 4, calls one to four raise count to 4, the fifth call loads an ad, and count becomes 1.
    /// After that, every fourth qualifying call loads an ad: the ninth, the thirteenth and so on.
    /// </summary>
    public int showFreqNum = 4;
    public bool isActive;
    private float s_time;
    public float ad_min = 10.0f;
    /// <summary>
    /// Set through set_ActiveAdmob. When false, calls are still counted and count is still reset,
    /// but no ad is loaded.
    /// </summary>
    private bool activeAdmob = true;
    public MusicMgr_Android m_plugInAudio;

    //message
    public GameObject messageObj;
    public Text text_message;

    public Image Ad_background;
    public Image Ad_fillarea;
    public Slider Ad_slider;
    public Text text_value;
    public Text text_stopAd;


    /// <summary>
    /// PlayerPrefs key for the ad-free deadline, saved as yyyy/MM/dd HH:mm:ss. A time at or before
    /// now means ads may be shown.
    /// </summary>
    private string key = "music_date";

    // Use this for initialization
    void Start()
    {
        #region Initialize Admob
        // The interstitial and the request exist only when isActive is true.
        // show_AdmobInterstitial checks isActive before it touches them.
        if (isActive)
        {
            interstitial = new InterstitialAd(banner_id);
            bannerView = new BannerView(banner_id, AdSize.Banner, AdPosition.Bottom);
            request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();

            activeAdmob = true;
        }
        #endregion
        // Starts the refresh loop for the ad-stop display. The first update comes after one
        // second.
        StartCoroutine(adShow());
    }


    /// <summary>
    /// Works with showStopAdText as a loop: wait one second, refresh, and showStopAdText starts a
    /// new adShow at its end. The display keeps refreshing for as long as the object runs
    /// coroutines.
    /// </summary>
    private IEnumerator adShow()
    {
        yield return new WaitForSeconds(1f);
        showStopAdText();
    }

    public void set_ActiveAdmob(bool active)
    {
        activeAdmob = active;
    }


    public void show_AdmobInterstitial()
    {
        System.DateTime tmp;
        string tmpStr;

        // The first time it runs, this stores now as the deadline, so ads are allowed straight
        // away.
        if (!PlayerPrefs.HasKey(key))
        {
            tmp = System.DateTime.Now;
            tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
            PlayerPrefs.SetString(key, tmpStr);
        }
        else
        {
            tmpStr = PlayerPrefs.GetString(key, "1950/01/01 00:00:00");
            tmp = System.DateTime.Parse(tmpStr);
        }

        // Calls made during an ad-free period are not counted, and count keeps its value until the
        // deadline passes.
        if (isActive && System.DateTime.Compare(tmp, System.DateTime.Now) <= 0)
        {

            if (count >= showFreqNum)
            {
                count = 0;

                if (activeAdmob)
                {
                    interstitial.LoadAd(request);
                    s_time = Time.time;
                    // One poll at a time, however often a load is asked for.
                    StopCoroutine("adI");
                    StartCoroutine("adI");
                }
            }
            count++;
        }
        s_time = Time.time;
    }

    /// <summary>
    /// Polls every 0.1 seconds until the interstitial reports that it has loaded, then shows it.
    /// Only one poll runs at a time, because show_AdmobInterstitial stops any earlier one before
    /// starting this.
    /// </summary>
    private IEnumerator adI()
    {
        while (!interstitial.IsLoaded())
        {
            yield return new WaitForSeconds(0.1f);
        }
        interstitial.Show();
    }

    public void showStopAdText()
    {
        System.DateTime tmp;
        string tmpStr;

        if (!PlayerPrefs.HasKey(key))
        {
            tmp = System.DateTime.Now;
            tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
            PlayerPrefs.SetString(key, tmpStr);
        }
        else
        {
            tmpStr = PlayerPrefs.GetString(key, "1950/01/01 00:00:00");
            // A stored value that cannot be parsed is replaced by now, which ends any ad-free
            // period.
            try
            {
                tmp = System.DateTime.Parse(tmpStr);
            }
            catch
            {
                tmp = System.DateTime.Now;
                tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
                PlayerPrefs.SetString(key, tmpStr);
            }
        }

        // Positive when the deadline is still ahead. For example, a deadline 45 minutes away has
        // TotalMinutes 45, which is above 30, and TotalHours 0.75, which is at most 2, so it gives
        // level 3.
        System.TimeSpan tp = tmp - System.DateTime.Now;
        int tmpColor = 0;
        // Red is the default, and it matches level 0.
        Ad_fillarea.color = new Color(1, 0, 0, 1);

        if (tp.TotalMinutes <= 0)
        {
            tmpColor = 0;
            Ad_fillarea.color = new Color(1f, 0f, 0f, 1f);
        }
        else if (tp.TotalMinutes <= 10)
        {
            tmpColor = 1;
            Ad_fillarea.color = new Color(0.5f, 0.25f, 0f, 1f);
        }
        else if (tp.TotalMinutes <= 30)
        {
            tmpColor = 2;
            Ad_fillarea.color = new Color(0.25f, 0.25f, 0.5f, 1f);
        }
        else if (tp.TotalHours <= 2)
        {
            tmpColor = 3;
            Ad_fillarea.color = new Color(0.25f, 0.5f, 0.25f, 1f);
        }
        else if (tp.TotalHours <= 6)
        {
            tmpColor = 4;
            Ad_fillarea.color = new Color(0.25f, 0.7f, 0.0f, 1f);
        }
        else if (tp.TotalHours > 6)
        {
            tmpColor = 5;
            Ad_fillarea.color = new Color(0.5f, 1f, 0.5f, 1f);
        }

        Ad_slider.value = tmpColor;
        text_value.text = "level " + tmpColor;
        // A deadline that has passed shows 0 hours rather than a negative number.
        if (tp.TotalHours > 0)
        {
            text_stopAd.text = "Ad. stop time : " + tp.TotalHours.ToString("F2") + " hours.";

        }
        else
        {
            text_stopAd.text = "Ad. stop time : 0 hours.";
        }

        // Date 초기화
        if (tp.TotalHours > 24)
        {
            // A deadline more than 24 hours ahead is reset to now, which drops the display to
            // level 0 on the next refresh.
            tmp = System.DateTime.Now;
            tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
            PlayerPrefs.SetString(key, tmpStr);
        }

        // Restarts the one-second wait, which keeps the loop with adShow going.
        StartCoroutine(adShow());
    }

    /**********************************************
     * 화면 메시지 조건에 따른 표시
     **********************************************/
    public void DelayedMessageHidden()
    {
        // Shows a language-dependent message and hides it after one second through QuitProcess.
        if(Application.systemLanguage == SystemLanguage.Korean)
        {
            text_message.text = "인터넷 접속후 앱 재실행 하십시오.";
        }
        else
        {
            text_message.text = "After internet connection, rerun app.";
        }

        messageObj.SetActive(true);
        StartCoroutine(QuitProcess());
    }

    /**********************************************
    * 잠시 후 메시지 숨기기
    **********************************************/
    private IEnumerator QuitProcess()
    {

        yield return new WaitForSeconds(1.0f);
        messageObj.SetActive(false);
    }


    public void Update_DateTimeForStopAd()
    {
        Debug.Log("DSM : admob 1");
        // No extension is given, and the message is shown instead, when there is no internet or
        // the rewardedVideo placement is not ready.
        if( ! m_plugInAudio.isInternet() || ! Advertisement.IsReady("rewardedVideo"))
        {
            DelayedMessageHidden();
            return;
        }


        Debug.Log("DSM : admob 2");
        System.DateTime tmp;
        string tmpStr;

        if (!PlayerPrefs.HasKey(key))
        {
            tmp = System.DateTime.Now;
            tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
            PlayerPrefs.SetString(key, tmpStr);
        }
        else
        {
            tmpStr = PlayerPrefs.GetString(key, "1950/01/01 00:00:00");
            try
            {
                tmp = System.DateTime.Parse(tmpStr);
            }
            catch
            {
                tmp = System.DateTime.Now;
                tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
                PlayerPrefs.SetString(key, tmpStr);
            }
        }

        // A deadline that has already passed is moved up to now, so the extension counts from the
        // present and not from an old time.
        if(System.DateTime.Compare(tmp, System.DateTime.Now) >= 0)
        {

        }
        else
        {
            // 만약 시작전이라면 시작을 리셋한다.
            tmp = System.DateTime.Now;
        }

        // The step depends on the time left. For 0 minutes left it adds 10 minutes. For 5 minutes
        // left it adds 20, giving 25. For 20 minutes left it adds 1.5 hours. For 1 hour left it
        // adds 4 hours, giving 5. For 5 hours left it adds 6, giving 11. Above 6 hours the
        // deadline becomes now plus 12 hours, so repeated extensions stop growing at about 12
        // hours.
        System.TimeSpan tp = tmp - System.DateTime.Now;
        if (tp.TotalMinutes <= 0)
        {
            tmp = tmp.AddMinutes(10.0);
        }
        else if (tp.TotalMinutes <= 10)
        {
            tmp = tmp.AddMinutes(20.0);
        }
        else if (tp.TotalMinutes <= 30)
        {
            tmp = tmp.AddHours(1.5);
        }
        else if (tp.TotalHours <= 2)
        {
            tmp = tmp.AddHours(4.0);
        }
        else if (tp.TotalHours <= 6)
        {
            tmp = tmp.AddHours(6.0);
        }
        else
        {
            tmp = System.DateTime.Now.AddHours(12.0);
        }

        // Saved in the same format that the three readers parse.
        tmpStr = tmp.ToString("yyyy/MM/dd HH:mm:ss");
        PlayerPrefs.SetString(key, tmpStr);
        Debug.Log("DSM : admob 3");
    }
}
