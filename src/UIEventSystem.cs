/*
 * Runs a stored callback on each left mouse press that is not over a UI element. When touches
 * exist, the first touch's finger id is used for the UI check. A null callback passed to
 * SetClickEvent is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEventSystem : MonoBehaviour
{
    System.Action m_Callback;
    public void SetClickEvent(System.Action callback)
    {
        if (callback != null)
        {
            m_Callback = callback;
        }
    }
    private bool isUI;
    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
            isUI = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        else
            isUI = EventSystem.current.IsPointerOverGameObject();
        if (Input.GetMouseButtonDown(0) && !isUI)
        {
            if (m_Callback!=null)
            {
                m_Callback();
            }
        }
    }
}
