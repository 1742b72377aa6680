/*
 * Each frame, eases a button's pivot height and scale toward one pair of values when its UIButton
 * is affordable and another when not. The step size follows the frame time.
 */
using UnityEngine;

public class UITavButton : MonoBehaviour
{
	public float PivotActive;
	public float PivotInactive;
	public UIButton Button;

	public void LateUpdate()
	{
		bool affordable = Button.Affordable;
		RectTransform rt = (RectTransform)transform;

		Vector2 pivot = rt.pivot;
		pivot.y = Easing.PowerEase(pivot.y, affordable ? PivotActive : PivotInactive, 2f, Time.deltaTime * 2f, 0f);
		rt.pivot = pivot;

		float scale = Easing.PowerEase(rt.localScale.x, affordable ? 0.9f : 1f, 4f, Time.deltaTime * 2f, 0f);
		rt.localScale = Vector3.one * scale;
	}
}
