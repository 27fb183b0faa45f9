/*
 * Drives the four bottom buttons of the music file screen through the two modes held in
 * buttonMode. In mode 0 the buttons offer a music search and a switch into list selection. In mode
 * 1 they offer select all, clear all, add to list and cancel. SetButtonMode_0 and SetButtonMode_1
 * set m_FileFind's list mode, redraw the marks and relabel the buttons in the system language. The
 * click handlers branch on buttonMode, so every mode change assigns buttonMode and then calls the
 * matching setter. Selection is kept in the selected flag of each entry in
 * m_VerticalSView.testList, and entries are compared with m_VerticalSViewPlayList by directory.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


/**********************************************************
 * 음악파일 화면 바닥의 Button 설정
 **********************************************************/
public class BottomButton : MonoBehaviour
{
    public MusicMgr_Android m_PlugInAudio;
    public FileFindAllMusic m_FileFind;             //음악 파일 
    public VerticalScrollView m_VerticalSView;      //음악파일 화면
    public VerticalScrollViewPlayList m_VerticalSViewPlayList;      // play list 파일 탐색창

    public GameObject SearchYN;
    public Text  SearchText;
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public GameObject button4;
    public Image img_button3;
    public Image img_button4;

    public GameObject messageObj;
    public Text text_message;

    /// <summary>
    /// 0 means browse and search, and 1 means choosing files to add. These are the only two values
    /// this class assigns.
    /// </summary>
    private int buttonMode = 0;


    /**********************************************************
    * 음악파일 화면 모드0에서의 Button의 모습, 전체탐색과 전체리스트보여줌
    **********************************************************/
    public void SetButtonMode_0()
    {
        // Every button reference is checked for null, but img_button3 and img_button4 are used
        // unchecked. They must be assigned whenever button3 or button4 is.
        if (m_FileFind != null)
        {
            m_FileFind.SetlistMode(false);
            m_FileFind.ShowListMark();
        }

        if (button1 != null)
        {
            button1.SetActive(false);
        }
        if (button2 != null)
        {
            button2.SetActive(false);
        }
        if (button3 != null)
        {
            button3.SetActive(true);
            // The icons on buttons 3 and 4 show only in mode 0, and SetButtonMode_1 hides them.
            img_button3.gameObject.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                // FindChild requires each button to have a child named Text that carries a Text
                // component.
                button3.transform.FindChild("Text").GetComponent<Text>().text = "음악검색";
            }
            else
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "Search Music";
            }
        }
        if (button4 != null)
        {
            button4.SetActive(true);
            img_button4.gameObject.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button4.transform.FindChild("Text").GetComponent<Text>().text = "리스트";
            }
            else
            {
                button4.transform.FindChild("Text").GetComponent<Text>().text = "List";
            }
        }
    }


    /**********************************************************
    * 음악파일 화면 버튼모드1에서의 Button의 모습, 음악파일선택할수 있다
    **********************************************************/
    public void SetButtonMode_1()
    {
        if (m_FileFind != null)
        {
            m_FileFind.SetlistMode(true);
            m_FileFind.ShowListMark();
        }
        if (button1 != null)
        {
            button1.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button1.transform.FindChild("Text").GetComponent<Text>().text = "모두선택";
            }
            else
            {
                button1.transform.FindChild("Text").GetComponent<Text>().text = "Select all";
            }
        }
        if (button2 != null)
        {
            button2.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button2.transform.FindChild("Text").GetComponent<Text>().text = "모두해제";
            }
            else
            {
                button2.transform.FindChild("Text").GetComponent<Text>().text = "Clear all";
            }
        }
        if (button3 != null)
        {
            button3.SetActive(true);
            img_button3.gameObject.SetActive(false);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "리스트추가";
            }
            else
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "Add List";
            }
        }
        if (button4 != null)
        {
            button4.SetActive(true);
            img_button4.gameObject.SetActive(false);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button4.transform.FindChild("Text").GetComponent<Text>().text = "취소";
            }
            else
            {
                button4.transform.FindChild("Text").GetComponent<Text>().text = "Cancel";
            }
        }
    }


    //음악파일리스트 모두 선택하기
    public void onButton1Click()
    {
        // Buttons 1 and 2 are hidden in mode 0, and both handlers also ignore presses outside mode
        // 1.
        if (buttonMode == 1)
        {
            // Any playlist adding already under way in m_FileFind is stopped before the selection
            // flags are changed.
            m_FileFind.StopPlayListAdding();

            for (int i = 0; i < m_VerticalSView.testList.Count; ++i)
            {
                m_VerticalSView.testList[i].selected = true;
            }
            // Marks are redrawn only after all flags are set, so the screen is updated once.
            m_VerticalSView.showListMark();
        }
    }

    //음악파일리스트 모두 선택 해제
    public void onButton2Click()
    {
        if (buttonMode == 1)
        {
            for (int i = 0; i < m_VerticalSView.testList.Count; ++i)
            {
                m_VerticalSView.testList[i].selected = false;
            }
            m_VerticalSView.showListMark();
        }
    }


    //음악검색 또는 선택된 파일을 리스트에 추가
    public void onButton3Click()
    {
        if (buttonMode == 0)    //음악파일 리스트 화면에서 음악검색
        {
            if (m_FileFind != null)
            {
                // When results already exist, this does not search. It only shows the SearchYN
                // prompt with a language-dependent question.
                if (m_VerticalSView.testList.Count > 0) // 음악검색된 파일이 이미 있으면 다시 검색할지 확인
                {
                    if (Application.systemLanguage == SystemLanguage.Korean)
                    {
                        SearchText.text = "이전 검색 음악파일이 있습니다.\n새로 검색 하시겠습니까?";
                    }
                    else
                    {
                        SearchText.text = "Searched music files exist.\nDo you want a new search ?";
                    }
                    SearchYN.SetActive(true);
                }
                else
                {
                    m_FileFind.searchingAllMusicFiles();
                }
            }
        }
        else
        {
            // 선택된 파일을 지금의 리스트에 추가하고
            if (m_FileFind != null)
            {
                // Mode 1: adds the chosen files through m_FileFind, then returns the buttons to
                // mode 0.
                m_FileFind.AddAllMusicFilesInPlayList();

                // 버튼을 리스트보기 모드로 바꾼다.
                buttonMode = 0;
                SetButtonMode_0();
            }
        }
    }

    //리스트 추가 선택 모드로 전환하거나 취소한다
    public void onButton4Click()
    {
        // Selection mode can be entered only when the sub-category mode is 0 or 5. For example,
        // with sub-category 3 in mode 0 the code skips the block, clears the flags, shows the
        // no-music-files message and stays in mode 0.
        int mode = m_FileFind.GetSubCategoryMode();

        if (mode == 0 || mode == 5) // 아티스트, 앨범별인 경우만
        {

            if (buttonMode == 0)    // 기본 리스트 화면, 모두 선택 버튼으로 바꾸어줌
            {
                string dir;
                bool isFind;
                // Each file entry is labelled List>> when a playlist entry has the same dir, and
                // Add otherwise. The check scans the whole playlist for each file.
                for (int i = 0; i < m_VerticalSView.testList.Count; i++)
                {
                    dir = m_VerticalSView.testList[i].Directory;
                    isFind = false;

                    for (int j = 0; j < m_VerticalSViewPlayList.testList.Count; j++)
                    {
                        if (m_VerticalSViewPlayList.testList[j].dir == dir)
                        {
                            isFind = true;
                            break;
                        }
                    }

                    if (isFind)
                    {
                        m_VerticalSView.testList[i].MF.ListAdd = "List>>";
                    }
                    else
                    {
                        m_VerticalSView.testList[i].MF.ListAdd = "Add";
                    }
                }

                // Selection starts empty each time mode 1 is entered.
                for (int i = 0; i < m_VerticalSView.testList.Count; i++)
                {
                    m_VerticalSView.testList[i].selected = false;
                }
                buttonMode = 1;
                SetButtonMode_1();
                return;
            }
        }

        // Reached as Cancel from mode 1, whatever the sub-category, or as the refusal from mode 0.
        // In both cases the selection is cleared.
        for (int i = 0; i < m_VerticalSView.testList.Count; i++)
        {
            m_VerticalSView.testList[i].selected = false;
        }
        // The message appears only when a press in mode 0 could not enter selection mode. In mode
        // 1 this is a plain cancel.
        if(buttonMode == 0)
        {
            DelayedMessageHidden();
        }

        buttonMode = 0;
        SetButtonMode_0();
    }


    /**********************************************
     * 화면 메시지 조건에 따른 표시
     **********************************************/
    public void DelayedMessageHidden()
    {
        // Shows a language-dependent message and hides it after one second through QuitProcess.
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            text_message.text = "음악파일이 없습니다. ";
        }
        else
        {
            text_message.text = "There is no music files.";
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





    // 기본 버튼 모드로 되돌리기
    public void ResetListMode()
    {
        // For outside callers: returns the buttons to mode 0 but leaves the selected flags as they
        // are.
        buttonMode = 0;
        SetButtonMode_0();
    }
}
