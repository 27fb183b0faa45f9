using System.IO;
using UnityEngine;
using UnityEngine.UI;

/**********************************************************
 * 플레이 리스트의 한 줄, VerticalScrollViewPlayList.SetItem 이 채운다
 **********************************************************/
public class bl_ClipInfo : MonoBehaviour
{
    public VerticalScrollViewPlayList.MusicPlayList MP;

    private T Find<T>()
    {
        // Searches the whole hierarchy under the root, including inactive objects, and takes the
        // first match.
        return transform.root.GetComponentInChildren<T>(true);
    }

    // 번호, 이름, 길이 표시. attribute 가 "musiclist" 이면 플레이 리스트 파일
    public void GetInfo(string dir, int ID, string attribute)
    {
        transform.FindChild("Num").GetComponent<Text>().text = ID.ToString();
        if (attribute == "musiclist")
        {
            transform.FindChild("Name").GetComponent<Text>().text = dir;
            transform.FindChild("Time").GetComponent<Text>().text = string.Empty;
        }
        else
        {
            long ms;
            long.TryParse(MP.duration, out ms);
            transform.FindChild("Name").GetComponent<Text>().text = Path.GetFileNameWithoutExtension(dir);
            // The duration is in milliseconds and is shown as minutes:seconds, with the seconds
            // padded to two digits, so 185000 shows as 3:05. A duration that does not parse leaves
            // ms at 0 and shows 0:00.
            transform.FindChild("Time").GetComponent<Text>().text = (ms / 60000) + ":" + (ms / 1000 % 60).ToString("D2");
        }
        showListMark();
    }

    // 편집 모드에서 선택 표시
    public void showListMark()
    {
        // Without MP there is no selection to show, so the mark is left as it is.
        if (MP == null)
        {
            return;
        }
        Text mark = transform.FindChild("Mark").GetComponent<Text>();
        mark.gameObject.SetActive(Find<FileFindAllMusic>().GetlistModePlayList());
        mark.text = MP.selected ? "[v]" : "[ ]";
    }

    public void PlayClip()
    {
        Find<bl_AudioPlayer>().PlayMusic(MP.dir, Path.GetFileNameWithoutExtension(MP.dir), MP.ID.ToString(), true);
    }

    // 줄을 눌렀을 때
    public void onButtonClick()
    {
        FileFindAllMusic fileFind = Find<FileFindAllMusic>();
        if (fileFind.GetlistOpenModePlayList())
        {
            // 불러오기 모드: 고른 리스트를 현재 리스트로 읽는다
            if (MP.attribute == "musiclist")
            {
                fileFind.setPlayListName(MP.dir);
                Find<BottomButtonAudio>().ResetListMode();
                fileFind.BasicMusicPlayListPreSearch();
            }
        }
        else if (fileFind.GetlistModePlayList())
        {
            MP.selected = !MP.selected;
            showListMark();
        }
        else
        {
            bl_SubMenu subMenu = Find<bl_SubMenu>();
            // These fields are set before SetActive because Unity runs the menu's OnEnable during
            // that call.
            subMenu.m_clipinfo = this;
            subMenu.m_menuMode = 1;
            subMenu.gameObject.SetActive(true);
            subMenu.EnableSubMenu();
        }
    }
}
