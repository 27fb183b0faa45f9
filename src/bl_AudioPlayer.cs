using System.Collections;
using System.IO;
using UnityEngine;

/**********************************************************
 * 음악 재생: AudioSource 로 재생하고, 소리는 bl_AudioEffect 를 거친다
 **********************************************************/
[RequireComponent(typeof(AudioSource))]
public class bl_AudioPlayer : MonoBehaviour
{
    public FileFindAllMusic m_FileFind;
    public AdMobMoney m_Admob;
    public bl_ScrollTitle m_blTitle;
    public bool is3DEffect = true;      // 3D 효과 켜기/끄기

    private AudioSource m_Source;
    private bl_AudioEffect m_Effect;
    private WWW m_WWW;

    void Start()
    {
        m_Source = GetComponent<AudioSource>();
        m_Effect = GetComponent<bl_AudioEffect>();
        m_Effect.Init();
    }

    // 로컬 파일, 플레이 리스트 항목, 스트림 주소를 재생한다
    public void PlayMusic(string url, string Name, string Num, bool isLocal)
    {
        if (isLocal && !File.Exists(url))
        {
            Debug.Log("Unity : The file does not exist: " + url);
            return;
        }
        StopAllCoroutines();
        StartCoroutine(PlayMusic_Co(url, Name, Num, isLocal));
    }

    IEnumerator PlayMusic_Co(string url, string Name, string Num, bool isLocal)
    {
        // 이전 곡의 다운로드(끝나지 않는 스트림일 수 있다)는 멈춘다
        if (m_WWW != null) m_WWW.Dispose();
        WWW www = m_WWW = new WWW(url);
        AudioClip clip;
        if (isLocal)
        {
            yield return www;
            clip = www.GetAudioClip(false, false);
        }
        else
        {
            // 스트림 주소는 끝나지 않을 수 있으므로 스트림 클립으로 받아, 재생할 수 있게 되면 시작한다
            clip = www.GetAudioClip(false, true);
            while (!clip.isReadyToPlay && www.error == null) yield return null;
            if (!clip.isReadyToPlay) clip = null;
        }
        if (clip == null)
        {
            Debug.Log("Unity : Can't play " + url + " : " + www.error);
            yield break;
        }

        // 새 곡은 효과 상태를 초기화하고 시작한다
        m_Source.Stop();
        m_Source.clip = clip;
        m_Effect.SoulMate_Status_Init();
        m_Effect.fcount_zero();
        m_Source.Play();

        if (isLocal)
        {
            m_FileFind.AddRecentMusicList(url);
        }
        m_Admob.show_AdmobInterstitial();
        m_blTitle.CrossMusicName(Name, Num);
    }

    void OnAudioFilterRead(float[] data, int channels)
    {
        m_Effect.SoulMateEffectSetereo(data, is3DEffect);
    }
}
