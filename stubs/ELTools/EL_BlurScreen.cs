// Stand-in for the maker's EL_BlurScreen: with no renderer the capture is a blank screen-sized texture, and the blur is only the fade.
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

public class EL_BlurScreen : MonoBehaviour
{
    Image img;
    Color from, to;
    float duration, elapsed;
    LuaFunction afterCapture;
    bool fading;

    /// <summary>intensity, blurRadius and samplerRate tune a blur shader that is not here.</summary>
    public void StartGradualBlur(string imageName, Image img, Color fadeTo, LuaFunction afterCapture, float blurTime, int intensity, int blurRadius, float samplerRate)
    {
        Texture2D shot = new Texture2D(Screen.width, Screen.height) { name = imageName };
        img.sprite = Sprite.Create(shot, new Rect(0, 0, shot.width, shot.height), new Vector2(0.5f, 0.5f));
        this.img = img;
        from = img.color;
        to = fadeTo;
        duration = blurTime;
        elapsed = 0;
        this.afterCapture = afterCapture;
        fading = true;
    }

    void Update()
    {
        if (!fading) return;
        elapsed += Time.deltaTime;
        if (img) img.color = Color.Lerp(from, to, duration > 0 ? elapsed / duration : 1);
        if (elapsed < duration) return;
        fading = false;
        if (afterCapture != null) afterCapture.Call();
    }

    public void StopBlur()
    {
        fading = false;
        if (img) img.sprite = null;
        img = null;
    }
}
