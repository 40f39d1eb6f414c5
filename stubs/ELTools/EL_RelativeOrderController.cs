// Stand-in for the maker's EL_RelativeOrderController: keeps the renderers and canvases under it at an order relative to their owner's.
using UnityEngine;

public class EL_RelativeOrderController : MonoBehaviour
{
    public int relativeOrder;

    public void Refresh(int order)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) r.sortingOrder = order + relativeOrder;
        foreach (Canvas c in GetComponentsInChildren<Canvas>(true)) c.sortingOrder = order + relativeOrder;
    }
}
