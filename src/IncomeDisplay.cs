using TMPro;
using UnityEngine;

/// <summary>
/// A floating income label ("+12K" with the resource's icon) where income was earned: it rises and
/// fades while facing the main camera, then removes itself. Create on the prefab makes each one.
/// </summary>
public class IncomeDisplay : MonoBehaviour
{
    public TMP_Text Text;
    public SpriteRenderer Icon;
    public float Duration = 1f;
    public float Rise = 0.5f;

    private float beginTime;
    private Vector3 beginLocalPosition;
    private Color textColour;

    /// <summary>
    /// Shows amount at worldPos, following parent.
    /// </summary>
    public IncomeDisplay Create(Transform parent, Vector3 worldPos, ResourceSet amount)
    {
        var display = Instantiate(this, parent);
        display.transform.position = worldPos;
        display.Begin(amount);
        display.gameObject.SetActive(true);
        return display;
    }

    private void Begin(ResourceSet amount)
    {
        beginTime = Time.time;
        beginLocalPosition = transform.localPosition;
        if (Text != null)
        {
            Text.text = "+" + UIGame.StringifyValue(amount.Amount);
            textColour = Text.color;
        }
        if (Icon != null && Singleton<Game>.Instance != null)
        {
            Icon.sprite = Singleton<Game>.Instance.GetResourceIcon(amount.ResourceId);
        }
    }

    public void Update()
    {
        float t = Duration > 0f ? (Time.time - beginTime) / Duration : 1f;
        if (t >= 1f)
        {
            Destroy(gameObject);
            return;
        }

        transform.localPosition = beginLocalPosition;
        transform.position += Vector3.up * (Rise * (1f - (1f - t) * (1f - t)));
        if (Text != null)
        {
            Text.color = new Color(textColour.r, textColour.g, textColour.b, textColour.a * (1f - t * t));
        }
    }

    public void LateUpdate()
    {
        var scene = Singleton<Scene>.Instance;
        if (scene != null && scene.CameraManager != null)
        {
            transform.rotation = scene.CameraManager.MainCamera.transform.rotation;
        }
    }
}
