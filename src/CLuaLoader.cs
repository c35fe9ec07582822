/*
 * Runs a Lua script environment for a GameObject and forwards Unity lifecycle calls into it. Start
 * registers SetMainLua for the actionLoadMianScene event. When that event fires, SetMainLua builds
 * a per-component table, loads Lua.Main from persistentDataPath through MyLoader, and calls the
 * cached Lua awake and start. Update calls the Lua update each frame and ticks the shared LuaEnv.
 * OnDestroy calls the Lua ondestroy, disposes the table and removes the listener.
 */
using UnityEngine;
using XLua;
using System;

[LuaCallCSharp(GenFlag.No)]
public class CLuaLoader : MonoBehaviour
{
    /// <summary>
    /// Both fields are static, so all CLuaLoader instances share one LuaEnv and one Tick throttle.
    /// </summary>
    public static LuaEnv luaEnv = new LuaEnv();
    internal static float lastGCTime = 0;
    internal const float GCInterval = 1;
    public Injection[] injections;
    LuaTable scriptEnv;
    private Action luaStart;
    private Action luaUpdate;
    private Action luaOnDestroy;

    void Awake()
    {
    }

    public void SetMainLua()
    {
        scriptEnv = luaEnv.NewTable();

        // Lookups that miss in scriptEnv fall through to the Lua globals via __index; meta's C#
        // reference can be released once the metatable is attached.
        LuaTable meta = luaEnv.NewTable();
        meta.Set("__index", luaEnv.Global);
        scriptEnv.SetMetaTable(meta);
        meta.Dispose();
        scriptEnv.Set("self", this);  // "this” : 具体的脚本类为 CLuaLoader
        // Each Injection becomes a field of scriptEnv under its name, and a later duplicate name
        // overwrites the earlier entry.
        foreach (var injection in injections)
        {
            scriptEnv.Set(injection.name, injection.value);
        }
        luaEnv.AddLoader(MyLoader);
        // Lua.Main runs in the global table because the env argument is null; the callbacks are
        // then looked up on scriptEnv, and a missing one stays null and is skipped.
        LoaderLua("Lua.Main");

        Action luaAwake = scriptEnv.Get<Action>("awake");
        luaStart = scriptEnv.Get<Action>("start");
        luaUpdate = scriptEnv.Get<Action>("update");
        luaOnDestroy = scriptEnv.Get<Action>("ondestroy");

        if (luaAwake != null)
        {
            luaAwake();
        }
        // Start 早已执行过, 在这里调用 lua 的 start
        if (luaStart != null)
        {
            luaStart();
        }
    }

    [LuaCallCSharp(GenFlag.No)]
    public byte[] MyLoader(ref string filePath)
    {
        // For example, Lua.Main becomes <persistentDataPath>/Lua/Main.lua; a null return reports
        // the module as not found.
        string path = strFilePath() + "/" + filePath.Replace('.', '/') + ".lua";
        if (!System.IO.File.Exists(path))
        {
            return null;
        }
        return System.Text.Encoding.UTF8.GetBytes(System.IO.File.ReadAllText(path));
    }

    private string strFilePath()
    {
        return UnityEngine.Application.persistentDataPath;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (luaStart != null)
        {
            luaStart();
        }

        AddEventListener();
    }

    // Update is called once per frame
    void Update()
    {
        if (luaUpdate != null)
        {
            luaUpdate();
        }
        // After a tick at 2.3, a frame at 3.4 ticks again because 1.1 > 1, and 3.4 is stored as
        // the new time.
        if (Time.time - lastGCTime > GCInterval)
        {
            luaEnv.Tick();
            lastGCTime = Time.time;
        }
    }

    private void OnDestroy()
    {
        // A null table means SetMainLua never ran, so the listener is the only thing to remove.
        if(scriptEnv == null)
        {
            RemoveEventListener();
            return;
        }

        if (luaOnDestroy != null)
        {
            luaOnDestroy();
        }
        luaOnDestroy = null;
        luaUpdate = null;
        luaStart = null;

        scriptEnv.Dispose();

        RemoveEventListener();
    }

    //监听变化
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            EventManager.instance.NotifyDataEventListener(EventManager.EventFuncType.actionForegroundAppliction, "1");
        }
        else
        {
            EventManager.instance.NotifyDataEventListener(EventManager.EventFuncType.actionForegroundAppliction, "0");
        }
    }

    void AddEventListener()
    {
        EventManager.instance.getSyncListenEventManager.AddListener(EventManager.EventFuncType.actionLoadMianScene, new UserInfoChangeDelegate(SetMainLua), false);
    }

    void RemoveEventListener()
    {
        EventManager.instance.getSyncListenEventManager.RemoveListener(EventManager.EventFuncType.actionLoadMianScene, new UserInfoChangeDelegate(SetMainLua));
    }

    public void LoaderLua(string luaname)
    {
        if (luaEnv != null)
        {
            string mainNode = string.Format("require'{0}'", luaname);
            luaEnv.DoString(mainNode, "chunk", null);
        }
    }

    public void LoaderUpdateLua(string luaname)
    {
        if (luaEnv != null)
        {
            string mainNode = string.Format("require'{0}'", luaname);
            luaEnv.DoString(mainNode, "chunk", null);
        }
    }
}
