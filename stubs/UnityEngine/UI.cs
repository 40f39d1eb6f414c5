// Stand-in for Unity's uGUI (UnityEngine.UI): the components' state and UnityEvents, with no drawing and no layout.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : MonoBehaviour
    {
        static Material s_DefaultMaterial;
        Material m_Material;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        // null stands for the default UI material.
        public Material material
        {
            get
            {
                if (m_Material) return m_Material;
                if (!s_DefaultMaterial) s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                return s_DefaultMaterial;
            }
            set { m_Material = value; }
        }

        // Screen rectangle, stand-in only: the rect shifted by the localPositions up the parent chain (anchors and scale ignored).
        internal static Rect ScreenRect(Transform t)
        {
            Rect r = ((RectTransform)t).rect;
            for (; t != null; t = t.parent)
            {
                r.x += t.localPosition.x;
                r.y += t.localPosition.y;
            }
            return r;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    // Events are [NonSerialized]: Instantiate gives a copy fresh events, as Unity drops runtime listeners.
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// No input is handled here, so clicks and submits do not raise onClick as they do on
        /// Unity's Button.
        /// </summary>
        [NonSerialized] public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        float m_Value;
        [NonSerialized] public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                // Clamped to 0 to 1 every time, where Unity clamps to the slider's minValue and
                // maxValue.
                value = Mathf.Clamp01(value);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : MonoBehaviour
    {
        bool m_IsOn;
        [NonSerialized] public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData { public string text; }

        int m_Value;
        public List<OptionData> options = new List<OptionData>();
        [NonSerialized] public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData { text = t });
        }
    }

    public class InputField : MonoBehaviour
    {
        string m_Text = "";
        [NonSerialized] public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        [NonSerialized] public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == m_Text) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        Vector2 m_PrevPosition;
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        [NonSerialized] public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

        void LateUpdate()
        {
            if (content == null) return;
            Vector2 p = content.anchoredPosition;
            if (p.x == m_PrevPosition.x && p.y == m_PrevPosition.y) return;
            m_PrevPosition = p;
            Rect view = Graphic.ScreenRect(transform), c = Graphic.ScreenRect(content);
            onValueChanged.Invoke(new Vector2(Normalized(view.x, view.width, c.x, c.width), Normalized(view.y, view.height, c.y, c.height)));
        }

        // As Unity's normalizedPosition: 0 at the content's start, 1 at its end.
        static float Normalized(float viewMin, float viewSize, float contentMin, float contentSize)
        {
            if (contentSize <= viewSize) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }
    }

    /// <summary>
    /// Does no clipping, unlike Unity's Mask, which clips its children to its graphic.
    /// </summary>
    public class Mask : MonoBehaviour { }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    /// <summary>
    /// Casts no rays, where Unity's GraphicRaycaster finds the graphics under a pointer.
    /// </summary>
    public class GraphicRaycaster : MonoBehaviour { }

    public static class LayoutRebuilder
    {
        // There are no layout groups here, so there is nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
