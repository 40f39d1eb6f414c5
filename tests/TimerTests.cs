/*
 * Exercises a frame-driven timer component. It covers AddTimer with an interval and a repeat count
 * (-1 repeats until removed), RemoveTimer and ContainTimer, the C-key log, and named iOS
 * callbacks. Each Lua callback bumps a global counter. It can also run a C# action through
 * tostring on a Hook, which lets a callback remove timers while the timers update.
 */
using System;
using LuaInterface;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class TimerTests
{
    /// <summary>
    /// Lua's tostring calls ToString on the C# object, which runs A.
    /// </summary>
    class Hook { public Action A; public override string ToString() { A?.Invoke(); return ""; } }

    static LuaFunction F(string k, Action a = null) { return (LuaFunction)Game.Run("local k,h=... return function() _G[k]=(_G[k] or 0)+1 tostring(h) end", k, new Hook { A = a })[0]; }
    static object V(string k) { return Game.Run("return _G[...]", k)[0]; }

    static UpdateFunction New(string name)
    {
        var u = new GameObject(name).AddComponent<UpdateFunction>();
        // One frame lets the component start before any timer is added.
        Game.Frames(1);
        return u;
    }

    [Fact]
    public void AddTimerFiresAfterIntervalTimesAndRemoveTimerStopsIt()
    {
        var u = New("tnetT1");
        int id = u.AddTimer(F("tnetT"), 0.09f, 2);
        Game.Frames(2);
        // The 0.09 interval has not elapsed after two frames; the first fire comes on the third.
        Assert.Null(V("tnetT"));
        Game.Frames(1);
        Assert.Equal(1.0, V("tnetT"));
        Assert.True(u.ContainTimer(id));
        Game.Frames(3);
        Assert.Equal(2.0, V("tnetT"));
        // Once it has fired its two times, the timer is removed from the component.
        Assert.False(u.ContainTimer(id));
        Game.Frames(9);
        Assert.Equal(2.0, V("tnetT"));
        id = u.AddTimer(F("tnetU"), 0.01f, -1);
        Game.Frames(1);
        u.RemoveTimer(id);
        Assert.False(u.ContainTimer(id));
        Game.Frames(3);
        // Removed after one fire, the repeating timer stays at 1.
        Assert.Equal(1.0, V("tnetU"));
        UnityEngine.Object.Destroy(u.gameObject);
    }

    [Fact]
    public void RemovingATimerDoesNotRefireAnotherAndATimerMayRemoveItself()
    {
        var u = New("tnetT2");
        int b = 0, a = u.AddTimer(F("tnetP"), 0.09f, 2);
        // The lambda reads b after assignment, so this timer removes itself on its first fire
        // while timer a keeps firing.
        b = u.AddTimer(F("tnetR", () => u.RemoveTimer(b)), 0.09f, -1);
        Game.Frames(6);
        Assert.Equal(2.0, V("tnetP"));
        Assert.Equal(1.0, V("tnetR"));
        Assert.False(u.ContainTimer(b));
        a = u.AddTimer(F("tnetQ"), 0.09f, 1);
        // A timer removed right after it is added never fires, so only the 0.09 one counts.
        u.RemoveTimer(u.AddTimer(F("tnetQ"), 1f, 1));
        Game.Frames(9);
        Assert.Equal(1.0, V("tnetQ"));
        int c = u.AddTimer(F("tnetS"), 9f, 1);
        // D removes c long before c's 9-second interval ends.
        u.AddTimer(F("tnetD", () => u.RemoveTimer(c)), 0.09f, 1);
        Game.Frames(9);
        Assert.Equal(1.0, V("tnetD"));
        UnityEngine.Object.Destroy(u.gameObject);
    }

    [Fact]
    public void KeyCLogsTheNextCallbackAndIOSCallBackRunsTheLastAddedOnce()
    {
        var u = New("tnetT3");
        int id = u.AddTimer(F("tnetK"), 0.01f, 3);
        Input.PressKey(KeyCode.C);
        Game.Frames(3);
        Assert.Equal(3.0, V("tnetK"));
        // Pressing C logs exactly one entry, prefixed with the timer id and a full-width colon.
        Assert.Single(Game.Log.FindAll(x => x.StartsWith(id + "：")));
        u.AddiOSCallBack("tnet", F("tnetI1"));
        // A second add under the same name replaces the first.
        u.AddiOSCallBack("tnet", F("tnetI2"));
        u.iOSCallBack("tnet");
        // iOSCallBack runs the callback once and then drops it.
        u.iOSCallBack("tnet");
        Assert.Null(V("tnetI1"));
        Assert.Equal(1.0, V("tnetI2"));
        UnityEngine.Object.Destroy(u.gameObject);
    }
}
