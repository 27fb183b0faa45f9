/*
 * Flips the assigned m_EQButton object between active and inactive on each onEQButton call.
 */
using UnityEngine;
using UnityEngine.UI;

public class EQButton : MonoBehaviour
{
    public GameObject m_EQButton;

    public void onEQButton()
    {
        if (m_EQButton.activeSelf)
        {
            m_EQButton.SetActive(false);
        }
        else
        {
            m_EQButton.SetActive(true);
        }
    }
}
