/*
 * Each frame shows the flag only while any codes are unlocked, and while it is shown pushes their
 * count, capped at 5, as ULCodeCount.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIPromoBar : MonoBehaviour
{
    public RectTransform RT_Flag;

    public DynamicTextSet DynamicText;

    public void Update()
    {
        int codeCount = Mathf.Min(5, Singleton<Game>.Instance.Technology.State.UnlockedCodes);

        bool isOpen = codeCount > 0;

        // Comparing first avoids redundant SetActive calls.
        if (RT_Flag != null && isOpen != RT_Flag.gameObject.activeSelf)
        {
            RT_Flag.gameObject.SetActive(isOpen);
        }

        if (isOpen)
        {
            DynamicText.Require();

			DynamicText.SetDynamic("ULCodeCount", codeCount);

			DynamicText.Push();
        }
    }

}
