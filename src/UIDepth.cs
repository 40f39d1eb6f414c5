/*
 * Sets the draw order of this object from `order`. In UI mode it makes sure a Canvas exists, with
 * a GraphicRaycaster added in Start, and sets that Canvas to override sorting at `order`.
 * Otherwise it writes `order` to every Renderer below it and tells each SpriteOrderUtil there to
 * update. Start applies this once, and UpdateOrder repeats it on demand after `order` changes.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour {

	/// <summary>
	/// Start reads this only once, so a later change takes effect only when UpdateOrder is called.
	/// </summary>
	public int order = 0;

	/// <summary>
	/// UI对象Texcoord1是否被占用，用于plist序列帧的色板功能，如果被占用了，需要将Texcoord1放到Texcoord0的channel
	/// </summary>
	public bool needPassTexcoord1 = false;

	/// <summary>
	/// 标志是否是ui对象
	/// </summary>
	public bool isUI = true;

	void Start () 
	{
		if (isUI) {
			Canvas canvas = GetComponent<Canvas> ();
			if (canvas == null) {
				canvas = gameObject.AddComponent<Canvas> ();
			}
			if (this.GetComponent<UnityEngine.UI.GraphicRaycaster> () == null) {
				this.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster> ();
			}
			canvas.overrideSorting = true;
			canvas.sortingOrder = order;
			if (needPassTexcoord1) {
				canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.TexCoord1;
			}
		} else {
			// Passing true includes inactive children and this object itself, so renderers that
			// are switched on later already carry the order.
			Renderer[] renders = GetComponentsInChildren<Renderer> (true);
			for (int i = 0; i < renders.Length; i++) {
				renders [i].sortingOrder = order;
			}
			SpriteOrderUtil[] spUtil = GetComponentsInChildren<SpriteOrderUtil> (true);
			for (int i = 0; i < spUtil.Length; i++) {
				spUtil [i].UpdateOrder ();
			}
		}
	}

	/// <summary>
	/// Unlike Start, this never adds a GraphicRaycaster, and it also passes `order` to every
	/// EL_RelativeOrderController below.
	/// </summary>
	public void UpdateOrder()
	{
		if (isUI) {
			Canvas canvas = GetComponent<Canvas> ();
			if (canvas == null) {
				canvas = gameObject.AddComponent<Canvas> ();
			}
			canvas.overrideSorting = true;
			canvas.sortingOrder = order;
			// The extra channel is only ever added, never cleared when the flag is false.
			if (needPassTexcoord1) {
				canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.TexCoord1;
			}
		} else {
			Renderer[] renders = GetComponentsInChildren<Renderer> (true);
			for (int i = 0; i < renders.Length; i++) {
				renders [i].sortingOrder = order;
			}
			SpriteOrderUtil[] spUtil = GetComponentsInChildren<SpriteOrderUtil> (true);
			for (int i = 0; i < spUtil.Length; i++) {
				spUtil [i].UpdateOrder ();
			}
			// 特效根据需求来
			EL_RelativeOrderController[] relOrder = GetComponentsInChildren<EL_RelativeOrderController>(true);
			for (int i = 0; i < relOrder.Length; i++)
			{
				relOrder[i].Refresh(order);
			}
		}
	}
}
