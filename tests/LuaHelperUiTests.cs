/*
 * Drives the static LuaHelper API from C# the way Lua would call it. F makes the LuaFunction
 * callbacks, which store their argument in the Lua table TUI, and V reads the stored values back.
 * The tests cover UI events, file I/O under Util.DataPath, tweens advanced with Game.Frames,
 * materials and shaders, blur and colour masks, and CallCSLite commands. They also cover touch
 * hit-testing, screen setup, a sprite fetched from a local HTTP listener, and a few small helpers.
 * World sets up the tagged cameras and UIRoot that some helpers look up, and only the first call
 * does the work.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelmeRio;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static BelmeRio.LuaHelper;

[Collection("Game")]
public class LuaHelperUiTests
{
    /// <summary>
    /// Each call returns a fresh Lua closure bound to key k; numbers stored through it come back
    /// from V as doubles, as Lua numbers do.
    /// </summary>
    static LuaFunction F(string k) => (LuaFunction)Game.Run("TUI=TUI or {} local k=... return function(v) TUI[k]=v end", k)[0];
    static object V(string k) => Game.Run("return TUI[...]", k)[0];

    // LuaHelper caches these in static fields: made once, never destroyed.
    static EL_BlurScreen blur;
    static void World()
    {
        if (blur) return;
        blur = new GameObject("tui_UICamera", typeof(Camera)) { tag = "UICamera" }.AddComponent<EL_BlurScreen>();
        new GameObject("tui_MainCamera", typeof(Camera)) { tag = "MainCamera" };
        // UIRoot gets scaleFactor 2, which is why the blur layer and RootSize later come out at
        // half the screen size.
        new GameObject("tui_UIRoot", typeof(Canvas), typeof(CanvasScaler), typeof(EventSystem)) { tag = "UIRoot" }.GetComponent<Canvas>().scaleFactor = 2;
    }

    [Fact]
    public void UiEventsCallLua()
    {
        var go = new GameObject("tui_ui", typeof(Button));
        go.AddComponent<SoundEffectHelper>().soundName = "tui_snd";
        AddButtonEvent(go, F("btn"));
        // Nothing is logged before the first click, so the sound line comes from the click itself;
        // two invokes give exactly two lines.
        Assert.DoesNotContain("SoundMgr.OnButtonOnClicked\ttui_snd", Game.Log);
        go.GetComponent<Button>().onClick.Invoke();
        go.GetComponent<Button>().onClick.Invoke();
        Assert.Same(go, V("btn"));
        Assert.Equal(2, Game.Log.Count(l => l == "SoundMgr.OnButtonOnClicked\ttui_snd"));
        SetButtonClick(go, F("set"));
        go.GetComponent<Button>().onClick.Invoke();
        Assert.Same(go, V("set"));
        // Null targets must be ignored without throwing.
        AddButtonEvent(null, F("x"));
        AddSliderEvent(null, F("x"));
        RemoveSliderEvent(null);

        var s = go.AddComponent<Slider>();
        AddSliderEvent(s, F("sl"));
        s.value = 0.25f;
        RemoveSliderEvent(s);
        s.value = 0.5f;
        // After RemoveSliderEvent the change to 0.5 no longer reaches Lua, so the stored value
        // stays 0.25.
        Assert.Equal(0.25, V("sl"));

        var t = go.AddComponent<Toggle>();
        ToggleAddListener(t, F("tg"));
        t.isOn = true;
        Assert.Equal(true, V("tg"));
        // The toggle reports its sound through the same SoundEffectHelper, with a toggle-specific
        // log line.
        Assert.Contains("SoundMgr.OnToggleClicked\ttui_snd", Game.Log);

        var d = go.AddComponent<Dropdown>();
        SetDropDownOptions(d, (LuaTable)Game.Run("return {'a', 'b', 'c'}")[0]);
        SetDropDownCallback(d, F("dd"));
        // The options keep the order of the Lua array, and the chosen index reaches Lua as a
        // number, hence 2.0.
        d.value = 2;
        Assert.Equal("a b c", string.Join(" ", d.options.Select(o => o.text)));
        Assert.Equal(2.0, V("dd"));

        var i = go.AddComponent<InputField>();
        AddInputFieldEvent(i, F("iv"), F("ie"));
        i.text = "hi";
        // The first callback receives the edited text and the second receives the end-edit value.
        i.onEndEdit.Invoke("end");
        Assert.Equal("hi", V("iv"));
        Assert.Equal("end", V("ie"));

        var sr = new GameObject("tui_sv").AddComponent<ScrollRect>();
        ((RectTransform)sr.transform).sizeDelta = new Vector2(100, 100);
        sr.content = (RectTransform)new GameObject("tui_content").transform;
        sr.content.SetParent(sr.transform);
        sr.content.sizeDelta = new Vector2(100, 300);
        sr.content.anchoredPosition = new Vector2(0, 50);
        // The content is 300 tall in a 100 viewport, so 200 units can scroll; the expected 0.25
        // matches 50 of those 200 after one frame of layout.
        AddCallbackForScrollRect(sr, F("sc"));
        Game.Frames(1);
        Assert.Equal(0.25f, ((Vector2)V("sc")).y, 4);

        ObjAddEventListener(go, EventTriggerListenerType.PointerClick, F("ev"));
        // ObjAddEventListener must attach a component that implements IPointerClickHandler;
        // calling it directly passes go to Lua.
        go.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Same(go, V("ev"));
        GameObject.Destroy(go);
        GameObject.Destroy(sr.gameObject);
    }

    [Fact]
    public void LocalFilesUnderDataPath()
    {
        // Paths are relative to Util.DataPath; both folders are cleared first so leftovers from
        // earlier runs cannot change the results.
        RemoveDirectoryFromDisk("/tui");
        RemoveDirectoryFromDisk("/ChatRecord/90417");
        // A missing folder lists as null, whereas an existing folder with no files lists as empty.
        Assert.Null(GetAllFilenamesInDirectory("/tui"));
        Assert.Empty(LoadLuaBytesFromDisk("/tui/a/b.bin").buffer);
        // WriteBytesToDisk has to create the missing /tui/a folders itself.
        WriteBytesToDisk("/tui/a/b.bin", new byte[] { 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, LoadBytesFromDisk("/tui/a/b.bin"));
        Assert.Equal(new[] { "b.bin" }, GetAllFilenamesInDirectory("/tui/a"));
        // Only files are listed, so /tui, which holds just the folder a, comes back empty.
        Assert.Empty(GetAllFilenamesInDirectory("/tui"));
        CreateFileFolder(Util.DataPath + "/tui/c");
        Assert.True(Directory.Exists(Util.DataPath + "/tui/c"));
        RemoveFileFromDisk("/tui/a/b.bin");
        // Removing a file that is already gone must not throw.
        RemoveFileFromDisk("/tui/a/b.bin");
        Assert.Empty(GetAllFilenamesInDirectory("/tui/a"));
        // A missing chat file reads as an empty string but still creates ChatRecord/<id>; the file
        // is then found under the name with a .cr extension.
        Assert.Equal("", LoadChatFileFromDisk(90417, "x"));
        Assert.True(Directory.Exists(Util.DataPath + "/ChatRecord/90417"));
        File.WriteAllText(Util.DataPath + "/ChatRecord/90417/x.cr", "hi from 90417");
        Assert.Equal("hi from 90417", LoadChatFileFromDisk(90417, "x"));
        RemoveDirectoryFromDisk("/tui");
        Assert.False(Directory.Exists(Util.DataPath + "/tui"));
    }

    [Fact]
    public void TweensRunOverFrames()
    {
        var go = new GameObject("tui_tw", typeof(Text));
        var s = go.AddComponent<Slider>();
        var mat = new Material(Shader.Find("tui"));
        var f = Game.Run("TW={} return function(v) TW[#TW+1]=v end, function() TW.n=#TW end, function() TW.u=(TW.u or 0)+1 end");
        SetValueDoTween(go, 0, 10, 0.3f, "%");
        var per = new GameObject("tui_twp", typeof(Text)).GetComponent<Text>();
        // With the final true the text shows 12.34 rather than 12.345.
        SetValueDoTween(per.gameObject, 0, 12.345f, 0.3f, "", true);
        // DoTweenTo returns the id it was given; f[0] collects each value and f[1] records the
        // count when the tween completes.
        Assert.Equal("tui_id", CallCSLite("DoTweenTo", (LuaFunction)f[0], 0, 4, 0.3, "tui_id", f[1]));
        PlaySliderAnimation(s, 0.8f, 0.3f, (LuaFunction)f[2], F("sa"));
        MatDoProperty(mat, "_tui", 0, 1, 0.3f);
        // 13 frames at 1/30 s are about 0.43 s, past every 0.3 s duration, so every tween has
        // finished.
        Game.Frames(13);
        Assert.Equal("10%", go.GetComponent<Text>().text);
        Assert.Equal(1f, mat.GetFloat(Shader.PropertyToID("_tui")));
        Assert.Equal("12.34", per.text);
        Assert.Equal(0.8f, s.value);
        Assert.Same(s, V("sa"));
        // The last value is the end value 4, completion saw every update, and the slider callback
        // ran as many times as the value callback.
        Assert.Equal(new object[] { 4.0, true, true }, Game.Run("return TW[#TW], TW.n == #TW, TW.u == #TW"));
        GameObject.Destroy(go);
    }

    [Fact]
    public void MaterialsGrayMaskableAndShaders()
    {
        var root = new GameObject("tui_mat", typeof(Image), typeof(SpriteRenderer));
        var off = new GameObject("tui_off", typeof(Image));
        off.transform.SetParent(root.transform);
        off.SetActive(false);
        // Passing true includes the inactive child, so the asserts show that the gray calls reach
        // inactive images too.
        var imgs = root.GetComponentsInChildren<Image>(true);
        SetObjectGray(root, true);
        // Graying assigns the shared material from Resources; ungraying restores the default UI
        // shader.
        Assert.All(imgs, i => Assert.Same(Resources.Load("Material/GrayMaterial"), i.material));
        SetObjectGray(root, false);
        Assert.All(imgs, i => Assert.Equal("UI/Default", i.material.shader.name));

        var sr = root.GetComponent<SpriteRenderer>();
        SetSpritesGray(root, true);
        // Sprites get the maskable gray shader, and the gray keyword is turned on and off rather
        // than the shader being swapped back.
        Assert.Equal("Sprites/SpriteMaskableGray", sr.material.shader.name);
        Assert.True(sr.material.IsKeywordEnabled("_MAKEGRAY_ON"));
        SetSpritesGray(root, false);
        Assert.False(sr.material.IsKeywordEnabled("_MAKEGRAY_ON"));
        // MakeMaskableForSprites returns the materials it changed, here only the renderer's;
        // passing false turns the keyword off again.
        Assert.Same(sr.material, MakeMaskableForSprites(root).Single());
        Assert.True(sr.material.IsKeywordEnabled("_MASKABLE_ON"));
        MakeMaskableForSprites(root, false);
        Assert.False(sr.material.IsKeywordEnabled("_MASKABLE_ON"));
        Assert.Same(sr.material, MakeMaskableForParticles(root).Single());
        ReplaceShader(root, "tui/S");
        Assert.Same(Shader.Find("tui/S"), sr.material.shader);
        ReplaceShaderForUI(root, "tui/UI");
        Assert.All(imgs, i => Assert.Equal("tui/UI", i.material.shader.name));

        var tex = new Texture2D(1, 1);
        var im = imgs[0];
        im.sprite = Sprite.Create(tex, new Rect(), Vector2.zero);
        im.sprite.associatedAlphaSplitTexture = tex;
        im.canvasRenderer.SetAlphaTexture(tex);
        // RemoveAlphaTexture must clear the alpha texture set on the canvas renderer.
        RemoveAlphaTexture(im);
        Assert.Null(im.canvasRenderer.alphaTexture);
        GameObject.Destroy(root);
    }

    [Fact]
    public void BlurColorMaskAndCapture()
    {
        World();
        var pt = new GameObject("tui_page").transform;
        var c = new Color(0, 0, 0, 0.5f);
        // The blur lasts 0.1 s, so five frames (about 0.17 s) are enough for the finish callback,
        // which must run exactly once.
        StartGradualBlurWithBlurMask(pt, (LuaFunction)Game.Run("BL=0 return function() BL=BL+1 end")[0], 0.1f, 1, 1, 1, c);
        var img = pt.Find("BLUR_LAYER").GetComponent<Image>();
        Assert.False(img.raycastTarget);
        // BLUR_LAYER ignores raycasts and is half the screen because UIRoot's scaleFactor is 2.
        Assert.Equal(new Vector2(Screen.width / 2f, Screen.height / 2f), img.rectTransform.sizeDelta);
        Game.Frames(5);
        Assert.Equal(1.0, Game.Run("return BL")[0]);
        // A second start reuses the existing layer, leaving one child.
        StartGradualBlurWithBlurMask(pt, null, 0.1f, 1, 1, 1, c);
        Assert.Equal(1, pt.childCount);
        StopGradualBlur();

        ShowColorMask(pt, c);
        // Showing the mask again keeps a single BLACK_MASK placed first and updates its colour to
        // white; the blur layer remains as the second child.
        ShowColorMask(pt, Color.white);
        var mask = pt.GetChild(0).GetComponent<Image>();
        Assert.Equal("BLACK_MASK", mask.name);
        Assert.Equal(2, pt.childCount);
        Assert.Equal(1f, mask.color.r);
        Assert.True(mask.raycastTarget);
        GameObject.Destroy(pt.gameObject);
    }

    [Fact]
    public void CallCSLiteSceneUrlLayerRawImage()
    {
        SceneManager.LoadScene("tui_scene");
        Assert.Equal("tui_scene", CallCSLite("GetSceneName", null));
        // Only the http URL is opened and logged; a plain string is not.
        CallCSLite("OpenURL", null, "http://tui.test/");
        CallCSLite("OpenURL", null, "tui");
        Assert.Contains("OpenURL http://tui.test/", Game.Log);
        Assert.DoesNotContain("OpenURL tui", Game.Log);

        var go = new GameObject("tui_layer", typeof(GraphicRaycaster), typeof(RawImage));
        var child = new GameObject("tui_child");
        child.transform.SetParent(go.transform);
        // ChangeLayer reaches the children; the raycaster stays enabled for layer 5 and is
        // disabled for layer 0.
        CallCSLite("ChangeLayer", null, go, 5.0);
        Assert.Equal(5, child.layer);
        Assert.True(go.GetComponent<GraphicRaycaster>().enabled);
        CallCSLite("ChangeLayer", null, go, 0.0);
        Assert.False(go.GetComponent<GraphicRaycaster>().enabled);

        // SetRawImage gives "0" when the sprite is found, "-1" when the name is not found, and an
        // empty string for an object without a RawImage.
        Assert.Equal("0", CallCSLite("SetRawImage", null, go, "ui_common", "icon", "tui"));
        Assert.Equal("icon", go.GetComponent<RawImage>().texture.name);
        Assert.Equal("-1", CallCSLite("SetRawImage", null, go, "ui_common", "cell", "tui"));
        Assert.Equal("", CallCSLite("SetRawImage", null, child, "ui_common", "icon", "tui"));
        GameObject.Destroy(go);
    }

    [Fact]
    public void PointerAndScreen()
    {
        World();
        var plot = new GameObject("UIPlot");
        // The plot sits at 5000,5000 so that only these objects lie under the test touches.
        plot.transform.localPosition = new Vector3(5000, 5000, 0);
        var mid = (RectTransform)new GameObject("tui_mid").transform;
        mid.SetParent(plot.transform);
        var icon = new GameObject("icon", typeof(Image));
        icon.transform.SetParent(mid);
        ((RectTransform)icon.transform).sizeDelta = new Vector2(10, 10);
        try
        {
            // The touch at 5001 falls inside the 10 by 10 icon centred at 5000, so it is on UI and
            // ClickOnPlot holds.
            Input.touches.Add(new Touch { position = new Vector2(5001, 5001) });
            Assert.True(IsActionOnUI());
            Assert.True(ClickOnPlot());
            var cover = new GameObject("tui_cover", typeof(Image));
            cover.transform.SetParent(plot.transform);
            ((RectTransform)cover.transform).sizeDelta = new Vector2(4, 4);
            // The 4 by 4 cover also contains 5001, giving two hits, and ClickOnPlot then fails.
            Assert.Equal(2, GetUICount());
            Assert.False(ClickOnPlot());
            // 5006 lies past the icon's half-width of 5, so nothing is hit.
            Input.touches[0] = new Touch { position = new Vector2(5006, 5006) };
            Assert.False(IsActionOnUI());
        }
        finally { Input.touches.Clear(); GameObject.Destroy(plot); }
        Assert.False(IsActionOnUI());

        Assert.Equal(new Vector2(Screen.width / 2f, Screen.height / 2f), RootSize());
        var root = GameObject.FindGameObjectWithTag("UIRoot");
        SetCanvasScaler(root, 2);
        // Scale 2 selects a 720 by 1280 reference resolution and portrait; scale 1 switches to
        // landscape left.
        Assert.Equal(new Vector2(720, 1280), root.GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        SetCanvasScaler(root, 1);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }

    [Fact]
    public void WebRequestAndSpriteFromUrl()
    {
        // Binding port 0 and then stopping gives a free port for HttpListener.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        var png = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2 };
        var h = new HttpListener();
        h.Prefixes.Add(url);
        h.Start();
        // The background thread answers every request with the same bytes until Close makes
        // GetContext throw, which ends the loop.
        new Thread(() =>
        {
            try
            {
                for (HttpListenerContext c; (c = h.GetContext()) != null; c.Response.Close())
                {
                    c.Response.OutputStream.Write(png, 0, png.Length);
                }
            }
            catch { }
        }) { IsBackground = true }.Start();
        var mb = new GameObject("tui_web").AddComponent<SoundEffectHelper>();
        try
        {
            RequestSpriteFromURL(mb, url + "tui.png", F("sp"));
            // Polls for up to 200 frames, sleeping between them so the download can progress.
            for (int i = 0; i < 200 && V("sp") == null; i++) { Game.Frames(1); Thread.Sleep(10); }
            Assert.Equal(new Rect(0, 0, 3, 2), ((Sprite)V("sp")).rect);
        }
        finally { h.Close(); GameObject.Destroy(mb.gameObject); }
    }

    [Fact]
    public void RestOfLuaHelper()
    {
        Assert.Equal("558556201877509", GetUidByNum("5"));
        Assert.Equal(new Vector3Int(2, -3, 4), GetVector3Int(new Vector3(2, -3, 4)));
        // The buffer reaches Lua as a string, and its length is logged.
        OnCallLuaFunc(new LuaByteBuffer(Encoding.ASCII.GetBytes("abc")), F("buf"));
        Assert.Equal("abc", V("buf"));
        Assert.Contains("OnCallLuaFunc length:>>3", Game.Log);
        Assert.Same(typeof(LuaHelper), LuaHelper.GetType("BelmeRio.LuaHelper"));
        // An unknown type name gives null instead of throwing.
        Assert.Null(LuaHelper.GetType("tui.None"));
    }
}
