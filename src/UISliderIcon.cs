/*
 * Shows the Inactive sprite while the sibling Slider's value is at or below MinThreshold and the
 * Active sprite otherwise. The listener is added in Awake, so the sprite changes only on value
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class UISliderIcon : MonoBehaviour
{
    public Image IMG_Icon;

    public Sprite Active, Inactive;

    public float MinThreshold;

    //--Methods--//
    public void Awake()
    {
        Slider slider = base.GetComponent<Slider>();

        slider.onValueChanged.AddListener(SliderIcon_OnValue);
    }

    private void SliderIcon_OnValue(float value)
    {
        IMG_Icon.sprite = value <= MinThreshold ? Inactive : Active;
    }
}
