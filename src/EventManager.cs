/*
 * Holds the event IDs and a MonoBehaviour that exposes one shared ListenEventManager to C# and
 * Lua. Lua registers and fires string or object listeners through the wrapper methods, while C#
 * code uses getSyncListenEventManager directly. Update drains the listener queue each frame, so
 * deferred callbacks run on the main loop.
 */
using UnityEngine;
using System;
using XLua;

/// <summary>
/// Integer IDs used as keys in the listener maps. Each code should carry one argument type, since
/// each code holds a single typed list.
/// </summary>
public class ListenConstCode
{

    public const int START_LOAD_MAINLUA = 10;
    ///<summary>
    ///打开UIWindow得事件ID
    /// </summary>
    public const int UIWINDOW_OPEN = 101;

    public const int WEBSCOKET_ONRECEIVEDDATA = 102;
    public const int WEBSCOKET_ONAPPLICATIONPAUSE = 103;

    public const int AUTHORIZATION_LOGIN = 104;

    public const int CHANGE_GAME_MUSIC = 10003;
    public const int CHANGE_GAME_SOUND = 10004;
}

[LuaCallCSharp]
[Hotfix]
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every EventManager shares one registry; the getter recreates it only if it is
    /// null.
    /// </summary>
    private static ListenEventManager _listenEventManager = new ListenEventManager();
    public static EventManager instance;
    /// <summary>
    /// CLuaLoader 使用的事件ID
    /// </summary>
    public class EventFuncType
    {
        public const int actionLoadMianScene = ListenConstCode.START_LOAD_MAINLUA;
        public const int actionForegroundAppliction = ListenConstCode.WEBSCOKET_ONAPPLICATIONPAUSE;
    }
    public ListenEventManager getSyncListenEventManager
    {
        get
        {
            if (_listenEventManager == null)
            {
                _listenEventManager = new ListenEventManager();
            }
            return _listenEventManager;
        }
    }
    /// <summary>
    /// The first instance to run Awake keeps the static slot; later ones do not replace it.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

        }
    }

    void Update()
    {
        // No cap is passed, so every callback queued so far runs this frame, in the order it was
        // queued.
        _listenEventManager.UpdateAction();

    }

    #region -----------------提供给Lua层得API-------------------------
    [LuaCallCSharp]
    public void AddDataEventListener(int constCode, Action<string> handler)
    {
        getSyncListenEventManager.AddListener<string>(constCode, handler);

    }
    [LuaCallCSharp]
    public void RemoveDataEventListener(int constCode, Action<string> handler)
    {
        getSyncListenEventManager.RemoveListener<string>(constCode, handler);
    }
    [LuaCallCSharp]
    public void NotifyDataEventListener(int constCode, string data)
    {
        getSyncListenEventManager.NotifyListenerHasChange<string>(constCode, data);
    }

    [LuaCallCSharp]
    public void AddTableEventListener(int constCode, Action<object> table)
    {
        getSyncListenEventManager.AddListener<object>(constCode, table);
    }
    [LuaCallCSharp]
    public void RemoveTableEventListener(int constCode, Action<object> table)
    {
        getSyncListenEventManager.RemoveListener<object>(constCode, table);
    }
    [LuaCallCSharp]
    public void NotifyTableEventListener(int constCode, object table)
    {
        getSyncListenEventManager.NotifyListenerHasChange<object>(constCode, table);
    }
    #endregion

    #region 授权登录

    /// <summary>
    /// Stores the data in PlayerPrefs under authorization_url before notifying string listeners on
    /// AUTHORIZATION_LOGIN, so it is saved even if no listener is registered.
    /// </summary>
    public void AuthorizationLogin(string data)
    {
        Debug.Log("AuthorizationLogin----In-CSharp");
        PlayerPrefs.SetString("authorization_url", data);
        getSyncListenEventManager.NotifyListenerHasChange<string>(ListenConstCode.AUTHORIZATION_LOGIN, data);
    }

    #endregion

}
