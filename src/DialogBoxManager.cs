using UnityEngine;
using UnityEngine.EventSystems;

public class DialogBoxManager : GUISubManager, IPointerClickHandler
{
    /// Inherited Fields ///

    // none

    /// Members ///

    public ColourStack DimPanel;

    private ColourStack.Instance dimInstance;

    /// Inherited Methods ///

    public DialogBoxManager() : base() { return; }

    public void LateUpdate()
    {
        // Fade in dimpanel automatically
        if (DimPanel != null && Active != null && dimInstance == null)
        {
            // The dim instance is created once, the first frame a box is active, with an unbounded
            // lifetime, and is then reused for every later box.
            dimInstance = DimPanel.AddInstance(Color.clear, 0f, float.MaxValue, 0f);
        }
        if (dimInstance != null)
        {
            // Fades the alpha towards 0.7 while a box is open and to 0 otherwise, at 4 units per
            // second; on the first frame after a level load it jumps straight there.
            dimInstance.Tint.a = Easing.ConstantRate(dimInstance.Tint.a,
                Active != null ? 0.7f : 0f,
                Time.timeSinceLevelLoad == 0f ? 1f : Time.deltaTime * 4f);
        }
    }

    /// <summary> Defines behaviour when this element is clicked on </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Ignores taps in the first 0.3 seconds so the tap that opened the box does not also close
        // it.
        if (Active != null && Active.TimeSinceActivation < 0.3f)
            return;

        SendBack(); // Go back
    }

    /// Methods ///

    // none
}
