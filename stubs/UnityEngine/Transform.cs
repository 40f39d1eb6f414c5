// Stand-in for Unity's Transform and RectTransform: the hierarchy and local placement, with no world space.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get { return m_parent; } }
        public int childCount { get { return children.Count; } }

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept either way, where Unity with
        /// true changes it to keep the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (m_parent != null) m_parent.children.Remove(this);
            m_parent = p;
            if (p != null) p.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Searches direct children by name, where Unity's Find also takes a slash-separated path.
        /// </summary>
        public Transform Find(string n) { return children.Find(c => c.name == n); }
        public void SetAsFirstSibling()
        {
            if (m_parent == null) return;
            m_parent.children.Remove(this);
            m_parent.children.Insert(0, this);
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            RectTransform r = (RectTransform)other;
            anchorMin = r.anchorMin;
            anchorMax = r.anchorMax;
            pivot = r.pivot;
            sizeDelta = r.sizeDelta;
        }
    }
}
