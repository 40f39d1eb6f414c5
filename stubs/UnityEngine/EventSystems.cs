// Stand-in for Unity's EventSystems: the current EventSystem and a raycast over the UI Graphics by screen rectangle.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get { return Player.components.OfType<EventSystem>().FirstOrDefault(e => !e.destroyed && e.enabled && e.gameObject.activeInHierarchy); }
        }

        // A Graphic later in hierarchy order is drawn on top, so it comes first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (Transform root in Player.components.OfType<Transform>().Where(t => t.parent == null).ToList())
                foreach (Graphic g in root.GetComponentsInChildren<Graphic>())
                    if (g.enabled && g.raycastTarget && Graphic.ScreenRect(g.transform).Contains(eventData.position))
                        raycastResults.Insert(0, new RaycastResult { gameObject = g.gameObject });
        }

        /// <summary>
        /// Only touches in Input.touches are tested, so the mouse's id -1 gives true here only if
        /// some touch carries that id; Unity also tracks the mouse.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            foreach (Touch t in Input.touches)
            {
                if (t.fingerId != pointerId) continue;
                RaycastAll(new PointerEventData(this) { position = t.position }, hits);
                if (hits.Count > 0) return true;
            }
            return false;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
