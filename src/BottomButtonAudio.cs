/*
 * Drives the four bottom buttons of the playlist screen through the three modes held in
 * buttonMode. Mode 0 is the normal view with new list, save as, load and edit. Mode 1 is editing
 * with select all, clear all, delete selected and cancel. Mode 2 is loading a saved list, and only
 * Cancel is shown. Each SetButtonMode_N sets m_FileFind's playlist open and list flags, redraws
 * the marks and relabels the buttons in the system language. The handlers branch on buttonMode, so
 * each transition assigns buttonMode and then calls the matching setter. Selection lives in the
 * selected flags of m_VerticalSViewPlayList.testList.
 */
using UnityEngine;
using UnityEngine.UI;


/**********************************************************
 * 음악파일 화면 바닥의 Button 설정
 **********************************************************/
public class BottomButtonAudio : MonoBehaviour
{
    public FileFindAllMusic m_FileFind;             //음악 파일 
    public VerticalScrollView m_VerticalSView;      //음악파일 화면
    public VerticalScrollViewPlayList m_VerticalSViewPlayList;      // play list 파일 탐색창

    public Text Subject;
    public GameObject inputNewList;
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public GameObject button4;

    /// <summary>
    /// 0 is normal, 1 is edit and 2 is loading. These are the only values this class assigns.
    /// </summary>
    private int buttonMode = 0;


    /**********************************************************
    * 음악파일 화면 모드0에서의 Button의 모습, 전체탐색과 전체리스트보여줌
    **********************************************************/
    public void SetButtonMode_0()
    {
        if (m_FileFind != null)
        {
            // Mode 0 turns both playlist flags off. Mode 1 turns only the list flag on. Mode 2
            // sets only the open flag.
            m_FileFind.SetlistOpenModePlayList(false);
            m_FileFind.SetlistModePlayList(false);
            m_FileFind.ShowListMarkPlayList();
        }

        if (button1 != null)
        {
            button1.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button1.transform.FindChild("Text").GetComponent<Text>().text = "새리스트";
            }
            else
            {
                button1.transform.FindChild("Text").GetComponent<Text>().text = "New list";
            }

        }
        if (button2 != null)
        {
            button2.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button2.transform.FindChild("Text").GetComponent<Text>().text = "다른이름저장";
            }
            else
            {
                button2.transform.FindChild("Text").GetComponent<Text>().text = "Save as";
            }
        }
        if (button3 != null)
        {
            button3.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "불러오기";
            }
            else
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "Load";
            }
        }
        if (button4 != null)
        {
            button4.SetActive(true);

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button4.transform.FindChild("Text").GetComponent<Text>().text = "편집";
            }
            else
            {
                button4.transform.FindChild("Text").GetComponent<Text>().text = "Edit";
            }
        }
    }


    /**********************************************************
    * 음악파일 화면 버튼모드1에서의 Button의 모습
    **********************************************************/
    public void SetButtonMode_1()
    {
        if (m_FileFind != null)
        {
            m_FileFind.SetlistOpenModePlayList(false);
            m_FileFind.SetlistModePlayList(true);
            m_FileFind.ShowListMarkPlayList();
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

            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "리스트삭제";
            }
            else
            {
                button3.transform.FindChild("Text").GetComponent<Text>().text = "Delete Sel.";
            }
        }
        if (button4 != null)
        {
            button4.SetActive(true);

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


    public void SetButtonMode_2()
    {

        // The list flag is left unchanged here. Mode 2 is entered only from mode 0, where that
        // flag is already off.
        if (m_FileFind != null)
        {
            m_FileFind.SetlistOpenModePlayList(true);
            m_FileFind.ShowListMarkPlayList();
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
            button3.SetActive(false);
        }
        if (button4 != null)
        {
            button4.SetActive(true);
            // The same Cancel label as in mode 1, written as a conditional expression.
            button4.transform.FindChild("Text").GetComponent<Text>().text = Application.systemLanguage == SystemLanguage.Korean ? "취소" : "Cancel";
        }
    }


    //새 리스트 생성 또는 음악파일리스트 모두 선택하기
    public void onButton1Click()
    {
        if (buttonMode == 0)
        {
            if (inputNewList != null)
            {
                // Button 1 and button 2 open the same inputNewList panel. Only the SetSaveAsMode
                // value (false here, true in onButton2Click) and the title differ.
                m_FileFind.SetSaveAsMode(false);
                inputNewList.SetActive(true);

                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    Subject.text = "새 리스트 생성";
                }
                else
                {
                    Subject.text = "Create new play list";
                }

            }
        }
        else
        {
            // Runs in mode 1. In mode 2 button 1 is hidden, so this branch is not reached from the
            // screen.
            for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; ++i)
            {
                m_VerticalSViewPlayList.testList[i].selected = true;
            }
            m_VerticalSViewPlayList.showListMark();
        }
    }

    //다른 이름 저장 또는 음악파일리스트 모두 선택 해제
    public void onButton2Click()
    {
        if (buttonMode == 0)
        {
            if (inputNewList != null)
            {
                m_FileFind.SetSaveAsMode(true);
                inputNewList.SetActive(true);

                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    Subject.text = "다른 이름 저장";
                }
                else
                {
                    Subject.text = "Save as ..";
                }
            }
        }
        else
        {
            // Clears every selected flag and redraws the marks, leaving the list itself unchanged.
            for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; ++i)
            {
                m_VerticalSViewPlayList.testList[i].selected = false;
            }
            m_VerticalSViewPlayList.showListMark();
        }
    }


    //플레이 리스트 불러오기 또는 선택된 항목 삭제
    public void onButton3Click()
    {
        if (buttonMode == 0)    //플레이 리스트 불러오기
        {
            if (m_FileFind != null)
            {
                // The open flag is set before the lists are loaded, and then the buttons switch to
                // mode 2, where only Cancel is offered.
                m_FileFind.SetlistOpenModePlayList(true);
                m_FileFind.LoadMusicPlayListButton();
                buttonMode = 2;
                SetButtonMode_2();
            }
        }
        else
        {
            // The index moves on only when nothing is removed, so selected entries that sit next
            // to each other are all deleted. For example, with entries 1 and 2 selected, entry 1
            // is removed, the old entry 2 moves to index 1 and is checked again.
            int i = 0;
            while (i < m_VerticalSViewPlayList.testList.Count)
            {
                if (m_VerticalSViewPlayList.testList[i].selected)
                {
                    m_VerticalSViewPlayList.testList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // After deletion, the clip count is updated from the shortened list, the view is
            // rebuilt and saved, and the buttons return to mode 0.
            m_FileFind.SetClipsCount(m_VerticalSViewPlayList.testList.Count);
            m_VerticalSViewPlayList.Init_ObectPool();
            m_VerticalSViewPlayList.MakeMusicPlayListList();
            m_FileFind.BasicPlayListSave();
            buttonMode = 0;
            SetButtonMode_0();
        }
    }

    //편집 모드로 전환하거나 취소한다
    public void onButton4Click()
    {
        // Button 4 is Edit in mode 0, cancels loading in mode 2 and cancels editing in mode 1.
        if (buttonMode == 0)    // 기본 리스트 화면, 모두 선택 버튼으로 바꾸어줌
        {
            buttonMode = 1;
            SetButtonMode_1();
        }
        else if (buttonMode == 2)    // 리스트 불러오기를 취소한다
        {
            // Cancelling a load returns to mode 0 and then runs BasicMusicPlayListPreSearch.
            buttonMode = 0;
            SetButtonMode_0();

            // 불러온 파일을 뭔가 표시하기 위해 다시 새롭게 셋팅한다.
            m_FileFind.BasicMusicPlayListPreSearch();

        }
        else
        {
            // Cancelling an edit only clears the flags, and nothing is deleted. SetButtonMode_0
            // then calls ShowListMarkPlayList.
            for (int i = 0; i < m_VerticalSViewPlayList.testList.Count; ++i)
            {
                m_VerticalSViewPlayList.testList[i].selected = false;
            }

            buttonMode = 0;
            SetButtonMode_0();
        }


    }



    // 기본 버튼 모드로 되돌리기
    public void ResetListMode()
    {
        // Returns to mode 0 from any mode without clearing the selected flags. Unlike Cancel from
        // mode 2, it does not call BasicMusicPlayListPreSearch.
        buttonMode = 0;
        SetButtonMode_0();
    }
}
