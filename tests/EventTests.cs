using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 8: events through EventManager and its ListenEventManager.</summary>
public class EventTests : SceneTest
{
    [Fact]
    public void ImmediateListenersRunAtOnceAndQueuedOnesFromTheFrame()
    {
        var hub = Add<EventManager>().getSyncListenEventManager;
        var got = new List<string>();
        UserInfoChangeDelegate now = () => got.Add("now");
        hub.AddListener(1001, now);
        hub.AddListener(1001, now);
        hub.AddListener(1001, new UserInfoChangeDelegate(() => got.Add("queued")), true);
        hub.AddListener(1002, new UserInfoChangeDelegateBool(b => got.Add("bool " + b)), true);
        hub.AddListener<int>(1003, n => got.Add("int " + n));
        hub.NotifyListenerHasChange(1001);
        hub.NotifyListenerHasChange(1002, true);
        hub.NotifyListenerHasChange(1003, 7);
        Assert.Equal(new[] { "now", "int 7" }, got);
        hub.UpdateAction(1);
        Assert.Equal(new[] { "now", "int 7", "queued" }, got);
        Frames(1);
        Assert.Equal(new[] { "now", "int 7", "queued", "bool True" }, got);

        hub.RemoveListener(1001, now);
        got.Clear();
        hub.NotifyListenerHasChange(1001);
        Frames(1);
        Assert.Equal(new[] { "queued" }, got);
        Assert.Throws<InvalidCastException>(() => hub.NotifyListenerHasChange(1003, "text"));
    }

    [Fact]
    public void TheLuaFacingDataAndTableCallsAndAuthorizationLogin()
    {
        var events = Add<EventManager>();
        string data = null, login = null;
        object table = null;
        Action<string> handler = s => data = s;
        events.AddDataEventListener(1011, handler);
        events.NotifyDataEventListener(1011, "first");
        events.RemoveDataEventListener(1011, handler);
        events.NotifyDataEventListener(1011, "second");
        Assert.Equal("first", data);

        events.AddTableEventListener(1012, t => table = t);
        events.NotifyTableEventListener(1012, 42);
        Assert.Equal(42, table);

        events.AddDataEventListener(ListenConstCode.AUTHORIZATION_LOGIN, s => login = s + " " + PlayerPrefs.GetString("authorization_url"));
        events.AuthorizationLogin("https://login");
        Assert.Equal("https://login https://login", login);
    }
}
