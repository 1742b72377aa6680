using System;
using UnityEngine;

/// <summary>
/// A text in several languages; as a string it gives the one for the device's language, or Default
/// when there is none for it.
/// </summary>
[Serializable]
public class MultiLang
{
    /// <summary>
    /// The text in one language.
    /// </summary>
    [Serializable]
    public struct Translation
    {
        public SystemLanguage Language;
        public string Text;
    }

    public string Default;

    public Translation[] Translations;

    public static implicit operator string(MultiLang lang)
    {
        if (lang == null)
            return null;

        SystemLanguage language = Application.systemLanguage;
        if (lang.Translations != null)
        {
            for (int i = 0; i < lang.Translations.Length; i++)
            {
                if (lang.Translations[i].Language == language)
                    return lang.Translations[i].Text;
            }
        }
        return lang.Default;
    }
}
