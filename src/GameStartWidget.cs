/*
 * Logs, then opens the bottom window named downloadwidget through CUIManager, passing null for
 * both extra arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class GameStartWidget : MonoBehaviour
{
    GameObject m_Mask;
    Color m_TargetColor;
    Color m_FadeColor;
    void Start()
    {

    }


    void OpenDownLoadWidget()
    {
        Debug.Log("OpenDownloadWidget");
        CUIManager.instance.OpenBottomWindow("downloadwidget", null, null);
    }
}
