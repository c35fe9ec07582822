/*
 * Keeps callbacks in two Hashtables keyed by int event code, each value a typed list of delegates.
 * Notifying runs listeners in the sync map at once, in list order. Listeners in the async map are
 * wrapped in closures and queued in AsyncThreadAction until UpdateAction drains them. There are
 * three delegate families, no-argument, bool and generic Action<T>, each with its own add, remove
 * and notify paths. Adding creates a code's list on first use, and removing the last delegate
 * deletes the code, so notifying an unknown code does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// Callback for notifications that carry no value.
/// </summary>
public delegate void UserInfoChangeDelegate();
/// <summary>
/// Callback for notifications that carry one bool.
/// </summary>
public delegate void UserInfoChangeDelegateBool(bool b);
public class ListenEventManager
{
    /// <summary>
    /// Callbacks in this map run inline during notify.
    /// </summary>
    private Hashtable m_listenerMap = new Hashtable();
    /// <summary>
    /// Callbacks in this map are deferred into AsyncThreadAction during notify.
    /// </summary>
    private Hashtable m_AsyncListenerMap = new Hashtable();
    /// <summary>
    /// FIFO queue of deferred calls: notify appends to it, and UpdateAction runs and removes calls
    /// from the front.
    /// </summary>
    private List<Action> AsyncThreadAction = new List<Action>();


    /// <summary>
    /// nMaxAction limits how many queued calls run, and -1 drains until empty, including calls
    /// queued by the ones running. With three calls queued and nMaxAction 2, two run and one waits.
    /// </summary>
    public void UpdateAction(int nMaxAction = -1)
    {
        for (int i = 0; nMaxAction == -1 || i < nMaxAction; ++i)
        {
            if (!UpdateAction())
                break;
        }
    }
    /// <summary>
    /// Runs the head call and reports whether more remain, which stops the outer loop once the
    /// queue is empty.
    /// </summary>
    bool UpdateAction()
    {
        if (AsyncThreadAction.Count <= 0)
            return false;
        if (AsyncThreadAction[0] != null)
        {
            // Removal happens after the call, and also when the callback throws, so the rest of
            // the queue runs on the next pass.
            try
            {
                AsyncThreadAction[0]();
            }
            finally
            {
                // Remove finds the first equal element, which is the head just run.
                AsyncThreadAction.Remove(AsyncThreadAction[0]);
            }
        }
        if (AsyncThreadAction.Count <= 0)
            return false;
        return true;
    }
    /// <summary>
    /// Unlike the delegate overloads, this adds duplicates: a handler added twice runs twice per
    /// notify and needs two removes. If a code was first registered with another delegate type, the
    /// cast below throws InvalidCastException.
    /// </summary>
    public void AddListener<T>(int constCode, Action<T> handler, bool isListenAsyncThread = false)
    {
        if (handler == null)
        {
            return;
        }
        // The flag picks the map once and is not stored, so removal later searches both maps.
        Hashtable map = isListenAsyncThread ? m_AsyncListenerMap : m_listenerMap;
        List<Action<T>> listeners = null;
        if (!map.ContainsKey(constCode))
        {
            listeners = new List<Action<T>>();
            listeners.Add(handler);
            map.Add(constCode, listeners);
        }
        else
        {
            listeners = (List<Action<T>>)map[constCode];
            listeners.Add(handler);
        }
    }

    public void AddListener(int constCode, UserInfoChangeDelegate changeCallback, bool isListenAsyncThread = false)
    {
        if (changeCallback == null)
        {
            return;
        }

        Hashtable map = isListenAsyncThread ? m_AsyncListenerMap : m_listenerMap;
        List<UserInfoChangeDelegate> changeCallbacks = null;
        if (!map.ContainsKey(constCode))
        {
            changeCallbacks = new List<UserInfoChangeDelegate>();
            changeCallbacks.Add(changeCallback);
            map.Add(constCode, changeCallbacks);
        }
        else
        {
            changeCallbacks = (List<UserInfoChangeDelegate>)map[constCode];
            // The same delegate is kept at most once per code in a map.
            if (changeCallbacks.Contains(changeCallback) == true)
                return;
            changeCallbacks.Add(changeCallback);
        }
    }

    public void AddListener(int constCode, UserInfoChangeDelegateBool changeCallback, bool isListenAsyncThread = false)
    {
        if (changeCallback == null)
        {
            return;
        }

        Hashtable map = isListenAsyncThread ? m_AsyncListenerMap : m_listenerMap;
        List<UserInfoChangeDelegateBool> changeCallbacks = null;
        if (!map.ContainsKey(constCode))
        {
            changeCallbacks = new List<UserInfoChangeDelegateBool>();
            changeCallbacks.Add(changeCallback);
            map.Add(constCode, changeCallbacks);
        }
        else
        {
            changeCallbacks = (List<UserInfoChangeDelegateBool>)map[constCode];
            if (changeCallbacks.Contains(changeCallback) == true)
                return;
            changeCallbacks.Add(changeCallback);
        }
    }



    /// <summary>
    /// Searches both maps, because the caller's async choice is not recorded; removing an absent
    /// callback does nothing.
    /// </summary>
    public void RemoveListener(int constCode, UserInfoChangeDelegate changeCallback)
    {
        Debug.Log("移除事件ID：" + constCode);
        if (changeCallback == null)
        {
            return;
        }
        if (m_listenerMap.ContainsKey(constCode))
        {
            RemoveListener(constCode, changeCallback, m_listenerMap);
        }
        if (m_AsyncListenerMap.ContainsKey(constCode))
        {
            RemoveListener(constCode, changeCallback, m_AsyncListenerMap);
        }
    }

    public void RemoveListener(int constCode, UserInfoChangeDelegateBool changeCallback)
    {
        Debug.Log("移除事件ID：" + constCode);
        if (changeCallback == null)
        {
            return;
        }
        if (m_listenerMap.ContainsKey(constCode))
        {
            RemoveListener(constCode, changeCallback, m_listenerMap);
        }
        if (m_AsyncListenerMap.ContainsKey(constCode))
        {
            RemoveListener(constCode, changeCallback, m_AsyncListenerMap);
        }
    }

    /// <summary>
    /// Same two-map search for Action&lt;T&gt;; only the first matching copy is removed per call.
    /// </summary>
    public void RemoveListener<T>(int constCode, Action<T> handler)
    {
        if (handler == null)
        {
            return;
        }

        if (m_listenerMap.ContainsKey(constCode))
        {
            RemoveListener(constCode, handler, m_listenerMap);
        }
        if (m_AsyncListenerMap.ContainsKey(constCode))
        {
            RemoveListener(constCode, handler, m_AsyncListenerMap);
        }
    }



    /// <summary>
    /// Deletes the code once its list is empty, so a later add starts a fresh list and notify skips
    /// the code.
    /// </summary>
    private void RemoveListener(int constCode, UserInfoChangeDelegate changeCallback, Hashtable map)
    {
        List<UserInfoChangeDelegate> changeCallbacks = (List<UserInfoChangeDelegate>)map[constCode];
        if (changeCallbacks.Contains(changeCallback))
        {
            changeCallbacks.Remove(changeCallback);
            if (changeCallbacks.Count <= 0)
                map.Remove(constCode);
        }
    }

    private void RemoveListener(int constCode, UserInfoChangeDelegateBool changeCallback, Hashtable map)
    {
        List<UserInfoChangeDelegateBool> changeCallbacks = (List<UserInfoChangeDelegateBool>)map[constCode];
        if (changeCallbacks.Contains(changeCallback))
        {
            changeCallbacks.Remove(changeCallback);
            if (changeCallbacks.Count <= 0)
                map.Remove(constCode);
        }
    }

    private void RemoveListener<T>(int constCode, Action<T> handler, Hashtable map)
    {
        List<Action<T>> listeners = (List<Action<T>>)map[constCode];
        if (listeners.Contains(handler))
        {
            listeners.Remove(handler);
            if (listeners.Count <= 0)
                map.Remove(constCode);
        }
    }

    /// <summary>
    /// Sync listeners run before async ones are queued; a code in neither map only logs.
    /// </summary>
    public void NotifyListenerHasChange(int constCode)
    {
        Debug.Log("响应事件ID：" + constCode);
        if (m_listenerMap.ContainsKey(constCode))
        {
            NotifyListenerHasChange(constCode, m_listenerMap);

        }
        if (m_AsyncListenerMap.ContainsKey(constCode))
        {
            NotifyListenerHasChange(constCode, m_AsyncListenerMap);
        }
    }

    /// <summary>
    /// Logs the code and value, then feeds bool listeners in both maps.
    /// </summary>
    public void NotifyListenerHasChange(int constCode, bool value)
    {
        Debug.Log("bool响应事件ID：" + constCode + value.ToString());
        if (m_listenerMap.ContainsKey(constCode))
        {
            NotifyListenerHasChange(constCode, m_listenerMap, value);

        }
        if (m_AsyncListenerMap.ContainsKey(constCode))
        {
            NotifyListenerHasChange(constCode, m_AsyncListenerMap, value);
        }
    }


    /// <summary>
    /// T must match the type the code was registered with. For example, notifying with string on a
    /// code holding Action&lt;object&gt; listeners fails the cast.
    /// </summary>
    public void NotifyListenerHasChange<T>(int constCode, T arg1)
    {
        if (m_listenerMap.ContainsKey(constCode))
        {
            NotifyListenerHasChange<T>(constCode, arg1, m_listenerMap);
        }
        if (m_AsyncListenerMap.ContainsKey(constCode))
        {
            NotifyListenerHasChange<T>(constCode, arg1, m_AsyncListenerMap);
        }
    }

    private void NotifyListenerHasChange(int constCode, Hashtable map)
    {

        List<UserInfoChangeDelegate> changeCallbacks = (List<UserInfoChangeDelegate>)map[constCode];
        // Count is read each pass, so a listener added during notify also runs now. A listener
        // removed during notify moves the index back, so the next one is not skipped.
        for (int i = 0; i < changeCallbacks.Count; ++i)
        {
            UserInfoChangeDelegate callbackFun = changeCallbacks[i];
            if (callbackFun != null)
            {
                // Async closures capture the delegate and value now, so a listener removed before
                // the queue drains still runs.
                if (map == m_AsyncListenerMap)
                {
                    AsyncThreadAction.Add(() =>
                    {
                        callbackFun();
                    });
                }
                else
                {
                    callbackFun();
                    // Example: with listeners A, B, C, A removes itself during its call. The list
                    // becomes B, C and slot 0 holds B, so i drops to -1 and the loop resumes at B.
                    if (i >= changeCallbacks.Count || changeCallbacks[i] != callbackFun)
                        --i;
                }
            }
        }
    }



    private void NotifyListenerHasChange(int constCode, Hashtable map, bool b)
    {
        // Same pass as the no-argument version, passing b to each callback.
        List<UserInfoChangeDelegateBool> changeCallbacks = (List<UserInfoChangeDelegateBool>)map[constCode];
        for (int i = 0; i < changeCallbacks.Count; ++i)
        {
            UserInfoChangeDelegateBool callbackFun = changeCallbacks[i];
            if (callbackFun != null)
            {
                if (map == m_AsyncListenerMap)
                {
                    AsyncThreadAction.Add(() =>
                    {
                        callbackFun(b);
                    });
                }
                else
                {
                    callbackFun(b);
                    if (i >= changeCallbacks.Count || changeCallbacks[i] != callbackFun)
                        --i;
                }
            }
        }
    }

    /// <summary>
    /// Same pass again with arg1; for a reference type, every listener, sync or queued, receives
    /// the same object.
    /// </summary>
    private void NotifyListenerHasChange<T>(int constCode, T arg1, Hashtable map)
    {
        List<Action<T>> listeners = (List<Action<T>>)map[constCode];
        for (int i = 0; i < listeners.Count; ++i)
        {
            Action<T> callbackFun = listeners[i];
            if (callbackFun != null)
            {
                if (map == m_AsyncListenerMap)
                {
                    AsyncThreadAction.Add(() =>
                    {
                        callbackFun(arg1);
                    });
                }
                else
                {
                    callbackFun(arg1);
                    if (i >= listeners.Count || listeners[i] != callbackFun)
                        --i;
                }
            }

        }
    }


}
