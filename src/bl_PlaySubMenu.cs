using UnityEngine;

public class bl_PlaySubMenu : MonoBehaviour
{
    public GameObject[] m_Buttons;

    // 재생 화면의 서브 메뉴 버튼을 모두 숨긴다
    public void off_buttons()
    {
        for (int i = 0; i < m_Buttons.Length; i++)
        {
            m_Buttons[i].SetActive(false);
        }
    }
}
