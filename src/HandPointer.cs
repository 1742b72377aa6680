/*
 * Drives a tutorial hand cursor on a UI canvas that either taps its targets in turn or drags along
 * a chain of them. The chained DoPressAnim, DoDragAnim and Stop calls set Targets and go through
 * SetAction, which records a start time and the point to leave from. Update then derives every
 * frame's pose from the time elapsed since StartTime. Targets are turned into screen points, UI
 * elements through their canvas camera and world objects through the main camera, and projected
 * back onto the hand's canvas; negative elapsed time is a short fade-out before the new action
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;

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
    /// Shared by all instances as the four-corner buffer that GetWorldCorners fills; it is
    /// overwritten on each use.
    /// </summary>
    private static Vector3[] _corners = new Vector3[4];

    /// <summary>
    /// Screen point the hand leaves from during the fade-out phase; zero means the hand was stopped
    /// and hidden, so there is nothing to slide from.
    /// </summary>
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
        // Delays the new action in proportion to the current alpha: a fully visible hand gets 0.3
        // s of negative elapsed time to fade out, a half-visible one 0.15 s, and a hidden one
        // starts at once.
        StartTime = Time.time + HandSprite.color.a * 0.3f;
        fromPosition = ((Action == Actions.Stop && HandSprite.color.a <= 0f) ? Vector3.zero : Hand.position);
        Action = action;
        return this;
    }

    private Vector3 GetTargetPosition(Component cmp)
    {
        if (cmp == null)
        {
            return Vector3.zero;
        }
        // UI targets use the centre of their four world corners, converted through their own
        // canvas camera.
        if (cmp.transform is RectTransform)
        {
            RectTransform rectTransform = (RectTransform)cmp.transform;
            Canvas canvas = cmp.GetComponentInParent<Canvas>();
            rectTransform.GetWorldCorners(_corners);
            Vector3 sum = Vector3.zero;
            for (int i = 0; i < _corners.Length; i++)
            {
                sum += _corners[i];
            }
            return canvas.worldCamera.WorldToScreenPoint(sum / 4f);
        }
        Vector3 position = cmp.transform.position;
        // World targets are raised 0.2 for an Entity, or moved 0.1 back along their forward axis
        // otherwise, before projecting with the main camera; a missing camera yields zero, which
        // Update treats as keeping the current position.
        if (cmp is Entity)
        {
            position += Vector3.up * 0.2f;
        }
        else
        {
            position += cmp.transform.forward * -0.1f;
        }
        Camera main = Camera.main;
        if (main == null)
        {
            return Vector3.zero;
        }
        return main.WorldToScreenPoint(position);
    }

    /// <summary>
    /// Returns the target at index, or a point lerp of the way toward index + 1; with lerp above
    /// zero, index + 1 must be within Targets.
    /// </summary>
    private Vector3 GetPosition(int index, float lerp)
    {
        Vector3 result = GetTargetPosition(Targets[index]);
        if (lerp > 0f)
        {
            result = Vector3.Lerp(result, GetTargetPosition(Targets[index + 1]), lerp);
        }
        return result;
    }

    public void Update()
    {
        float elapsed = Time.time - StartTime;
        // Negative elapsed time counts as 0 for the animation, and the hand fades in over the
        // first 0.5 s.
        float activeTime = Mathf.Max(elapsed, 0f);
        float alpha = Mathf.Clamp01(activeTime * 2f);
        Vector2 screenPos = Vector2.zero;
        Vector2 offset = Vector3.zero;
        float press = 0f;
        switch (Action)
        {
            case Actions.Press:
                {
                    // A press cycle lasts 2 s, or 2.5 s with several targets, stepping through
                    // them in order; at 6 s with three targets, cycleIndex is 2, so target 2 is
                    // shown and cycleTime is 1 s.
                    float cycle = 2f + ((Targets.Length > 1) ? 0.5f : 0f);
                    int cycleIndex = Mathf.FloorToInt(activeTime / cycle);
                    float cycleTime = activeTime - cycleIndex * cycle;
                    screenPos = GetPosition((Targets.Length > 1) ? (cycleIndex % Targets.Length) : 0, 0f);
                    // The clamped argument runs 0 to 1 over about 0.67 s centred on mid-cycle, and
                    // the absolute cosine dips to 0 twice across that span, giving a double tap;
                    // outside the span press stays 0.
                    press = Mathf.Lerp(1f, 0f, Mathf.Abs(Mathf.Cos(Mathf.Clamp01((cycleTime - cycle / 2f) * 1.5f + 0.5f) * 3.14f * 4f / 2f)));
                    // The hand is raised 10 units when released and sits at 0 when fully pressed.
                    offset.y = Mathf.Lerp(10f, 0f, press);
                    if (Targets.Length > 1)
                    {
                        // With several targets the hand fades in and out over 0.2 s at each end of
                        // a cycle, around the jump to the next target.
                        alpha *= Mathf.Clamp01((cycle / 2f - Mathf.Abs(cycleTime - cycle / 2f)) / 0.2f);
                    }
                    break;
                }
            case Actions.Drag:
                {
                    // A loop takes 1 s per segment plus 0.8 s, starting with 0.5 s on target 0 and
                    // clamped to wait on the last segment. With three targets the loop is 2.8 s,
                    // and at 1.7 s the segment value 1.2 puts the hand 0.2 of the way from target
                    // 1 to target 2. At least two targets are needed.
                    float loop = (Targets.Length - 1) + 0.8f;
                    float loopTime = activeTime % loop;
                    float segment = (loopTime - 0.5f) / 1f;
                    int segmentIndex = Mathf.Clamp(Mathf.FloorToInt(segment), 0, Targets.Length - 2);
                    float lerp = Mathf.Clamp01(segment - segmentIndex);
                    screenPos = GetPosition(segmentIndex, Easing.PowerInOut(0f, 1f, 3f, lerp));
                    // Press rises to full within 0.4 s of the loop start, holds through the drag
                    // and falls within 0.4 s of the end; remapping it to -0.3..0.7 makes the scale
                    // below about 1.18 at the loop ends and about 0.74 mid-drag.
                    press = Easing.PowerOut(0f, 1f, 2f, Mathf.Clamp01((loop / 2f - Mathf.Abs(loopTime - loop / 2f)) / 0.4f));
                    offset.y = Mathf.Lerp(10f, 0f, press);
                    press = Mathf.Lerp(-0.3f, 0.7f, press);
                    alpha *= Mathf.Clamp01((loop / 2f - Mathf.Abs(loopTime - loop / 2f)) / 0.2f);
                    break;
                }
            case Actions.Stop:
                alpha = 0f;
                break;
        }
        // Hides the hand when it points at world entities but the main camera is missing or
        // inactive.
        if (Targets != null && Targets.Length != 0 && Targets[0] is Entity)
        {
            Camera main = Camera.main;
            if (main == null || !main.isActiveAndEnabled)
            {
                alpha = 0f;
            }
        }
        Canvas canvas = GetComponentInParent<Canvas>();
        Camera worldCamera = canvas.worldCamera;
        // A zero screen position, from Stop or a target that could not be projected, keeps the
        // hand where it is; any other point becomes a ray from the canvas camera passed to
        // ProjectTo.
        Vector3 handPos = (screenPos == Vector2.zero) ? Hand.position : worldCamera.ScreenPointToRay(screenPos).ProjectTo(Vector3.forward);
        Transform child = base.transform.GetChild(0);
        if (elapsed >= 0f)
        {
            // For the first 0.5 s of an action the hand starts 0.5 units back toward where it was
            // and eases onto the target.
            Vector3 awayOffset = (Hand.position - handPos).normalized * 0.5f;
            handPos += awayOffset * Easing.PowerOut(1f, 0f, 2f, Mathf2.Unlerp(0f, 0.5f, elapsed));
            child.localRotation = desiredRotation;
            child.localPosition = offset.Z(child.localPosition.z);
            child.localScale = Vector3.one / (1f + press * 0.5f);
        }
        else
        {
            // fade runs from 0 to 1 over the 0.3 s fade-out, and alpha falls from 1 to 0 as it
            // does.
            float fade = 1f + elapsed / 0.3f;
            alpha = Mathf.Lerp(1f, 0f, fade);
            // A hand with a recorded start point moves up to 0.5 units from it toward the new
            // target while fading; without one it takes the computed position directly.
            if (fromPosition != Vector3.zero)
            {
                float t = Easing.PowerIn(0f, 1f, 2f, fade);
                Vector3 towardOffset = (handPos - fromPosition).normalized * 0.5f;
                handPos = fromPosition + towardOffset * t;
            }
            // Eases the child's scale and offset back to rest during the fade-out, stepping by
            // this frame's share of the 0.3 s window.
            float t2 = Easing.StatefulPowerInOut(fade, Time.deltaTime / 0.3f, 1f, 2f);
            child.localScale = Vector3.Lerp(child.localScale, Vector3.one, t2);
            child.localPosition = Vector3.Lerp(child.localPosition, Vector2.zero.Z(child.localPosition.z), t2);
        }
        if (HandSprite != null)
        {
            Color color = HandSprite.color;
            color.a = alpha;
            HandSprite.color = color;
            // The sprite is disabled whenever it is fully transparent.
            HandSprite.enabled = color.a > 0f;
        }
        Hand.position = handPos;
    }
}
