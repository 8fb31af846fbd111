/*
 * At Start, insets a UI element by the extra side margin CheckScreenRatio reports on screens wider
 * than about 1.78:1, either by shifting it sideways or by narrowing its horizontal anchors.
 */
using UnityEngine;
using UnityEngine.UI;

public class Script_AddUIXtraSpace : Script_Base
{
	public bool isRightSide;
	public bool isResizeAll;

	void Start()
	{
		if (isResizeAll)
			ResizeAll();

		if (!isResizeAll)
			AddXtraSpace();
	}

	private void AddXtraSpace()
	{
		// Example: a 2340x1080 screen gives about 149.3, which is cast to 149 and then
		// integer-halved to 74 units; at 16:9 or narrower the offset is 0.
		int PixelOffset = (int)CheckScreenRatio() / 2;

		if (!isRightSide)
			GetComponent<RectTransform>().localPosition += new Vector3(PixelOffset, 0f, 0f);

		if (isRightSide)
			GetComponent<RectTransform>().localPosition -= new Vector3(PixelOffset, 0f, 0f);
	}

	private void ResizeAll()
	{
		float ScreenRatio = CheckScreenRatio();

		float NewAnchorMin = ((ScreenRatio / 1365f) / 2);
		float NewAnchorMax = 1f - ((ScreenRatio / 1365f) / 2);

		GetComponent<RectTransform>().anchorMin = new Vector2(NewAnchorMin, 0f);
		GetComponent<RectTransform>().anchorMax = new Vector2(NewAnchorMax, 1f);
	}
}
