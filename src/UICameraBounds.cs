/*
 * Narrows its own RectTransform horizontally so its content never exceeds MaxAspect. It fills the
 * cut margins with optional border panels, switches object groups on and off by aspect, and
 * records viewport-space rects of itself and FullRT. Its LayoutGroup overrides are empty, so
 * UpdateBounds does all the work. UpdateBounds needs the canvas found in OnEnable and does nothing
 * outside play mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UICameraBounds : LayoutGroup{
    public RectTransform FullRT;

    [System.NonSerialized] private Canvas canvas;
    [System.NonSerialized] public Rect FullRect, CurrentRect;

    public RectTransform Trans_BorderL, Trans_BorderR;

    public GUIManagerCF.EnableIfScaledData[] EnableIfScale;

    public float MaxAspect = 1; // Maximum aspect ratio

    public void OnEnable(){
        base.OnEnable();
        canvas = GetComponentInParent<Canvas>();
    }

    public void UpdateBounds(){
        if (!Application.isPlaying) return;
        if (canvas == null) return;

        RectTransform trans = (RectTransform)this.transform;

        Rect rect = trans.rect;
        Vector2 offsetMin = trans.offsetMin;
        Vector2 offsetMax = trans.offsetMax;

        // Adds the current horizontal insets back, so the aspect is measured on the uncut width
        // rather than on the previous frame's result.
        rect.x -= offsetMin.x;
        rect.width -= offsetMax.x - offsetMin.x;

        float aspect = rect.width/rect.height;

        // Example: height 1000, uncut width 2000 (aspect 2) and MaxAspect 1.5 give a cut of 250 on
        // each side.
        float cutoffX = rect.height * Mathf.Max(0, aspect - MaxAspect)/2;

        float width = trans.rect.width;
        if (cutoffX != offsetMin.x){
            trans.offsetMin = offsetMin.OX(cutoffX);
            trans.offsetMax = offsetMax.OX(-cutoffX);

            width = trans.rect.width;
            if (Trans_BorderL != null) Trans_BorderL.offsetMax = Trans_BorderL.offsetMax.OX(-width/2);
            if (Trans_BorderR != null) Trans_BorderR.offsetMin = Trans_BorderR.offsetMin.OX(width/2);
        }

        for (int i = 0; i < EnableIfScale.Length; i++){
            var data = EnableIfScale[i];
            bool enable = aspect > data.ReferenceWidth;
            for (int j = 0; j < data.Objects.Length; j++){
                // Stops at the first object already in the target state, so each group is treated
                // as switching together.
                if (data.Objects[j].activeSelf == enable) break;
                data.Objects[j].SetActive(enable);
            }
        }

        if (Trans_BorderL != null){
            bool enableBorders = cutoffX > 0.5f;
            // Borders need a cut above half a unit and a clear colour that is not near black.
            if (enableBorders){ // Don't display borders if background colour is black
                var c = Singleton<CameraManager>.Instance.ClearCamera.backgroundColor;
                if (c.r < 0.01f && c.g < 0.01f && c.b < 0.01f)
                    enableBorders = false;
            }

            if (enableBorders != Trans_BorderL.gameObject.activeSelf){
                Trans_BorderL.gameObject.SetActive(enableBorders);
                Trans_BorderR.gameObject.SetActive(enableBorders);
            }
        }

        CurrentRect = GetViewportRect(trans);
        FullRect = FullRT != null ? GetViewportRect(FullRT) : CurrentRect;
    }

    /// <summary>
    /// Transforms the rect's corners to world space, then into the canvas camera's 0..1 viewport
    /// coordinates.
    /// </summary>
    private Rect GetViewportRect(RectTransform rt){
        var cam = canvas.worldCamera;

        var rect = rt.rect;
        var v0 = rt.TransformPoint(rect.min);
        var v1 = rt.TransformPoint(rect.max);
        v0 = cam.WorldToViewportPoint(v0);
        v1 = cam.WorldToViewportPoint(v1);

        return Rect.MinMaxRect(v0.x, v0.y, v1.x, v1.y);
    }

    public override void CalculateLayoutInputVertical(){}
    public override void SetLayoutHorizontal(){}
    public override void SetLayoutVertical(){}
}
