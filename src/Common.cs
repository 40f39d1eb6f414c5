/*
 * Reached through the lazily created GetInstance. Each fade method captures its start values and
 * target components when called. It returns an enumerator over Over, which applies progress frame
 * by frame once the caller runs it, for example with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用工具：查找子物体，缩放、颜色和透明度渐变的协程
/// </summary>
public class Common
{
    public const float ScaleUpRate = 1.5f;
    public const float ScaleUpTime = 0.2f;
    public const float ScaleDownRate = 0.8f;
    public const float ScaleDownTime = 0.5f;

    private static Common instance;

    public static Common GetInstance
    {
        get
        {
            if (instance == null)
                instance = new Common();
            return instance;
        }
    }

    /// <summary>
    /// 深度优先查找名字为name的子物体，找不到返回null
    /// </summary>
    public GameObject FindChildGameObjectByName(GameObject parent, string name)
    {
        // Children are checked in order, and each child's whole subtree is searched before the
        // next sibling. So if child A holds an X and sibling B is named X, A's X is returned.
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child = parent.transform.GetChild(i).gameObject;
            if (child.name == name)
                return child;
            GameObject found = FindChildGameObjectByName(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public IEnumerator IEScaleUp(Transform transform, float scaleup, float uptime)
    {
        Vector3 from = transform.localScale, to = Vector3.one * scaleup;
        return Over(uptime, k => transform.localScale = k < 1 ? Vector3.Lerp(from, to, k) : to);
    }

    public IEnumerator IEScaleDown(Transform transform, float scaledown, float downtime)
    {
        // This is the same tween as scaling up; only the size and time differ, and the target is a
        // uniform scale of scaledown.
        return IEScaleUp(transform, scaledown, downtime);
    }

    public IEnumerator IEColorChange_Slow(Graphic ui, Color color, Color color2, float overTime, bool bChildrenObj)
    {
        Graphic[] graphics = bChildrenObj ? ui.GetComponentsInChildren<Graphic>() : new[] { ui };
        return Over(overTime, k =>
        {
            foreach (Graphic g in graphics)
                g.color = k < 1 ? Color.Lerp(color, color2, k) : color2;
        });
    }

    public IEnumerator IEAlphaChange_Slow(Graphic target, float old_alpha, float new_alpha, float overTime, bool bChildrenObj)
    {
        Graphic[] graphics = bChildrenObj ? target.GetComponentsInChildren<Graphic>() : new[] { target };
        return Over(overTime, k =>
        {
            foreach (Graphic g in graphics)
            {
                Color c = g.color;
                // Only alpha changes, so each graphic keeps its own colour.
                c.a = k < 1 ? Mathf.Lerp(old_alpha, new_alpha, k) : new_alpha;
                g.color = c;
            }
        });
    }

    public IEnumerator IEUIAlphaChange_Show(CanvasGroup cg, float old_alpha, float new_alpha)
    {
        // Runs for ScaleUpTime, 0.2 seconds.
        return Over(ScaleUpTime, k => cg.alpha = k < 1 ? Mathf.Lerp(old_alpha, new_alpha, k) : new_alpha);
    }

    // 每帧按经过的时间比例调用一次apply，最后以1结束
    private static IEnumerator Over(float time, Action<float> apply)
    {
        // t starts at 0, so the first frame applies 0. For a time of 0.2 at 30 frames a second,
        // about six steps run before the final 1. A time of 0 or less applies 1 at once.
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            apply(t / time);
            yield return null;
        }
        apply(1);
    }
}
