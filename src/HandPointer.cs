using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animated tutorial hand that either taps each target in turn or drags through them in order, then
/// fades out on Stop.
/// </summary>
public class HandPointer : MonoBehaviour
{
    public enum Actions
    {
        Press,
        Drag,
        Stop
    }

    public Image HandSprite;

    public Actions Action = Actions.Stop;

    public Component[] Targets;

    public float StartTime;

    /// <summary>
    /// Shared scratch buffer for GetWorldCorners, reused across all instances to avoid allocating
    /// each frame.
    /// </summary>
    private static Vector3[] _corners = new Vector3[4];

    private Vector3 fromPosition;

    private Quaternion desiredRotation = Quaternion.identity;

    public Transform Hand => base.transform;

    public void Awake()
    {
        if (HandSprite != null)
        {
            HandSprite.color = HandSprite.color.SetA(0f);
        }
    }

    public HandPointer SetRotation(float rot)
    {
        desiredRotation = Quaternion.AngleAxis(rot, Vector3.forward);
        return this;
    }

    public HandPointer DoPressAnim(params Component[] items)
    {
        Targets = items;
        return SetAction(Actions.Press);
    }

    public HandPointer DoDragAnim(params Component[] items)
    {
        Targets = items;
        return SetAction(Actions.Drag);
    }

    public HandPointer Stop()
    {
        Targets = null;
        return SetAction(Actions.Stop);
    }

    private HandPointer SetAction(Actions action)
    {
        SetRotation(0f);
        // The start is pushed back by up to 0.3 s in proportion to the current alpha, so a visible
        // hand first fades out before the new action begins.
        StartTime = Time.time + HandSprite.color.a * 0.3f;
        // A zero fromPosition means "no previous on-screen position"; the fade-out branch of
        // Update skips the slide when it sees zero.
        fromPosition = ((Action == Actions.Stop && HandSprite.color.a <= 0f) ? Vector3.zero : Hand.position);
        Action = action;
        return this;
    }

    /// <summary>
    /// Returns a screen-space point; Vector3.zero doubles as "no position", and Update then keeps
    /// the hand where it is.
    /// </summary>
    private Vector3 GetTargetPosition(Component cmp)
    {
        if (cmp == null)
        {
            return Vector3.zero;
        }
        if (cmp.transform is RectTransform)
        {
            RectTransform rectTransform = (RectTransform)cmp.transform;
            Canvas componentInParent = cmp.GetComponentInParent<Canvas>();
            rectTransform.GetWorldCorners(_corners);
            Vector3 vector = Vector3.zero;
            for (int i = 0; i < _corners.Length; i++)
            {
                vector += _corners[i];
            }
            // The average of the four world corners is the rect's centre, projected through the
            // owning canvas camera.
            return componentInParent.worldCamera.WorldToScreenPoint(vector / 4f);
        }
        Vector3 vector2 = cmp.transform.position;
        if (cmp is Entity)
        {
            // Entities get a small upward offset; other objects are pulled 0.1 back along their
            // forward axis.
            vector2 += Vector3.up * 0.2f;
        }
        else
        {
            vector2 += cmp.transform.forward * -0.1f;
        }
        Camera main = Camera.main;
        if (main == null)
        {
            return Vector3.zero;
        }
        return main.WorldToScreenPoint(vector2);
    }

    private Vector3 GetPosition(int index, float lerp)
    {
        // With lerp > 0 this reads Targets[index + 1], so callers must keep index at most Length -
        // 2 in that case.
        Vector3 result = GetTargetPosition(Targets[index]);
        if (lerp > 0f)
        {
            result = Vector3.Lerp(result, GetTargetPosition(Targets[index + 1]), lerp);
        }
        return result;
    }

    public void Update()
    {
        // Negative while a fade-out is still running before StartTime; the else branch below
        // handles that phase.
        float num = Time.time - StartTime;
        float num2 = Mathf.Max(num, 0f);
        float num3 = Mathf.Clamp01(num2 * 2f);
        Vector2 zero = Vector2.zero;
        Vector2 vector = Vector3.zero;
        float num4 = 0f;
        switch (Action)
        {
            case Actions.Press:
                {
                    // Each press cycle lasts 2 s, or 2.5 s with several targets; for example, at 6
                    // s into a three-target loop the cycle is 2 and the hand is on target 2.
                    float num8 = 2f + ((Targets.Length > 1) ? 0.5f : 0f);
                    int num9 = Mathf.FloorToInt(num2 / num8);
                    float num10 = num2 - (float)num9 * num8;
                    zero = GetPosition((Targets.Length > 1) ? (num9 % Targets.Length) : 0, 0f);
                    num4 = Mathf.Lerp(1f, 0f, Mathf.Abs(Mathf.Cos(Mathf.Clamp01((num10 - num8 / 2f) * 1.5f + 0.5f) * 3.14f * 4f / 2f)));
                    vector.y = Mathf.Lerp(10f, 0f, num4);
                    if (Targets.Length > 1)
                    {
                        // With several targets, alpha ramps over 0.2 s at both ends of each cycle
                        // so the hand fades between targets.
                        num3 *= Mathf.Clamp01((num8 / 2f - Mathf.Abs(num10 - num8 / 2f)) / 0.2f);
                    }
                    break;
                }
            case Actions.Drag:
                {
                    // The loop lasts one second per segment plus 0.8 s; with three targets that is
                    // 2.8 s, with the first 0.5 s spent resting on the first target.
                    float num5 = (float)(Targets.Length - 1) + 0.8f;
                    float num6 = num2 % num5;
                    float num7 = (num6 - 0.5f) / 1f;
                    // Clamped to Length - 2 so GetPosition can always read the next target; a
                    // single target makes this negative and needs at least two.
                    int num8 = Mathf.Clamp(Mathf.FloorToInt(num7), 0, Targets.Length - 2);
                    float lerp = Mathf.Clamp01(num7 - (float)num8);
                    zero = GetPosition(num8, Easing.PowerInOut(0f, 1f, 3f, lerp));
                    num4 = Easing.PowerOut(0f, 1f, 2f, Mathf.Clamp01((num5 / 2f - Mathf.Abs(num6 - num5 / 2f)) / 0.4f));
                    vector.y = Mathf.Lerp(10f, 0f, num4);
                    num4 = Mathf.Lerp(-0.3f, 0.7f, num4);
                    num3 *= Mathf.Clamp01((num5 / 2f - Mathf.Abs(num6 - num5 / 2f)) / 0.2f);
                    break;
                }
            case Actions.Stop:
                num3 = 0f;
                break;
        }
        // For world-space entity targets, the hand is hidden while there is no active main camera
        // to project them.
        if (Targets != null && Targets.Length != 0 && Targets[0] is Entity)
        {
            Camera main = Camera.main;
            if (main == null || !main.isActiveAndEnabled)
            {
                num3 = 0f;
            }
        }
        Canvas componentInParent = GetComponentInParent<Canvas>();
        Camera worldCamera = componentInParent.worldCamera;
        // A zero screen point leaves the hand in place instead of projecting the screen corner.
        Vector3 vector2 = (zero == Vector2.zero) ? Hand.position : worldCamera.ScreenPointToRay(zero).ProjectTo(Vector3.forward);
        Transform transform = base.transform.GetChild(0);
        if (num >= 0f)
        {
            Vector3 vector3 = (Hand.position - vector2).normalized * 0.5f;
            // For the first 0.5 s the hand eases in from 0.5 units away on its old side.
            vector2 += vector3 * Easing.PowerOut(1f, 0f, 2f, Mathf2.Unlerp(0f, 0.5f, num));
            transform.localRotation = desiredRotation;
            transform.localPosition = vector.Z(transform.localPosition.z);
            transform.localScale = Vector3.one / (1f + num4 * 0.5f);
        }
        else
        {
            // num11 runs from 0 to 1 over the 0.3 s fade-out, and alpha falls from 1 to 0 as it
            // does.
            float num11 = 1f + num / 0.3f;
            num3 = Mathf.Lerp(1f, 0f, num11);
            if (fromPosition != Vector3.zero)
            {
                float t = Easing.PowerIn(0f, 1f, 2f, num11);
                Vector3 vector4 = (vector2 - fromPosition).normalized * 0.5f;
                vector2 = fromPosition + vector4 * t;
            }
            float t2 = Easing.StatefulPowerInOut(num11, Time.deltaTime / 0.3f, 1f, 2f);
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, t2);
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector2.zero.Z(transform.localPosition.z), t2);
        }
        if (HandSprite != null)
        {
            Color color = HandSprite.color;
            color.a = num3;
            HandSprite.color = color;
            HandSprite.enabled = color.a > 0f;
        }
        Hand.position = vector2;
    }
}
