/*
 * A Graphic with no geometry: it draws nothing but still occupies its rect for raycasts.
 */
using UnityEngine.UI;

public class UIHitSurface : Graphic{
    protected override void OnPopulateMesh(VertexHelper vh){
        vh.Clear();
    }
}
