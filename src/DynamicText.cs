using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One key of a DynamicTextSet: sets its value and styles the texts that show it. The default
/// value has no Set and is not valid.
/// </summary>
public struct DynamicText
{
    public readonly DynamicTextSet Set;
    public readonly string Key;

    public DynamicText(DynamicTextSet set, string key)
    {
        Set = set;
        Key = key;
    }

    /// <summary>
    /// True when the set has a text that shows this key.
    /// </summary>
    public bool IsValid { get { return Set != null && Set.HasKey(Key); } }

    /// <summary>
    /// Stores the value in the set; it shows at the set's next Push.
    /// </summary>
    public void SetValue(string value)
    {
        if (Set != null)
            Set.SetDynamic(Key, value);
    }

    public List<MaskableGraphic> GetTextItems()
    {
        return Set != null ? Set.GetTextItems(Key) : new List<MaskableGraphic>();
    }

    public void SetColor(Color color)
    {
        List<MaskableGraphic> texts = GetTextItems();
        for (int i = 0; i < texts.Count; i++)
            texts[i].color = color;
    }

    public void SetAlpha(float alpha)
    {
        List<MaskableGraphic> texts = GetTextItems();
        for (int i = 0; i < texts.Count; i++)
            texts[i].color = texts[i].color.SetA(alpha);
    }

    public void SetScale(Vector3 scale)
    {
        List<MaskableGraphic> texts = GetTextItems();
        for (int i = 0; i < texts.Count; i++)
            texts[i].rectTransform.localScale = scale;
    }

    public void SetPivot(Vector2 pivot)
    {
        List<MaskableGraphic> texts = GetTextItems();
        for (int i = 0; i < texts.Count; i++)
            texts[i].rectTransform.pivot = pivot;
    }
}
