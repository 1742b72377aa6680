/*
 * Animates a UI crate icon in step with the first stage's box spawner timer, blending two
 * horizontal anchor curves and shrinking the crate away at the end of each cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBoxDrop : MonoBehaviour
{
    private const float EndTime = 0.97f;

    public Image IMG_Crate;

    public AnimationCurve Curve1;

    public AnimationCurve Curve2;

    public void LateUpdate()
    {
        WEarth earth = Singleton<Game>.Instance.Earth;
        BoxSpawner boxSpawner = earth.Stages[0].BoxSpawner;
        // Spawn progress from 0 to 1 is shifted back slightly and wrapped, so a progress of 0.01
        // becomes about 0.986.
        float cycle = Mathf.Repeat(Mathf.Clamp01(boxSpawner.TimeSinceSpawn / boxSpawner.Interval) - 0.023999978f, 1f);
        float travel = Mathf.InverseLerp(0f, EndTime, cycle);
        // SpawnCountRand modulo 3 picks one of three blends: 0.15, about 0.383 or about 0.617.
        float blend = 0.7f * (boxSpawner.SpawnCountRand % 3) / 3f + 0.15f;
        float anchorX = Mathf.Lerp(Curve1.Evaluate(travel), Curve2.Evaluate(travel), blend);
        IMG_Crate.rectTransform.anchorMin = IMG_Crate.rectTransform.anchorMax = new Vector2(anchorX, 0.5f);
        // The crate stays full size until 0.97 of the cycle, then shrinks to zero by the wrap.
        IMG_Crate.transform.localScale = Vector3.one * Easing.PowerIn(1f, 0f, 1.5f, Mathf.InverseLerp(EndTime, 1f, cycle));
    }

    public void SetActive(bool enable)
    {
        IMG_Crate.gameObject.SetActive(enable);
        base.enabled = enable;
    }
}
