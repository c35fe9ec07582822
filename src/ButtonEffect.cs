/*
 * Gives a UI object a press feel: on pointer down it tweens a child named icon_btn, if present, or
 * else the object itself to pressScale, and on pointer up back to normalScale. Start registers
 * both handlers through an EventTrigger. A Button that is not interactable keeps the object's own
 * scale unchanged. Each release can also play a named sound through CAudioManager.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ButtonEffect : MonoBehaviour
{
    public float normalScale = 1;
    public float pressScale = 0.8f;
    public float duration = 0.2f;
    [Space]
    public bool isPlayVoice = true;
    public string voiceNmme = "button";

    /// <summary>
    /// Stays null when there is no Button, and then the scaling is never blocked.
    /// </summary>
    Button m_btn=null;
    void Start()
    {
        AddTriggersListener(this.gameObject, EventTriggerType.PointerDown, OnPointDown);
        AddTriggersListener(this.gameObject, EventTriggerType.PointerUp, OnPointUp);

        if (gameObject.GetComponent<Button>() != null)
        {
            m_btn = gameObject.GetComponent<Button>();
        }
    }

    void OnPointDown(BaseEventData bd)
    {
       

        // The icon child takes precedence and is scaled even when the Button is not interactable.
        if (transform.Find("icon_btn")!=null)
        {
            transform.Find("icon_btn").DOScale(pressScale, duration);
        }
        else
        {
            if (m_btn)
            {
                if (m_btn.interactable)
                {
                    transform.DOScale(pressScale, duration);
                }
            }
            else
            {
                transform.DOScale(pressScale, duration);
            }
        }
    }
    void OnPointUp(BaseEventData bd)
    {
        if (transform.Find("icon_btn") != null)
        {
            transform.Find("icon_btn").DOScale(normalScale, duration);
        }
        else
        {
            if (m_btn)
            {
                if (m_btn.interactable)
                {
                    transform.DOScale(normalScale, duration);
                }
            }
            else
            {
                transform.DOScale(normalScale, duration);
            }
        }

        // The sound plays on every release, even for a non-interactable Button.
        if (isPlayVoice)
        {
            CAudioManager.instance.PlaySound(voiceNmme);
        }
    }

    private void AddTriggersListener(GameObject obj, EventTriggerType eventID, UnityEngine.Events.UnityAction<BaseEventData> action)
    {
        EventTrigger trigger = obj.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = obj.AddComponent<EventTrigger>();
        }
        // Entries already in the trigger are kept, so these listeners are added alongside them.
        if (trigger.triggers.Count == 0)
        {
            trigger.triggers = new List<EventTrigger.Entry>();
        }

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventID;
        entry.callback.AddListener(action);

        trigger.triggers.Add(entry);
    }
}
