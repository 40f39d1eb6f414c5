/*
 * Checks the resource manager through the calls Lua uses. The first test requests bundles and
 * named assets with a Lua callback, reads the assets back, clones instances, returns them to the
 * pool and releases everything by requester. The second test builds a fresh manager on a new
 * object. It shows that requests fail before initialization and that lookups still return null
 * afterwards, since nothing was loaded.
 */
using System.Linq;
using BelmeRio;
using LuaInterface;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class ResourceManagerTests
{
    [Fact]
    public void RequestsGetClonePoolAndRelease()
    {
        var rm = LuaHelper.GetResManager();
        object q = "res_tres", q2 = "res_tres2";
        // The callback copies its arguments into the Lua global T6, so later lines can read
        // exactly what the manager passed it.
        var cb = (LuaFunction)Game.Run("return function(...) T6={...} end")[0];
        Assert.True(rm.RequestAllAssets(new[] { "ui_common" }, q, cb));
        // T6 is read with no frame in between, so the callback has already run when
        // RequestAllAssets returns.
        Assert.Equal("ui_common", Game.Run("return T6[1]")[0]);
        var names = new[] { "cell", "icon" };
        var types = new[] { typeof(GameObject), typeof(Texture2D) };
        Assert.True(rm.RequestAssets("ui_common", names, types, q, cb));
        Assert.Equal(new object[] { "ui_common", names, types }, Game.Run("return T6[1],T6[2],T6[3]"));
        Assert.IsType<Texture2D>(rm.GetAsset("ui_common", "icon", typeof(Texture2D), q));
        Assert.Equal(names, rm.GetAssets("ui_common", q, null).Select(x => x.name).OrderBy(n => n));

        // The requester objects act as keys: a belongs to q and d belongs to q2.
        GameObject a = rm.CloneAsset("ui_common", "cell", q), d = rm.CloneAsset("ui_common", "cell", q2);
        rm.CancleRequest(q2);
        Game.Frames(1);
        // One frame after q2 is cancelled, its clone d is destroyed while a survives. Unity's bool
        // conversion is what tells the destroyed object apart.
        Assert.True(a && !d);
        // A null entry in the returned array is accepted.
        rm.ReturnClones("ui_common", "cell", new[] { a, null });
        rm.ReturnBundleByName(q, "ui_common");
        rm.ReturnAllByRequester(q, true, true);
        rm.UnloadUnusedAssets();
    }

    [Fact]
    public void NothingWorksUntilInitializedAndInitializeRunsOnce()
    {
        var go = new GameObject("res_tres_fresh");
        var rm = go.AddComponent<ResourceManager>();
        Assert.False(rm.RequestAllAssets(new[] { "ui_common" }, go, null));
        rm.Initialize("StreamingAssets", null);
        Assert.False(rm.RequestAssets("ui_common", new[] { "cell" }, null, go, null));
        Assert.Null(rm.GetAsset("ui_common", "cell", null, go));
        Assert.Null(rm.GetAssets("ui_common", go, null));
        Assert.Null(rm.CloneAsset("ui_common", "cell", go));
        // Initialize adds no ELTools.ResourceManager component to the object.
        Assert.Null(go.GetComponent<ELTools.ResourceManager>());
        bool again = false;
        // The shared manager is already initialized, so a second Initialize never invokes its
        // callback.
        LuaHelper.GetResManager().Initialize("StreamingAssets", () => again = true);
        Assert.False(again);
        Object.Destroy(go);
    }
}
