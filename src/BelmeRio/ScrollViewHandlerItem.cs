/*
 * Marker component on each pooled clone; ScrollViewHandler writes the cell index it shows into
 * index and compares it when refreshing.
 */
using UnityEngine;

namespace BelmeRio
{
    [DisallowMultipleComponent]
    public class ScrollViewHandlerItem : MonoBehaviour
    {
        public int index;

        public bool active = false;

        private ScrollViewHandler handler;

        public ScrollViewHandler Handler
        {
            set { this.handler = value; }
        }

        private void OnDestroy()
        {
            handler = null;
        }
    }
}
