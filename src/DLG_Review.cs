/*
 * A confirm dialog with an extra character image and a container that animate separately. The
 * title and text go to both the legacy and the TextMeshPro fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DLG_Review : DLG_Confirm
{
    public Image IMG_Ranger;
    public RectTransform RT_Container;
    public TMP_Text TMP_Title;
    public TMP_Text TMP_Text;

    public override void Initialise(string title, string text, Sprite icon = null, string okBtnTxt = "OK")
    {
        base.Initialise(title, text, icon, okBtnTxt);

        if (TMP_Title != null)
            TMP_Title.text = title;
        if (TMP_Text != null)
            TMP_Text.text = text;
    }
    public override void UpdateAnimation()
    {
        // The container's timeline starts 0.5 s after activation, so it animates after the
        // character image has begun moving in.
        float containerTime = IsActive ? TimeSinceActivation - 0.5f : TimeSinceDeactivation;

        RectTransform rt = IMG_Ranger.rectTransform;

        // The character image's pivot y eases from 1 to 0 over 0.7 s when opening, and back to 1
        // over 0.3 s when closing.
        rt.pivot = rt.pivot.OY(IsActive ?

            Easing.PowerOut(
                1f, 0f, 8f,
                Mathf.InverseLerp(0f, 0.7f, TimeSinceActivation)) :

            Easing.PowerIn(
                0f, 1f, 2f,
                Mathf.InverseLerp(0f, 0.3f, TimeSinceDeactivation)));

        // On opening, the container grows to about 1.05 (1 + 0.05) over 0.3 s, then eases back to
        // 1 between 0.3 s and 0.65 s. On closing it shrinks to 0 within 0.25 s.
        RT_Container.localScale = Vector3.one * (IsActive ?

            Easing.PowerInOut(Easing.PowerOut(
                0f, 1f, 12f,
                Mathf2.Unlerp(0f, 0.3f, containerTime)) + Easing.PowerOut(
                0f, 0.05f, 2f,
                Mathf2.Unlerp(0f, 0.3f, containerTime)),
                1f, 2f,
                Mathf2.Unlerp(0.3f, 0.65f, containerTime)) :

            Easing.PowerIn(
                1f, 0f, 3f,
                Mathf2.Unlerp(0f, 0.25f, containerTime)));


        // Disable if not active and after anim finish
        if (!IsActive && TimeSinceDeactivation > 0.3f)
        {
            // The object is switched off directly 0.3 s after closing.
            gameObject.SetActive(false);
        }
    }
}
