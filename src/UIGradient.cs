/*
 * Draws a vertical gradient as a grid mesh: one vertex row per distinct colour or alpha key time,
 * and BottomSegments columns across, so colours interpolate exactly between keys. An optional
 * bottom arc raises vertices along a cosine profile between BottomAngFrom and BottomAngTo,
 * tapering to flat at the top row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGradient : Graphic{
    public Gradient Gradient;

    public float BottomAngFrom, BottomAngTo;
    public float BottomArcHeight;
    public int BottomSegments = 2;

    protected override void OnPopulateMesh(VertexHelper vh){
        RectTransform rt = this.rectTransform;
        Rect r = rt.rect;

        vh.Clear();

        float bottomY = 0, bottomH = 0;
        if (BottomArcHeight > 0){
            float y1 = Mathf.Cos(Mathf.Deg2Rad*BottomAngFrom),
                  y2 = Mathf.Cos(Mathf.Deg2Rad*BottomAngTo);
            // The cosine's extremes over the angle range: if the range contains 180 or 0 degrees
            // (modulo 360), the min or max is -1 or 1 rather than an endpoint.
            bottomY = AnglePasses(180) ? -1 : Mathf.Min(y1, y2);
            bottomH = AnglePasses(  0) ?  1 : Mathf.Max(y1, y2);
        }

        var verts = new System.Collections.Generic.List<UIVertex>();
        var tris  = new System.Collections.Generic.List<int>();

        var ckeys = Gradient.colorKeys;
        var akeys = Gradient.alphaKeys;

        var offsets = new System.Collections.Generic.List<float>();
        offsets.Add(0);

        // Merges colour and alpha key times in ascending order, treating times within 0.001 as one
        // row.
        int ik = 0, ia = 0;
        while (ik < ckeys.Length || ia < akeys.Length){
            float tk = ik < ckeys.Length ? ckeys[ik].time : 1;
            float ta = ia < akeys.Length ? akeys[ia].time : 1;
            float t = Mathf.Min(tk, ta);
            offsets.Add(t);
            for (; ik < ckeys.Length && t >= ckeys[ik].time-0.001f; ik++){}
            for (; ia < akeys.Length && t >= akeys[ia].time-0.001f; ia++){}
        }

        // Guarantees a final row at t = 1.
        if (offsets[offsets.Count-1] < 1) offsets.Add(1);

        for (int j = 0; j < offsets.Count; j++){
            float t = offsets[j];
            Color32 c = Gradient.Evaluate(t);
            for (int i = 0; i < BottomSegments; i++){
                float ti = (float)i/(BottomSegments-1);
                Vector2 bottom = Vector2.zero;
                // A flat range (bottomH equal to bottomY, including when no arc is set) leaves the
                // bottom unraised.
                if (bottomH > bottomY){
                    float θ = Mathf.Deg2Rad*Mathf.Lerp(BottomAngFrom, BottomAngTo, ti);
                    // Maps the cosine into 0..BottomArcHeight, e.g. from -90 to 90 degrees the
                    // centre column rises by the full height and the ends stay at 0; the rise
                    // fades out towards the top row, which stays flat.
                    bottom.y += (1-t)*BottomArcHeight*(Mathf.Cos(θ)-bottomY)/(bottomH-bottomY);
                }
                verts.Add(new UIVertex(){
                    position = r.Lerp(ti, t) + bottom,
                    color = (Color32)((Color)c * this.color)
                });
            }
        }

        for (int j = 0; j < offsets.Count-1; j++){
            for (int i = 0; i < BottomSegments-1; i++){
                // Each grid cell is split into two triangles between row j and row j+1.
                tris.Add(i + j*BottomSegments);
                tris.Add(i + 1 + (j+1)*BottomSegments);
                tris.Add(i + (j+1)*BottomSegments);

                tris.Add(i + j*BottomSegments);
                tris.Add(i + 1 + j*BottomSegments);
                tris.Add(i + 1 + (j+1)*BottomSegments);
            }
        }

        vh.AddUIVertexStream(verts, tris);

    }

    private bool AnglePasses(float angle){
        // Shifts the angle by the multiple of 360 nearest the range midpoint, then tests
        // inclusion: a range of 150..210 has midpoint 180, so 180 passes and 0 maps to 0, which
        // fails.
        angle -= Mathf.Round(((BottomAngFrom+BottomAngTo)/2 - angle)/360)*360;
        return BottomAngFrom <= angle && BottomAngTo >= angle;
    }
}
