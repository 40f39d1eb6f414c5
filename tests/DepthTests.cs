/*
 * Checks how UIDepth and the LuaHelper order calls assign sorting orders: in UI mode through a
 * Canvas, and in non-UI mode through SpriteRenderers, SpriteOrderUtil offsets and
 * EL_RelativeOrderController offsets. Each test builds a small hierarchy with Go and runs one
 * frame with Game.Frames so the components set themselves up. It then reads the orders back with
 * O.
 */
using BelmeRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class DepthTests
{
    /// <summary>
    /// Builds a named GameObject with the given components and parents it only when p is non-null,
    /// so a null p gives a root object.
    /// </summary>
    static GameObject Go(string n, GameObject p, params System.Type[] t)
    {
        var g = new GameObject(n, t);
        if (p) g.transform.SetParent(p.transform);
        return g;
    }

    static int O(GameObject g) { return g.GetComponent<SpriteRenderer>().sortingOrder; }

    [Fact]
    public void UIDepthSetsTheCanvasOrderRaycasterAndTexCoord1()
    {
        var go = Go("tnetUI", null);
        var c = Go("tnetUIc", go);
        var d = go.AddComponent<UIDepth>();
        d.order = 7;
        d.needPassTexcoord1 = true;
        // The Canvas, raycaster and shader channel are checked only after a frame, so UIDepth is
        // expected to apply them during its startup rather than when order is set.
        Game.Frames(1);
        var cv = go.GetComponent<Canvas>();
        Assert.True(cv.overrideSorting);
        Assert.Equal(7, cv.sortingOrder);
        Assert.Equal(AdditionalCanvasShaderChannels.TexCoord1, cv.additionalShaderChannels);
        Assert.NotNull(go.GetComponent<GraphicRaycaster>());
        LuaHelper.SetUIOrder(go, 9);
        Assert.Equal(9, cv.sortingOrder);
        Assert.Equal(9, LuaHelper.GetUIOrder(go));
        // The child has no Canvas of its own, so GetUIOrder gives 0, while GetUIOrderInParent
        // walks up and finds the parent's 9.
        Assert.Equal(0, LuaHelper.GetUIOrder(c));
        Assert.Equal(9, LuaHelper.GetUIOrderInParent(c));
        Object.Destroy(go);
    }

    [Fact]
    public void NonUIDepthOrdersRenderersSpriteOrderUtilsAndRelativeControllers()
    {
        var go = Go("tnetNU", null);
        var a = Go("tnetNUa", go, typeof(SpriteRenderer));
        var b = Go("tnetNUb", go, typeof(SpriteRenderer));
        var r = Go("tnetNUr", go, typeof(SpriteRenderer), typeof(EL_RelativeOrderController));
        var s = b.AddComponent<SpriteOrderUtil>();
        s.referenceObj = a;
        s.orderOffset = 2;
        // b is inactive on purpose: the expected 7 shows that the offset still reaches inactive
        // renderers.
        b.SetActive(false);
        r.GetComponent<EL_RelativeOrderController>().relativeOrder = 3;
        var d = go.AddComponent<UIDepth>();
        d.isUI = false;
        d.order = 5;
        Game.Frames(1);
        Assert.Null(go.GetComponent<Canvas>());
        // a takes the depth 5, b gets a's 5 plus orderOffset 2 = 7, and r still reads 5 before its
        // relative offset is counted.
        Assert.Equal(new[] { 5, 7, 5 }, new[] { O(a), O(b), O(r) });
        d.order = 6;
        d.UpdateOrder();
        // After UpdateOrder with 6: a is 6, b is 6 + 2 = 8, and r is 6 + relativeOrder 3 = 9.
        Assert.Equal(new[] { 6, 8, 9 }, new[] { O(a), O(b), O(r) });
        Object.Destroy(go);
    }

    [Fact]
    public void LuaHelperOrderAndLayerCalls()
    {
        var o = Go("tnetL", null);
        var k = Go("tnetLk", o, typeof(SpriteRenderer));
        var g = Go("tnetLg", k, typeof(SpriteRenderer));
        k.SetActive(false);
        k.GetComponent<SpriteRenderer>().sortingLayerID = 3;
        // On a plain object, SetObjUIOrder adds a non-UI UIDepth and reaches the grandchild under
        // the inactive k. It gives that grandchild order 4 and moves it to layer 5, Unity's
        // built-in UI layer.
        LuaHelper.SetObjUIOrder(o, 4);
        Assert.False(o.GetComponent<UIDepth>().isUI);
        Assert.Null(o.GetComponent<Canvas>());
        Assert.Equal(4, O(g));
        Assert.Equal(5, g.layer);
        LuaHelper.GetRenders(o, 8);
        // After GetRenders with 8, k has order 8 and its sortingLayerID is reset to 0, while g
        // keeps 4.
        Assert.Equal(new[] { 8, 0, 4 }, new[] { O(k), k.GetComponent<SpriteRenderer>().sortingLayerID, O(g) });
        LuaHelper.SetObjLayerHierarchy(o, "Water");
        // Water is Unity's built-in layer 4, and the change reaches the grandchild.
        Assert.Equal(4, g.layer);

        var r = Go("tnetLr", null, typeof(SpriteRenderer), typeof(EL_RelativeOrderController));
        r.GetComponent<EL_RelativeOrderController>().relativeOrder = 2;
        LuaHelper.SetObjUIOrder(r, 10);
        Assert.Null(r.GetComponent<UIDepth>());
        // With a relative controller no UIDepth is added, and the order is the given 10 plus
        // relativeOrder 2.
        Assert.Equal(12, O(r));
        LuaHelper.RefreshRelativeOrder(r, 20);
        Assert.Equal(22, O(r));
        r.transform.SetParent(Go("tnetLc", null, typeof(Canvas)).transform);
        r.transform.parent.GetComponent<Canvas>().sortingOrder = 30;
        LuaHelper.RefreshRelativeOrder(r.AddComponent<Image>(), 1);
        // Given a Graphic under a Canvas, the base becomes the canvas order: 30 + 1 +
        // relativeOrder 2 = 33.
        Assert.Equal(33, O(r));
        Object.Destroy(o);
        Object.Destroy(r.transform.parent.gameObject);
    }
}
