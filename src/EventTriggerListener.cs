/*
 * Turns EventSystem pointer and selection callbacks on a GameObject into per-event delegates that
 * receive that GameObject. The delegate type is marked so Lua functions can be assigned. Get
 * returns the existing component or adds one, so repeated calls share one listener per object.
 * Each override invokes its delegate only when one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using XLua;
 
/// <summary>
/// UI事件侦听
/// </summary>
public class EventTriggerListener : EventTrigger {
 
    [CSharpCallLua]
    public delegate void VoidDelegate(GameObject go);
    /// <summary>
    /// Public fields, so callers assign or combine handlers directly.
    /// </summary>
    public VoidDelegate onClick; //单击触发
    public VoidDelegate onDown;//按下触发
    public VoidDelegate onEnter;//进入触发
    public VoidDelegate onExit;//退出触发
    public VoidDelegate onUp;//抬起触发
    public VoidDelegate onSelect;//选择触发
    public VoidDelegate onUpdateSelect;//更新选择时触发
 
 
    static public EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }
    /// <summary>
    /// 单击
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick(gameObject);
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null) onDown(gameObject);
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null) onEnter(gameObject);
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null) onExit(gameObject);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null) onUp(gameObject);
    }
    public override void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null) onSelect(gameObject);
    }
    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelect != null) onUpdateSelect(gameObject);
    }
 
}
