/*
 * Tests EventManager and its ListenEventManager, including listeners registered from Lua.
 * Listeners either run at once when notified or, when added with the queued flag, wait until
 * UpdateAction or a frame drains the queue. The tests cover duplicate registration, removal
 * (including self-removal during a notification), type mismatches, a queued callback that throws,
 * the authorization login event, and a Lua script that registers, notifies and opens a window
 * through the C# classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Events through EventManager and its ListenEventManager.</summary>
public class EventTests : SceneTest
{
    [Fact]
    public void ImmediateListenersRunAtOnceAndQueuedOnesFromTheFrame()
    {
        var hub = Add<EventManager>().getSyncListenEventManager;
        var got = new List<string>();
        UserInfoChangeDelegate now = () => got.Add("now");
        hub.AddListener(1001, now);
        // The same delegate is added twice but runs once, so a duplicate registration is ignored.
        hub.AddListener(1001, now);
        hub.AddListener(1001, new UserInfoChangeDelegate(() => got.Add("queued")), true);
        hub.AddListener(1002, new UserInfoChangeDelegateBool(b => got.Add("bool " + b)), true);
        hub.AddListener<int>(1003, n => got.Add("int " + n));
        hub.NotifyListenerHasChange(1001);
        hub.NotifyListenerHasChange(1002, true);
        hub.NotifyListenerHasChange(1003, 7);
        // Only the immediate listeners have run at this point; the queued ones wait.
        Assert.Equal(new[] { "now", "int 7" }, got);
        // UpdateAction(1) drains a single queued callback, and the bool callback still waiting
        // runs on the next frame.
        hub.UpdateAction(1);
        Assert.Equal(new[] { "now", "int 7", "queued" }, got);
        Frames(1);
        Assert.Equal(new[] { "now", "int 7", "queued", "bool True" }, got);

        hub.RemoveListener(1001, now);
        got.Clear();
        hub.NotifyListenerHasChange(1001);
        Frames(1);
        Assert.Equal(new[] { "queued" }, got);
        // The listener for 1003 takes an int, so notifying it with a string fails with a cast
        // error.
        Assert.Throws<InvalidCastException>(() => hub.NotifyListenerHasChange(1003, "text"));

        // A listener that removes itself does not skip the next; a queued callback that throws
        // leaves the queue.
        UserInfoChangeDelegate once = null;
        once = () => { got.Add("once"); hub.RemoveListener(1004, once); };
        hub.AddListener(1004, once);
        hub.AddListener(1004, new UserInfoChangeDelegate(() => got.Add("after")));
        hub.AddListener(1005, new UserInfoChangeDelegate(() => throw new InvalidOperationException()), true);
        hub.AddListener(1006, new UserInfoChangeDelegate(() => got.Add("later")), true);
        got.Clear();
        hub.NotifyListenerHasChange(1004);
        hub.NotifyListenerHasChange(1005);
        hub.NotifyListenerHasChange(1006);
        // The throwing callback surfaces from UpdateAction and is removed from the queue, so the
        // next call runs the one queued after it.
        Assert.Throws<InvalidOperationException>(() => hub.UpdateAction());
        hub.UpdateAction();
        Assert.Equal(new[] { "once", "after", "later" }, got);
    }

    [Fact]
    public void AuthorizationLoginSavesTheUrlBeforeNotifying()
    {
        var events = Add<EventManager>();
        string login = null;
        // The listener reads the stored preference while it is being notified, which shows that
        // the URL was saved before notification.
        events.AddDataEventListener(ListenConstCode.AUTHORIZATION_LOGIN, s => login = s + " " + PlayerPrefs.GetString("authorization_url"));
        events.AuthorizationLogin("https://login");
        Assert.Equal("https://login https://login", login);
    }

    [Fact]
    public void TheLuaLayerListensNotifiesAndOpensWindowsThroughTheUnwrappedClasses()
    {
        MainScene.Build("http://127.0.0.1:9/");
        Write(Persistent, "Lua/Main.lua", "function awake() end function start() print('lua started') end");
        Write(Persistent, "AssetBundles/downloadwidget.unity3d", File.ReadAllText(Repo("StreamingAssets/AssetBundles/downloadwidget.unity3d")));
        Frames(1);
        // This event loads Main.lua from the persistent folder and runs its start function.
        EventManager.instance.getSyncListenEventManager.NotifyListenerHasChange(ListenConstCode.START_LOAD_MAINLUA);
        Assert.True(Logged("lua started"));
        object[] r = CLuaLoader.luaEnv.DoString(@"
            got = {}
            local events = CS.EventManager.instance
            local function onPause(s) got[#got + 1] = 'pause ' .. s end
            events:AddDataEventListener(103, onPause)
            removePause = function() events:RemoveDataEventListener(103, onPause) end
            events:AddTableEventListener(2001, function(t) got[#got + 1] = 'table ' .. t.name end)
            events:NotifyTableEventListener(2001, { name = 'gift' })
            CS.CUIManager.instance:OpenBottomWindow('downloadwidget', function(go) got[#got + 1] = 'window ' .. go.name end)
            return pcall(function() events:AddDataEventListener('103', 1) end)");
        // Wrong argument types from Lua do not match any overload, so pcall returns false and the
        // binding's error message.
        Assert.False((bool)r[0]);
        Assert.Contains("invalid arguments to EventManager.AddDataEventListener!", (string)r[1]);
        StandIn.ApplicationPause(true);
        StandIn.ApplicationPause(false);
        // After removePause, the third pause adds nothing to got.
        CLuaLoader.luaEnv.DoString("removePause()");
        StandIn.ApplicationPause(true);
        // The window opens asynchronously, so the test waits for the child object before checking
        // the order of the recorded entries.
        Until(() => CUIManager.instance.m_BottomWindow.transform.Find("downloadwidget") != null);
        Assert.Equal("table gift, pause 0, pause 1, window downloadwidget", CLuaLoader.luaEnv.DoString("return table.concat(got, ', ')")[0]);
    }
}
