using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// Texts of the chosen language, read from Resources/translations/<lang>.xml:
// <translations><entry key="some_key">Text with {0} placeholders</entry>...</translations>
public class TranslationHandler
{
    public const string DEFAULT_LANGUAGE = "en";

    private static TranslationHandler handlerInstance;

    public string language { get; private set; }

    private Dictionary<string, string> translations = new Dictionary<string, string>();

    private TranslationHandler()
    {
        SetLanguage(DEFAULT_LANGUAGE);
    }

    public static TranslationHandler getInstance()
    {
        if (handlerInstance == null) handlerInstance = new TranslationHandler();
        return handlerInstance;
    }

    public void SetLanguage(string lang)
    {
        SetLanguage(lang, null);
    }

    // a language without a file falls back to English; the file at path (if any) overrides entries of the language
    public void SetLanguage(string lang, string path)
    {
        TextAsset languageFile = Resources.Load<TextAsset>("translations/" + lang);
        if (languageFile == null)
        {
            Debug.Log("No translation file for " + lang + ", using " + DEFAULT_LANGUAGE);
            lang = DEFAULT_LANGUAGE;
            languageFile = Resources.Load<TextAsset>("translations/" + lang);
        }
        language = lang;
        translations.Clear();
        if (languageFile != null)
        {
            ReadEntries(languageFile.text);
        }
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
        {
            ReadEntries(File.ReadAllText(path));
        }
    }

    private void ReadEntries(string xml)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xml);
        foreach (XmlNode entry in document.SelectNodes("/translations/entry"))
        {
            translations[entry.Attributes["key"].Value] = entry.InnerText;
        }
    }

    // the text of the key, or the key itself when there is none (scene labels that are no keys stay as they are)
    public static string Translate(string key)
    {
        string text;
        return getInstance().translations.TryGetValue(key, out text) ? text : key;
    }

    // the same, for callers (MansionProcessor) that hand the key over as an object
    public static string Translate(params object[] key)
    {
        return Translate((string)key[0]);
    }

    // rich-text tags are written with square brackets in the files ([color=#c1354b]...[/color]), as XML can't hold <...>
    public static string TranslateRichText(string key)
    {
        return Translate(key).Replace('[', '<').Replace(']', '>');
    }
}
