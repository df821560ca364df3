/*
 * Loads and serves localized text for the current language. A preloaded bundle supplies one text
 * file per language. Load parses a file into a table from TextID to one or more entries, and
 * SetLanguage swaps that table in and broadcasts a refresh to the UI. TextEntry, Text, Voice and
 * Section load the current language on first use when no table exists yet. The component instance
 * only registers a debug command for switching language at runtime.
 */
using UnityEngine;
using System.Collections.Generic;
using Logging;
using System;
using System.Linq;
using System.IO;
using uLink;

public class TextManager : RegistrySingleton<TextManager>
{
    // Constants
    public const string BUNDLE_NAME = "Localization";
    private const string CONSTRUCTOR_CALL_FIX = "Please use TextID instead of string for the field type, and then request the string on the fly instead of caching it. This approach ensures that the field appears correctly in the Inspector, and that we can change the language on the fly.";

    /// <summary>
    /// Null until ProvideFullyPreloadedLanguageBundle accepts a bundle; until then every load fails
    /// with an error.
    /// </summary>
    private static Bundle languageBundle;
    
    /// <summary> Language dependent text database. </summary>
    private static Dictionary<TextID, List<TextEntry>> textDB;

    /// <summary>
    /// Name of the loaded language, which is also its file name without ".txt"; starts as English
    /// and changes only after a successful load.
    /// </summary>
    public static string language
    {
        get;
        private set;
    } = "English";

    public static TextEntry TextEntry(TextID id)
    {
        if (textDB == null)
        {
            // First use loads the current language and returns null if that fails;
            // InstantiateSingleton then runs only in play mode.
            if (!SetLanguage(language, true)) return null;
            if (Application.isPlaying)
                InstantiateSingleton();
        }

        List<TextEntry> let;
        if (textDB.TryGetValue(id, out let))
        {
            int Count = let.Count;
            // Several lines with the same ID act as variants, and one is picked at random on each
            // call.
            return Count == 1 ? let[0] : let[UnityEngine.Random.Range(0, Count)];
        }
        else
        {
            return null;
        }
    }

    public static string Text(TextID id)
    {
        TextEntry e = TextEntry(id);
        if (e != null) return e.text;
        // Missing IDs give empty text rather than null.
        return string.Empty;
    }

    public static string Voice(TextID id)
    {
        TextEntry e = TextEntry(id);
        if (e != null) return e.voice;
        return null;
    }

    public static Dictionary<string, List<TextEntry>> Section(TextSectionID sectionID)
    {
        TextSectionID sectionUID = sectionID;
        if (textDB == null)
        {
            if (!SetLanguage(language, true)) return null;
            if (Application.isPlaying)
                InstantiateSingleton();
        }
        // Keeps IDs whose first entry belongs to the section and keys the result by that entry's
        // text, ignoring case, so those texts must be distinct within a section.
        return textDB.Where(delegate (KeyValuePair<TextID, List<TextEntry>> e)
        {
            return e.Value[0].section == sectionUID;
        }).ToDictionary((KeyValuePair<TextID, List<TextEntry>> b) => b.Value[0].text, (KeyValuePair<TextID, List<TextEntry>> c) => c.Value, StringComparer.OrdinalIgnoreCase);
    }

    public static IEnumerable<string> ValidLanguages
    {
        get
        {
            string[] assetNames;
            if (languageBundle != null)
            {
                assetNames = languageBundle.Contents;
            }
            else
            {
                Logger.Error(UILog.LOCALISATION, "No language bundle provided to TextManager!");
                yield break;
            }
            foreach (string assetName in assetNames)
            {
                // Each .txt asset becomes a language name by dropping the four-character
                // extension, so "English.txt" gives "English"; other assets are logged and
                // skipped, and this runs again on every enumeration.
                if (assetName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                {
                    yield return assetName.Remove(assetName.Length - 4);
                }
                else
                {
                    Logger.Error(UILog.LOCALISATION, "Language bundle contains invalid asset \"" + assetName + "\"!");
                }
            }
            yield break;
        }
    }

    public static bool SetLanguage(string newLanguage, bool logFailure, bool mangle = false)
    {
        // Reloading the same language is skipped once a table exists; after a failed load the old
        // table and language stay in place.
        if (textDB != null && language == newLanguage) return true;
        Dictionary<TextID, List<TextEntry>> newdb = Load(newLanguage, logFailure, mangle);
        if (newdb != null)
        {
            textDB = newdb;
            language = newLanguage;
            // Sent only after the new table and language are set, so "Localize" handlers that read
            // text get the new language.
            UIRoot.Broadcast("Localize");
            return true;
        }
        return false;
    }

    public static void ProvideFullyPreloadedLanguageBundle(Bundle bundle)
    {
        ProvideFullyPreloadedLanguageBundle(bundle, language);
    }

    public static void ProvideFullyPreloadedLanguageBundle(Bundle bundle, string languageName)
    {
        // The bundle is kept and the language loaded only when PreloadAllFiles returns true;
        // otherwise the previous bundle stays.
        if (!bundle.PreloadAllFiles())
        {
            Logger.ErrorConcat(UILog.LOCALISATION, "Please wait for PreloadAllFiles() before passing the bundle in!");
        }
        else
        {
            languageBundle = bundle;
            SetLanguage(languageName, true);
        }
    }

    /// <summary>
    /// Any exception, including a non-numeric ID or section in a line, is logged and turned into a
    /// null result.
    /// </summary>
    public static Dictionary<TextID, List<TextEntry>> Load(string languageName, bool logFailure, bool mangle = false)
    {
        try
        {
            string fileName = languageName + ".txt";
            TextAsset textAsset = null;
            if (languageBundle != null)
            {
                if (!languageBundle.ContainsFile(fileName))
                {
                    if (logFailure)
                    {
                        Logger.Error(UILog.LOCALISATION, "Language \"", languageName, "\" doesn't exist!");
                    }
                    return null;
                }
                textAsset = languageBundle.LoadFileSync(fileName) as TextAsset;
            }
            else
            {
                Logger.Error(UILog.LOCALISATION, "No language bundle provided to TextManager!");
                return null;
            }
            if (textAsset != null)
            {
                return Load(textAsset, mangle);
            }
            Logger.Error(UILog.LOCALISATION, "Couldn't load language \"", languageName, "\" even though it appears to exist!");
            return null;
        }
        catch (Exception e)
        {
            Logger.Error(UILog.LOCALISATION, "Exception loading language \"", languageName, "\"!");
            Debug.LogException(e);
            return null;
        }
    }

    private void OnEnable()
    {
        // The command exists only while this component is enabled.
        DebugCommands.Register(DbgCmd.language, false, "Usage: language <locale>", Debug_SetLanguage);
    }

    private void OnDisable()
    {
        DebugCommands.Unregister(DbgCmd.language);
    }

    private object Debug_SetLanguage(string command, uLink.NetworkPlayer sender)
    {
        // Lowercased and split on single spaces, so "language German" gives two words, while any
        // other word count just reports the current language.
        string[] words = command.ToLower().Split(new char[]
        {
            ' '
        });
        if (words.Length == 2)
        {
            string requested = words[1];

            bool mangle = false;
            // "test" loads French with mangle set, so every string shows as "#".
            if (requested.Equals("test", StringComparison.OrdinalIgnoreCase))
            {
                requested = "french";
                mangle = true;
            }
            // Restores the asset's casing, so "english" becomes "English"; an unknown name stays
            // lowercased and fails without logging.
            foreach (string validLanguage in ValidLanguages)
            {
                if (requested.Equals(validLanguage, StringComparison.OrdinalIgnoreCase))
                {
                    requested = validLanguage;
                    break;
                }
            }
            bool success = SetLanguage(requested, false, mangle);
            return success ? ("Language set to " + requested + ".") : "Invalid! Valid languages are: " + CollectionUtil.ListToString<string>(ValidLanguages);
        }
        else
        {
            return "Current language = " + language;
        }
    }

    private static Dictionary<TextID, List<TextEntry>> Load(TextAsset asset, bool mangle = false)
    {
        StringReader stringReader = new StringReader(asset.text);
        Dictionary<TextID, List<TextEntry>> dictionary = new Dictionary<TextID, List<TextEntry>>();
        string line;
        // Each line is ID|section|text or ID|section|voice|text; lines with fewer than three
        // fields are skipped.
        while ((line = stringReader.ReadLine()) != null)
        {
            string[] fields = line.Split(new char[]
            {
                '|'
            });
            if (fields.Length >= 3)
            {
                TextID textID = (TextID)Convert.ToInt32(fields[0]);
                TextSectionID textSectionID = (TextSectionID)Convert.ToInt32(fields[1]);
                string rawText;
                string voice;
                // With four or more fields the third is the voice event (null if blank) and the
                // rest is rejoined with '|', so "12|3|vo|a|b" gives voice "vo" and text "a|b",
                // while "12|3|Hello" gives "Hello" and no voice.
                if (fields.Length == 3)
                {
                    rawText = string.Join("|", fields, 2, fields.Length - 2);
                    voice = null;
                }
                else
                {
                    voice = (StringUtil.IsNullOrWhiteSpace(fields[2]) ? null : fields[2]);
                    rawText = string.Join("|", fields, 3, fields.Length - 3);
                }
                // Literal backslash-n sequences in the file become real line breaks.
                string displayText = rawText.Replace("\\n", Environment.NewLine);
                if (mangle)
                {
                    displayText = "#";
                }
                // Repeated IDs append to the same list, forming the variants TextEntry picks from.
                List<TextEntry> entries = null;
                if (dictionary.TryGetValue(textID, out entries))
                {
                    entries.Add(new TextEntry(textID, textSectionID, displayText, voice));
                }
                else
                {
                    List<TextEntry> newEntries = new List<TextEntry>(1);
                    newEntries.Add(new TextEntry(textID, textSectionID, displayText, voice));
                    dictionary.Add(textID, newEntries);
                }
            }
        }
        return dictionary;
    }
}
