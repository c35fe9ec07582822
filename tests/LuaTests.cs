/*
 * Starts the Lua main from C# through the START_LOAD_MAINLUA notification and follows its
 * lifecycle functions. It also runs Lua snippets that reach C# classes through CS.* and checks the
 * values they return, the fields they write and the errors they raise. Loader builds a GameManager
 * object with EventManager and CLuaLoader and gives it an empty injection list.
 */
using UnityEngine;
using XLua;
using Xunit;

/// <summary>The Lua main started by event 10, and Lua calling C# through the generated wraps.</summary>
public class LuaTests : SceneTest
{
    static CLuaLoader Loader()
    {
        var go = new GameObject("GameManager");
        go.AddComponent<EventManager>();
        var loader = go.AddComponent<CLuaLoader>();
        // The injection list is set before any frame runs, so the loader starts with nothing
        // injected.
        loader.injections = new Injection[0];
        return loader;
    }

    [Fact]
    public void EventTenRunsTheLuaMainThroughItsLifecycle()
    {
        Write(Persistent, "Lua/Main.lua",
            "updates = 0\nfunction awake() print('lua awake') end\nfunction start() print('lua start') end\n" +
            "function update() updates = updates + 1 end\nfunction ondestroy() print('lua ondestroy ' .. updates) end");
        var loader = Loader();
        string foreground = null;
        EventManager.instance.AddDataEventListener(EventManager.EventFuncType.actionForegroundAppliction, s => foreground = s);
        // One frame lets the components start before the notification is sent.
        Frames(1);
        // The notification runs awake and start at once, which is why the log is checked right
        // after it.
        EventManager.instance.getSyncListenEventManager.NotifyListenerHasChange(ListenConstCode.START_LOAD_MAINLUA);
        Assert.True(Logged("lua awake") && Logged("lua start"));
        Frames(3);
        // Pausing is expected to notify the actionForegroundAppliction listeners with "0".
        StandIn.ApplicationPause(true);
        Assert.Equal("0", foreground);
        Object.Destroy(loader.gameObject);
        Frames(1);
        // The three frames above plus the frame after Destroy give four update calls, so ondestroy
        // prints 4.
        Assert.True(Logged("lua ondestroy 4"));
    }

    [Fact]
    public void LuaReachesTheWrappedClassesAndGetsArgumentErrorsAsLuaErrors()
    {
        var loader = Loader();
        var rm = loader.gameObject.AddComponent<ResourcesManager>();
        Write(Persistent, "Lua/Mod.lua", "return 1");
        // The Lua code reaches the loader through the global self.
        CLuaLoader.luaEnv.Global.Set("self", loader);
        object[] r = CLuaLoader.luaEnv.DoString(@"
            local rm = CS.ResourcesManager.instance
            rm.m_Version = '2.3.4'
            local cam = CS.CCameraFollow()
            cam.m_RotSpeed = 7.5
            cam.isRun = true
            local manager = CS.CLuaManager()
            manager.m_LuaLoader = self
            local code, path = self:MyLoader('Lua.Mod')
            local ok, err = pcall(function() return CS.CCameraFollow(1) end)
            return rm.GameVersion, rm:GetTerritoryLevel('9'), rm:GetTerritoryLock('9'), cam.m_RotSpeed, cam.isRun,
                manager.m_LuaLoader == self, code, ok, err");
        // Lua integers come back as long (0L) and numbers as double (7.5). Only the first eight
        // results are compared here, and the error text is checked separately.
        Assert.Equal(new object[] { "2.3.4", 0L, false, 7.5, true, true, "return 1", false }, r[..8]);
        // CCameraFollow(1) fails inside pcall, so ok is false and err holds the constructor
        // message.
        Assert.Contains("invalid arguments to CCameraFollow constructor!", (string)r[8]);
        Assert.Equal("2.3.4", rm.m_Version);
        // Without pcall, the missing argument surfaces as a LuaException that wraps the C#
        // ArgumentNullException.
        var e = Assert.Throws<LuaException>(() => CLuaLoader.luaEnv.DoString("CS.ResourcesManager.instance:GetTerritoryLevel()"));
        Assert.Contains("c# exception:System.ArgumentNullException", e.Message);
    }
}
