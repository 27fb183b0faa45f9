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
        WWW www = new WWW(url);
        yield return www;
        AudioClip clip = www.GetAudioClip(false, false);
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
