/*
 * Exercises a scroll list that creates only the cells in view and reports every bind and unbind to
 * a Lua table. Make builds a ScrollRect with a masked viewport and a handler. The Lua table
 * appends to its string s: "I" after init, "+i" when cell i is bound, "-i" when it is unbound, and
 * "F" once the first fill ends. The tests then move the content, call ScrollTo or SetCellCount,
 * and compare s and the cell positions.
 */
using BelmeRio;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class ScrollViewHandlerTests
{
    // 100x100 cells, 2 a line, a 300-long view: 8 cells shown
    static ScrollViewHandler Make(string n, bool hor, out LuaTable c, out RectTransform ct)
    {
        var go = new GameObject(n, typeof(ScrollRect));
        var sr = go.GetComponent<ScrollRect>();
        sr.horizontal = hor;
        sr.vertical = !hor;
        ct = sr.content = (RectTransform)new GameObject("c").transform;
        ct.SetParent(go.transform);
        var m = (RectTransform)new GameObject("m", typeof(Mask)).transform;
        m.SetParent(go.transform);
        // The mask's size sets the view. The scroll axis gets 300 and the cross axis 200, which
        // fits two 100-wide cells.
        m.sizeDelta = hor ? new Vector2(300, 200) : new Vector2(200, 300);
        var h = go.AddComponent<ScrollViewHandler>();
        h.cellWidth = h.cellHeight = 100;
        h.perLineMaxCount = 2;
        // Active cells are stored at their index, so GetItemByIndex can be compared with c[i].
        c = (LuaTable)Game.Run("local c={s=''} function c:AfterInitCallback() self.s=self.s..'I' end function c:ActiveCellCallback(g,i) self[i]=g self.s=self.s..'+'..i end function c:UnactiveCellCallback(g,i) self[i]=nil self.s=self.s..'-'..i end function c:FirstNotice() self.s=self.s..'F' end return c")[0];
        return h;
    }

    [Fact]
    public void ListBindsVisibleCellsScrollsAndUnbindsOnDestroy()
    {
        LuaTable c; RectTransform ct;
        var h = Make("svt_main", false, out c, out ct);
        h.Init(c, "ui_common", "cell", 4, 0);
        Game.Frames(1);
        Assert.Equal("", c["s"]);
        Game.Frames(1);
        Assert.Equal("I", c["s"]);
        h.SetCellCount(20);
        Game.Frames(7);
        // The first fill spreads over several frames rather than binding all cells at once.
        Assert.Equal("I+0+1+2+3+4+5+6", c["s"]);
        Game.Frames(1);
        Assert.Equal("I+0+1+2+3+4+5+6+7F", c["s"]);
        c["s"] = "";
        ct.anchoredPosition = new Vector2(0, 250);
        Game.Frames(1);
        Assert.Equal("-0-1-2-3+8+9+10+11", c["s"]);
        c["s"] = "";
        h.ScrollTo(15, false);
        Assert.Equal(new Vector2(0, 700), ct.anchoredPosition);
        Assert.Equal("-4-5-6-7-8-9-10-11+14+15+16+17+18+19", c["s"]);
        var g = h.GetItemByIndex(17);
        Assert.Same(c[17], g);
        Assert.Equal(new Vector3(100, -800, 0), g.transform.localPosition);
        // Cell 4 was unbound by the jump, so it has no item.
        Assert.Null(h.GetItemByIndex(4));
        c["s"] = "";
        // Destroying the object unbinds every active cell and destroys the cell objects as well.
        Object.Destroy(h);
        Object.Destroy(h.gameObject);
        Game.Frames(1);
        Assert.Equal("-14-15-16-17-18-19", c["s"]);
        Assert.True(!g);
    }

    [Fact]
    public void StartIndexOpensAtItsLine()
    {
        LuaTable c; RectTransform ct;
        var h = Make("svt_start", false, out c, out ct);
        h.Init(c, "ui_common", "cell", 0, 7);
        h.SetCellCount(20);
        Assert.Equal(new Vector2(0, 300), ct.anchoredPosition);
        Game.Frames(8);
        Assert.Equal("I+6+7+8+9+10+11+12+13F", c["s"]);
        Object.Destroy(h.gameObject);
    }

    [Fact]
    public void ContentSmallerThanTheViewKeepsEveryCell()
    {
        LuaTable c; RectTransform ct;
        var h = Make("svt_mini", false, out c, out ct);
        h.Init(c, "ui_common", "cell", 0, 0);
        h.SetCellCount(3);
        Game.Frames(3);
        // Three cells fill only two lines, which is less than the 300 view, so moving the content
        // unbinds nothing.
        ct.anchoredPosition = new Vector2(0, 150);
        Game.Frames(1);
        Assert.Equal("I+0+1+2F", c["s"]);
        Object.Destroy(h.gameObject);
    }

    [Fact]
    public void ShrinkingCountResetsTheContentAndUnbindsThePast()
    {
        LuaTable c; RectTransform ct;
        var h = Make("svt_shrink", false, out c, out ct);
        h.Init(c, "ui_common", "cell", 0, 0);
        h.SetCellCount(20);
        Game.Frames(8);
        ct.anchoredPosition = new Vector2(0, 250);
        Game.Frames(1);
        c["s"] = "";
        h.SetCellCount(5);
        Assert.Equal(Vector2.zero, ct.anchoredPosition);
        // The callbacks run inside SetCellCount: binds for 0–4 come first, then unbinds for the
        // old cells 5–11.
        Assert.Equal("+0+1+2+3+4-5-6-7-8-9-10-11", c["s"]);
        Object.Destroy(h.gameObject);
    }

    [Fact]
    public void HorizontalListScrollsAlongX()
    {
        LuaTable c; RectTransform ct;
        var h = Make("svt_hor", true, out c, out ct);
        h.Init(c, "ui_common", "cell", 0, 0);
        h.SetCellCount(20);
        Game.Frames(8);
        c["s"] = "";
        // A horizontal list scrolls with negative x. At -250 it mirrors the vertical case.
        ct.anchoredPosition = new Vector2(-250, 0);
        Game.Frames(1);
        Assert.Equal("-0-1-2-3+8+9+10+11", c["s"]);
        Assert.Equal(new Vector3(400, -100, 0), h.GetItemByIndex(9).transform.localPosition);
        h.ScrollTo(5, false);
        Assert.Equal(new Vector2(-200, 0), ct.anchoredPosition);
        Object.Destroy(h.gameObject);
    }
}
