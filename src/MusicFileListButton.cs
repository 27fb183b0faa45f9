/*
 * One row of a music, folder or stream list, holding one VerticalScrollView.MusicFile in MF. Init
 * must run after the public GameObject fields are set: it resolves FileFindAllMusic and
 * bl_AudioPlayer from them and draws the list marks. MF.ListAdd decides the kind of row: "Dir",
 * "Up" and ">>" act as folders, "Add" and "List>>" are file rows and "SCloud" is a sound-service
 * row. onButtonClick uses it to navigate folders, toggle selection in list mode, or open the
 * shared bl_SubMenu in mode 0, 2 or 3. FindChild relies on the child names of the MusicRow
 * template.
 */
using UnityEngine;
using UnityEngine.UI;

/**********************************************************
 * 음악파일 리스트의 한 줄, VerticalScrollView.SetItem 이 채운다
 **********************************************************/
public class MusicFileListButton : MonoBehaviour
{
    /// <summary>
    /// Null for a spare row past the end of the list.
    /// </summary>
    public VerticalScrollView.MusicFile MF;
    public GameObject m_AudioPlayerObj;
    public GameObject titleObject;
    public GameObject messageObject;
    public GameObject playListScroll;
    public GameObject m_FileFindObj;

    private FileFindAllMusic m_FileFind;
    private bl_AudioPlayer m_APlayer;

    public void Init()
    {
        m_FileFind = m_FileFindObj.GetComponent<FileFindAllMusic>();
        m_APlayer = m_AudioPlayerObj.GetComponent<bl_AudioPlayer>();
        showListMark();
    }

    // 음악파일 줄인지 (폴더, 상위폴더, 카테고리, 사운드 서비스 줄이 아닌)
    private bool isFileRow()
    {
        // Only "Add" and "List>>" rows are file rows.
        return MF.ListAdd == "Add" || MF.ListAdd == "List>>";
    }

    // 가운데 아이콘: 폴더, 상위폴더, 카테고리 줄은 폴더 아이콘, 그 외는 기본 아이콘
    public void SetMidButton()
    {
        bool isDir = MF.ListAdd == "Dir" || MF.ListAdd == "Up" || MF.ListAdd == ">>";
        transform.FindChild("ImgIconDir").gameObject.SetActive(isDir);
        transform.FindChild("ImgIconAF").gameObject.SetActive(!isDir);
    }

    public void setAlbumShape(int shape)
    {
        // Shape 0 enables both the mask and its image. Any other value disables them, so ImgIcon
        // is drawn unclipped.
        transform.FindChild("Mask").GetComponent<Mask>().enabled = shape == 0;
        transform.FindChild("Mask").GetComponent<Image>().enabled = shape == 0;
    }

    // 리스트 모드에서는 Add / List>> 표시와 선택 표시를 보여준다
    public void showListMark()
    {
        // 리스트 끝을 넘은 여분의 줄은 아직 채워지지 않았다
        if (MF == null)
        {
            return;
        }
        // List mode only applies to file rows. ListAdd shows for every non-file row, and for file
        // rows only in list mode. A "Dir" row therefore shows ListAdd and hides Select.
        bool listMode = m_FileFind.GetlistMode() && isFileRow();
        transform.FindChild("ListAdd").gameObject.SetActive(!isFileRow() || listMode);
        Text select = transform.FindChild("Select").GetComponent<Text>();
        select.gameObject.SetActive(listMode);
        select.text = MF.selected ? "[v]" : "[ ]";
    }

    public void set_favorite(bool favorite)
    {
        MF.favorite = favorite;
        // Alpha 0 hides the star, and Show also skips a text with alpha 0.
        transform.FindChild("Favorite").GetComponent<Text>().color = new Color(1, 1, 1, favorite ? 1 : 0);
    }

    public void SelfPlayButton()
    {
        // An empty title falls back to the row's Text.
        m_APlayer.PlayMusic(MF.Directory, MF.title == string.Empty ? MF.Text : MF.title, string.Empty, true);
    }

    public void SCloudPlay()
    {
        // The stream address comes from the plugin using the row's id.
        m_APlayer.PlayMusic(m_FileFind.m_plugInAudio.soundcloud_get_stream_uri(MF.id), MF.title, string.Empty, false);
    }

    public void URLPlay()
    {
        m_APlayer.PlayMusic(MF.Directory, MF.Text, string.Empty, false);
    }

    // 줄을 눌렀을 때
    public void onButtonClick()
    {
        VerticalScrollView list = GetComponentInParent<VerticalScrollView>();
        // "Dir" in the folder list (mode 4) opens that folder; elsewhere it moves to the
        // subfolder.
        if (MF.ListAdd == "Dir")
        {
            // 폴더 목록(모드 4)에서는 그 폴더를 열고, 폴더 안에서는 하위 폴더로 이동
            if (m_FileFind.GetSubCategoryMode() == 4)
            {
                m_FileFind.ShowSubMusicFiles(MF.Directory);
            }
            else
            {
                m_FileFind.FolderGoDirectory(MF.Directory);
            }
        }
        else if (MF.ListAdd == "Up")
        {
            // 폴더 목록(모드 4)에서 연 목록의 "../" 는 상위 폴더로, 카테고리의 "../" 는 카테고리 목록으로
            if (m_FileFind.GetSubCategoryModeSave() == 4)
            {
                m_FileFind.FolderUpDirectory();
            }
            else
            {
                m_FileFind.SetSubCategoryMode(m_FileFind.GetSubCategoryModeSave());
                m_FileFind.AppySavedLocalPos();
                m_FileFind.SubCategoryMusicFile();
            }
        }
        else if (MF.ListAdd == ">>")
        {
            m_FileFind.ShowSubMusicFiles(MF.Text);
        }
        else if (m_FileFind.GetlistMode() && list.gameObject == m_FileFind.fileListScroll)
        {
            MF.selected = !MF.selected;
            showListMark();
        }
        else
        {
            // Searched from the root with includeInactive true, because the sub menu is hidden
            // until this point.
            bl_SubMenu subMenu = m_FileFindObj.transform.root.GetComponentInChildren<bl_SubMenu>(true);
            subMenu.m_musicfilelist = this;
            if (MF.ListAdd == "SCloud")
            {
                subMenu.m_menuMode = 2;
            }
            else if (list.gameObject == m_FileFind.radioListScroll)
            {
                subMenu.m_menuMode = 3;
            }
            else
            {
                subMenu.m_menuMode = 0;
            }
            subMenu.gameObject.SetActive(true);
            subMenu.EnableSubMenu();
        }
    }
}
