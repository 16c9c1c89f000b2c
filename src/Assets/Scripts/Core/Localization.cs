/*
 * Loads one XML resource of localized strings into a per-language lookup table and serves strings
 * from it for a current language. One shared instance is created lazily through i. init must run
 * before any GetText call, because init creates the table, fills it through initStrings and picks
 * the current language code from a Unity language name. GetApplicationSystemLanguage is a separate
 * static helper that reads the device language.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public class LocalizationManager
{
    private Dictionary<string, Dictionary<string, string>> localizedContent;
    public static LocalizationManager instance;
    private string[] languages = { "en", "de", "fr", "es", "pt", "it" };
    /// <summary>
    /// Keys are spelled like SystemLanguage member names and map to codes in languages; init falls
    /// back to "en" for any name not listed here.
    /// </summary>
    private Dictionary<string,string> unityLanguages = new Dictionary<string, string>();
    private string _currentLanguage = "en";

    public LocalizationManager()
    {
        unityLanguages.Add("English", "en");
        unityLanguages.Add("German", "de");
        unityLanguages.Add("French", "fr");
        unityLanguages.Add("Spanish", "es");
        unityLanguages.Add("Portuguese", "pt");
        unityLanguages.Add("Italian", "it");
    }

    public static LocalizationManager i {
        get {
            if(instance == null) {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Returns the empty string when either the current language or the ID is missing, because the
    /// KeyNotFoundException from either lookup is swallowed.
    /// </summary>
    public string GetText(string ID) 
    {
        string text = string.Empty;
        try
        {
            text = localizedContent[_currentLanguage][ID];
        }
        catch(KeyNotFoundException )
        {
        }
        
        return text;
    }

    public string GetText (string language, string ID)
    {
        string text = string.Empty;
        try
        {
            text = localizedContent [language] [ID];
        }
        catch (KeyNotFoundException)
        {
        }

        return text;
    }

    /// <summary>
    /// Builds one id-to-text dictionary per code in languages by reading, through reflection, the
    /// node field whose name equals the code; for example, code "de" reads each node's de field. A
    /// repeated id makes Add throw, and so does a language already in the table, which is why init
    /// recreates the table first.
    /// </summary>
    public void initStrings()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(XMLLocalizedStringContainer));
        TextAsset xmlAsset = Resources.Load("localized_texts/text") as TextAsset;

        Stream theStream = new MemoryStream(xmlAsset.bytes, false);
        XMLLocalizedStringContainer container = serializer.Deserialize(theStream) as XMLLocalizedStringContainer;
        theStream.Close();

        for (int i = 0; i < languages.Length; i++)
        {
            Dictionary<string, string> dictionaryLanguage = new Dictionary<string, string>();
            string language = languages[i];
            for (int j = 0; j < container.xmlLocalizedStringNodes.Count; j++)
            {
                System.Type type = container.xmlLocalizedStringNodes[j].GetType();
                System.Reflection.FieldInfo field = type.GetField(language);
                string value = (string)field.GetValue(container.xmlLocalizedStringNodes[j]);
                dictionaryLanguage.Add(container.xmlLocalizedStringNodes[j].id, value);
            }

            localizedContent.Add(language, dictionaryLanguage);
        }
    }

    /// <summary>
    /// Asks Java's default Locale for its language name written in US English, so a German locale
    /// yields "German", and parses that as a SystemLanguage member. If the Java calls throw,
    /// Unity's own systemLanguage is returned instead; a name with no matching member gives
    /// Unknown.
    /// </summary>
    public static SystemLanguage GetApplicationSystemLanguage()
    {
        string language = "English";

        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale");
            AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            AndroidJavaObject obj_USLocale = cls_Locale.GetStatic<AndroidJavaObject>("US");

            language = obj_Locale.Call<string>("getDisplayLanguage", obj_USLocale);
        }
        catch
        {
            return Application.systemLanguage;
        }

        SystemLanguage lan;

        try
        {
            lan = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
        }
        catch
        {
            lan = SystemLanguage.Unknown;
        }
        return lan;
    }

    public void init(string currentLanguage)
    {
        // Recreated on every call so initStrings can add each language again without a
        // duplicate-key error.
        localizedContent = new Dictionary<string, Dictionary<string, string>>();
        initStrings();
        string languageCode = string.Empty;
        if(unityLanguages.TryGetValue(currentLanguage, out languageCode))
        {
            _currentLanguage = languageCode;
        }
        else
        {
            _currentLanguage = "en";
        }
    }
}
