/*
 * Tests the C# parts that call into Lua or are called from it. UIManager forwards page requests to
 * the Lua PageManager and runs a waiting action on CallBack. Common and GameObjectPool are used
 * through Lua bindings, and LuaBehaviour and TextLangHelper are taken through their lifecycles.
 * The Lua state is shared across tests, so globals carry a Tl prefix and a replaced Lua function
 * is put back in a finally block.
 */
using System;
using BelmeRio;
using LuaInterface;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class UIManagerTests
{
    [Fact]
    public void PagesCallPageManagerAndCallBackRunsTheWaitingAction()
    {
        var ui = LuaHelper.GetUIManager();
        var r = Game.Run("local t = {} return t, tostring(t)");
        int n = 0;
        Action a = () => n++;
        var f = (LuaFunction)Game.Run("TlF = 0 return function() TlF = TlF + 1 end")[0];
        ui.ShowPage("tl_a", 2, (LuaTable)r[0], a, f);
        ui.ReplacePage("tl_b", 1, (LuaTable)r[0], a);
        ui.HidePage("tl_c", a, f);
        ui.HideAllPage(a);
        // Each log line joins the call name, the page, the number and the table's tostring with
        // tabs.
        Assert.Contains("PageManager.ShowPage\ttl_a\t2\t" + r[1], Game.Log);
        Assert.Contains("PageManager.ReplacePage\ttl_b\t1\t" + r[1], Game.Log);
        Assert.Contains("PageManager.HidePage\ttl_c", Game.Log);
        Assert.Contains("PageManager.HideAllPage", Game.Log);
        // Each pending action runs once and is then dropped, so the repeated tl_a adds nothing: 4
        // in all. The Lua function passed to ShowPage and HidePage was called twice.
        foreach (var p in new[] { "tl_a", "tl_b", "tl_c", "HideAllPage", "tl_a" }) ui.CallBack(p);
        Assert.Equal(4, n);
        Assert.Equal(2.0, Game.Run("return TlF")[0]);

        var go = new GameObject("tl_page");
        // PageManager.GetPage is swapped for a stub that returns go, and it is restored in finally
        // so later tests see the real one.
        Game.Run("local g = ... TlOld = PageManager.GetPage PageManager.GetPage = function(p) return p == 'tl_page' and g or nil end", go);
        try { Assert.Same(go, ui.GetPage("tl_page")); }
        finally { Game.Run("PageManager.GetPage = TlOld"); }
    }

    [Fact]
    public void ASecondRequestReplacesThePendingOneAndCallBackFreesItFirst()
    {
        var ui = LuaHelper.GetUIManager();
        int n = 0;
        ui.ShowPage("tl_d", 0, null, () => n += 10);
        // HidePage on the same page replaces the action pending from ShowPage, so only the +1
        // runs.
        ui.HidePage("tl_d", () => n++);
        Assert.Contains("PageManager.HidePage\ttl_d", Game.Log);
        // A CallBack for a page with nothing pending does nothing.
        ui.CallBack("tl_none");
        ui.CallBack("tl_d");
        Assert.Equal(1, n);
        n = 0;
        // The action itself calls HidePage on its own page; n stays 1 after two CallBacks, so the
        // pending entry must be cleared before the action runs.
        ui.ShowPage("tl_e", 0, null, () => { n++; ui.HidePage("tl_e"); });
        ui.CallBack("tl_e");
        ui.CallBack("tl_e");
        Assert.Equal(1, n);
        Assert.Contains("PageManager.HidePage\ttl_e", Game.Log);
    }
}

[Collection("Game")]
public class LuaBindingTests
{
    class Host : MonoBehaviour { }

    [Fact]
    public void CommonAndGameObjectPoolWorkFromLua()
    {
        var root = new GameObject("tl_root");
        var deep = new GameObject("tl_deep");
        new GameObject("tl_mid").transform.SetParent(root.transform);
        deep.transform.SetParent(root.transform.GetChild(0));
        var r = Game.Run(@"local g, t = ... local c = Common.GetInstance
return c:FindChildGameObjectByName(g, 'tl_deep'), c:FindChildGameObjectByName(g, 'x'), c:IEScaleUp(t, 2, 0.2),
Common.ScaleUpRate, Common.ScaleUpTime, Common.ScaleDownRate, Common.ScaleDownTime", root, deep.transform);
        Assert.Same(deep, r[0]);
        Assert.Null(r[1]);
        // Numbers come back from Lua as doubles, hence the cast through double before float.
        Assert.Equal(new[] { Common.ScaleUpRate, Common.ScaleUpTime, Common.ScaleDownRate, Common.ScaleDownTime }, Array.ConvertAll(new[] { r[3], r[4], r[5], r[6] }, o => (float)(double)o));
        // IEScaleUp only returns an IEnumerator, so the empty Host is added to give it a
        // MonoBehaviour that runs the coroutine.
        root.AddComponent<Host>().StartCoroutine((System.Collections.IEnumerator)r[2]);
        Game.Frames(3);
        float s = deep.transform.localScale.x;
        // After 3 frames (0.1 s of the 0.2 s) the scale is partway; after 8 frames it ends at
        // exactly 2.
        Assert.True(s > 1 && s < 2);
        Game.Frames(5);
        Assert.Equal(Vector3.one * 2, deep.transform.localScale);

        var parent = new GameObject("tl_pool").transform;
        Game.Run("TlPool = BelmeRio.GameObjectPool.New(...) TlPool:Get()", new GameObject("tl_prefab"), parent, 3, 2);
        // With these arguments, one Get leaves two children under parent.
        Assert.Equal(2, parent.childCount);
        // Remove puts b back, so the next Get hands back b; with three out, a further Get returns
        // nil and the parent holds 3 children.
        r = Game.Run("local p = TlPool local b = p:Get() local c = p:Get() p:Remove(b) return p:Get(), c, p:Get(), b");
        Assert.Equal(3, parent.childCount);
        Assert.Same(r[3], r[0]);
        Assert.Null(r[2]);
        Assert.True(((GameObject)r[0]).activeSelf);
    }

    [Fact]
    public void WrapErrorsAreLuaErrorsAndLuaGoesOn()
    {
        // Wrong constructor arguments raise a Lua error that pcall catches with this message, and
        // the state still runs code afterwards.
        var r = Game.Run(@"local g = ... local _, m = pcall(function() BelmeRio.GameObjectPool.New(g) end) return m", new GameObject("tl_err"));
        Assert.Equal("invalid arguments to ctor method: BelmeRio.GameObjectPool.New", r[0]);
        Assert.Equal(2.0, Game.Run("return 1 + 1")[0]);
    }
}

[Collection("Game")]
public class LuaComponentTests
{
    [Fact]
    public void LuaBehaviourRunsItsLuaClassAndTextLangHelperReachesLua()
    {
        var go = new GameObject("tl_lb");
        var cls = (LuaTable)Game.Run(@"local C = {} C.__index = C
function C.New(cls, go) TlN = (TlN or 0) + 1 return setmetatable({go = go, n = TlN}, cls) end
function C:Start() TlS = self.go end
function C:OnDestroy() TlD = self.n end
return C")[0];
        LuaHelper.AddLuaBehaviour(go).SetLuaClass(cls);
        // SetLuaClass does not call Start; Start runs on the next frame.
        Assert.Null(Game.Run("return TlS")[0]);
        Game.Frames(1);
        Assert.Same(go, Game.Run("return TlS")[0]);
        LuaHelper.ResLuaBehaviour(go);
        UnityEngine.Object.Destroy(go);
        Game.Frames(1);
        // TlD is 2, so the instance that received OnDestroy is the second one New built, after
        // ResLuaBehaviour.
        Assert.Equal(2.0, Game.Run("return TlD")[0]);

        var plain = new GameObject("tl_plain");
        LuaHelper.AddLuaBehaviour(plain);
        // Without a Lua class, ResLuaBehaviour removes the component, but only after a frame has
        // passed.
        LuaHelper.ResLuaBehaviour(plain);
        Assert.True(plain.GetComponent<LuaBehaviour>() != null);
        var text = new GameObject("tl_text");
        text.AddComponent<TextLangHelper>();
        // TextLangHelper reports to Lua on its first frame, not when it is added.
        Assert.DoesNotContain("AddLuaComponentHelper\t" + text, Game.Log);
        Game.Frames(1);
        Assert.True(plain.GetComponent<LuaBehaviour>() == null);
        Assert.Contains("AddLuaComponentHelper\t" + text, Game.Log);
    }
}
