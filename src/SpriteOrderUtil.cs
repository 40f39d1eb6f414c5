/*
 * Keeps this sprite drawn relative to a referenced sprite by setting its sortingOrder to the
 * reference's plus an offset, at Start and on each UpdateOrder call.
 */
using UnityEngine;

/// <summary>
/// 排序渲染sortingOrder的组分
/// 自身和 referenceObj的sortingOrder
/// </summary>
[DisallowMultipleComponent]
public class SpriteOrderUtil : MonoBehaviour
{
    public GameObject referenceObj;
    public int orderOffset = 1;

    SpriteRenderer selfSpriteRenderer;
    SpriteRenderer referenceSpriteRenderer;

    void Start()
    {
        UpdateOrder();
    }

    public void UpdateOrder()
    {
        if (selfSpriteRenderer == null)
        {
            selfSpriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (referenceSpriteRenderer == null && referenceObj != null)
        {
            referenceSpriteRenderer = referenceObj.GetComponent<SpriteRenderer>();
        }

        // Skips silently if either renderer is missing; a reference order of 5 with offset 1 gives
        // 6.
        if (selfSpriteRenderer != null && referenceSpriteRenderer != null)
        {
            selfSpriteRenderer.sortingOrder = referenceSpriteRenderer.sortingOrder + orderOffset;
        }
    }
}
