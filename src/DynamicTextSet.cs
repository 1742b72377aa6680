using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A group of texts (Text or TMP_Text) whose own strings are templates with {Key} placeholders.
/// SetDynamic stores a value per key; Push writes the texts, each placeholder replaced by its value.
/// </summary>
[Serializable]
public class DynamicTextSet
{
    public MaskableGraphic[] Texts;

    /// <summary>
    /// The templates, read from Texts by the first Initialise; kept with the set so that a copy of
    /// an item whose texts already show values still has them.
    /// </summary>
    [HideInInspector]
    public string[] Templates;

    [NonSerialized] private Dictionary<string, string> values;
    [NonSerialized] private Dictionary<string, List<MaskableGraphic>> textsByKey;

    private static StringBuilder builder = new StringBuilder();

    /// <summary>
    /// Reads the templates (once) and finds the keys each text uses. Values already set are kept.
    /// </summary>
    public void Initialise()
    {
        if (Texts == null)
            Texts = new MaskableGraphic[0];

        if (Templates == null || Templates.Length != Texts.Length)
        {
            Templates = new string[Texts.Length];
            for (int i = 0; i < Texts.Length; i++)
                Templates[i] = GetText(Texts[i]);
        }

        textsByKey = new Dictionary<string, List<MaskableGraphic>>();
        for (int i = 0; i < Templates.Length; i++)
        {
            string template = Templates[i] ?? string.Empty;
            int start, end;
            for (int pos = 0; FindPlaceholder(template, pos, out start, out end); pos = end + 1)
            {
                string key = template.Substring(start + 1, end - start - 1);
                List<MaskableGraphic> list;
                if (!textsByKey.TryGetValue(key, out list))
                    textsByKey[key] = list = new List<MaskableGraphic>();
                if (!list.Contains(Texts[i]))
                    list.Add(Texts[i]);
            }
        }
    }

    /// <summary>
    /// Initialises the set unless that has been done.
    /// </summary>
    public void Require()
    {
        if (textsByKey == null)
            Initialise();
    }

    public void SetDynamic(string key, string value)
    {
        if (values == null)
            values = new Dictionary<string, string>();
        values[key] = value ?? string.Empty;
    }

    public void SetDynamic(string key, double value)
    {
        SetDynamic(key, value.ToString());
    }

    public DynamicText GetDynamic(string key)
    {
        return new DynamicText(this, key);
    }

    internal bool HasKey(string key)
    {
        Require();
        return textsByKey.ContainsKey(key);
    }

    /// <summary>
    /// The texts whose template holds {key} (an empty list when none does).
    /// </summary>
    internal List<MaskableGraphic> GetTextItems(string key)
    {
        Require();
        List<MaskableGraphic> list;
        return textsByKey.TryGetValue(key, out list) ? list : new List<MaskableGraphic>();
    }

    /// <summary>
    /// Writes every text that has placeholders; a key with no value yet shows as empty.
    /// </summary>
    public void Push()
    {
        Require();
        for (int i = 0; i < Texts.Length; i++)
        {
            string template = Templates[i];
            if (string.IsNullOrEmpty(template) || template.IndexOf('{') < 0)
                continue;

            int pos, start, end;
            for (pos = 0; FindPlaceholder(template, pos, out start, out end); pos = end + 1)
            {
                builder.Append(template, pos, start - pos);
                string value;
                if (values != null && values.TryGetValue(template.Substring(start + 1, end - start - 1), out value))
                    builder.Append(value);
            }
            builder.Append(template, pos, template.Length - pos);

            string text = builder.ToString();
            builder.Length = 0;
            if (GetText(Texts[i]) != text)
                SetText(Texts[i], text);
        }
    }

    /// <summary>
    /// The first {key} placeholder of the template at or after pos: the indexes of its braces.
    /// </summary>
    static bool FindPlaceholder(string template, int pos, out int start, out int end)
    {
        start = template.IndexOf('{', pos);
        end = start >= 0 ? template.IndexOf('}', start + 1) : -1;
        return end >= 0;
    }

    static string GetText(MaskableGraphic graphic)
    {
        Text text = graphic as Text;
        if (text != null)
            return text.text;
        TMP_Text tmp = graphic as TMP_Text;
        return tmp != null ? tmp.text : string.Empty;
    }

    static void SetText(MaskableGraphic graphic, string value)
    {
        Text text = graphic as Text;
        if (text != null)
        {
            text.text = value;
            return;
        }
        TMP_Text tmp = graphic as TMP_Text;
        if (tmp != null)
            tmp.text = value;
    }
}
