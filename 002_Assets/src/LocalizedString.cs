/*
 * Builds display strings from localized text entries. LocalizedString resolves a TextID or key
 * name to text through TextManager, fills format placeholders from its arguments (translating any
 * TextID arguments first), and keeps the entry's voice event beside the text. TextLookup turns key
 * strings into TextID values with a name-to-value table built once from the TextID enum, and gives
 * a marker string for keys it cannot resolve. The global aliases let both types be used under
 * several other names.
 */
global using Lang = TextLookup;
global using LocalizedText = LocalizedString;
global using LocalizationUtils = TextLookup;
global using LocalisedString = LocalizedString;
global using LocString = LocalizedString;
using System;
using System.Collections.Generic;
using Logging;

public class LocalizedString
{
    string localizedText = string.Empty;
    string voiceAudioEvent;

    /// <summary>
    /// Private, so instances come only from New or Append.
    /// </summary>
    LocalizedString()
    {

    }
    public static LocalizedString New(TextID textid, params object[] vargs)
    {
        LocalizedString ls = new LocalizedString();
        ls.localizedText = TextManager.Text(textid);
        // Any TextID argument is replaced in place by its text before formatting, so an array
        // passed directly as vargs is changed for the caller too; with no arguments the text is
        // not formatted and braces stay as written.
        if (vargs.Length > 0)
        {
            for (int n = 0; n != vargs.Length; ++n)
            {
                if (vargs[n] is TextID)
                {
                    vargs[n] = TextManager.Text((TextID)vargs[n]);
                }
            }
            ls.localizedText = string.Format(ls.localizedText, vargs);
        }
        ls.voiceAudioEvent = TextManager.Voice(textid);
        return ls;
    }
    public static LocalizedString New(string key, params object[] vargs)
    {
        LocalizedString ls = new LocalizedString();
        // A key that is not a TextID name gives the marker text from LocalizeErrorString and a
        // null voice event.
        TextID textid = TextLookup.Lookup(key, true);
        if (textid == TextID.Unassigned)
        {
            // The lookup already logs an error
            ls.localizedText = TextLookup.LocalizeErrorString(key);
        }
        else
        {
            TextEntryData textEntry = TextManager.TextEntry(textid);
            ls.localizedText = textEntry.text;
            if (vargs.Length > 0)
            {
                for (int n = 0; n != vargs.Length; ++n)
                {
                    if (vargs[n] is TextID)
                    {
                        vargs[n] = TextManager.Text((TextID)vargs[n]);
                    }
                }
                ls.localizedText = string.Format(ls.localizedText, vargs);
            }
            ls.voiceAudioEvent = textEntry.voice;
        }
        return ls;
    }
    public static LocalizedString Append(LocalizedString first, LocalizedString second, string separator = "")
    {
        LocalizedString ls = new LocalizedString();
        // Only the text is combined; the result carries no voice event.
        ls.localizedText = first.GetLocalizedText() + separator + second.GetLocalizedText();
        return ls;
    }
    public static string GetKeybindingsDynamicText(TextID textid, InputToAction.ActionIndex actionIndex, InputToAction.BindingKeySlot keyIndex)
    {
        // Counts placeholders in the raw text: "Press {0} to jump" gives 1, so the key name bound
        // to the given slot is inserted.
        int count = StringExtensions.CountFormatParameters(TextManager.Text(textid));
        if (count > 0 && actionIndex != InputToAction.ActionIndex.None)
        {
            string keyName = InputManager.GetKeyName(InputToAction.InputContext.InGame, keyIndex, actionIndex, InputToAction.ActionNameFormat.ShortName);
            return LocalizedString.New(textid, keyName).GetLocalizedText();
        }
        else
        {
            return LocalizedString.New(textid, new object[0]).GetLocalizedText();
        }
    }
    public static string GetKeybindingsDynamicText(TextID textid, InputToAction.ActionIndex[] actionIndices, InputToAction.BindingKeySlot[] keyIndices)
    {
        int count = StringExtensions.CountFormatParameters(TextManager.Text(textid));
        if (count > 0 && actionIndices != null && keyIndices != null)
        {
            // Mismatched lengths only warn; the shorter array limits how many names are filled.
            if (actionIndices.Length != keyIndices.Length)
            {
                UnityEngine.Debug.LogWarning("Key Index(" + keyIndices.Length + ") and Action Index(" + actionIndices.Length + ") are not the same length");
            }
            // Sized to the placeholder count; unfilled slots stay null and string.Format writes
            // them as empty, so a count of 2 with one action fills only {0}.
            string[] keyNames = new string[count];
            for (int n = 0; n < actionIndices.Length && n < keyIndices.Length && n < count; ++n)
            {
                keyNames[n] = InputManager.GetKeyName(InputToAction.InputContext.InGame, keyIndices[n], actionIndices[n], InputToAction.ActionNameFormat.ShortName);
            }
            return LocalizedString.New(textid, keyNames).GetLocalizedText();
        }
        else
        {
            return LocalizedString.New(textid, new object[0]).GetLocalizedText();
        }
    }
    public string GetLocalizedText()
    {
        return localizedText;
    }
    public string GetVoiceAudioEvent()
    {
        return voiceAudioEvent;
    }
    public override string ToString()
    {
        return localizedText;
    }
}

public class TextLookup
{
    /// <summary>
    /// Built on first access through s_dictionary or BuildLookup, then kept for the rest of the
    /// run.
    /// </summary>
    static Dictionary<string, TextID> _dictionary = null;

    private static Dictionary<string, TextID> s_dictionary
    {
        get
        {
            BuildLookup();
            return _dictionary;
        }

        set
        {
            _dictionary = value;
        }
    }

    public static void BuildLookup()
    {
        if (_dictionary != null)
        {
            return;
        }

        _dictionary = new Dictionary<string, TextID>();

        Array names = Enum.GetValues(typeof(TextID));
        foreach (TextID name in names)
        {
            string realName = Enum.GetName(typeof(TextID), name);

            // Enum members sharing a value return the same name from Enum.GetName, so the second
            // lands here and is logged instead of added.
            if (_dictionary.ContainsKey(realName))
            {
                Logging.Logger.Error<GameLog>(GameLog.GAME, "Already has key: '" + realName + "' Check for multiple things with the same ID: " + (int)name);
            }
            else
            {
                _dictionary.Add(realName, name);
            }
        }
    }

    /// <summary>
    /// Quiet variant: no logging, and result is Unassigned on a miss.
    /// </summary>
    public static bool Lookup(string key, out TextID result)
    {
        if (s_dictionary.ContainsKey(key))
        {
            result = s_dictionary[key];
            return true;
        }
        result = TextID.Unassigned;
        return false;
    }

    /// <summary>
    /// Logs a warning on a miss unless verbose is false; either way the caller cannot tell a miss
    /// from a key naming Unassigned.
    /// </summary>
    public static TextID Lookup(string key, bool verbose = true)
    {
        TextID result = TextID.Unassigned;
        if (s_dictionary.TryGetValue(key, out result))
        {
            return result;
        }
        if (verbose)
        {
            Logging.Logger.Warning<UILog>(UILog.LOCALISATION, "Failed to Lookup: '" + key + "'");
        }
        return TextID.Unassigned;
    }

    public static string Localize(string key)
    {
        // Looks up without logging; unknown keys come back as "$key;", so "Title" gives "$Title;".
        TextID id = Lookup(key, false);

        if (id != TextID.Unassigned)
        {
            return TextManager.Text(id);
        }
        return LocalizeErrorString(key);
    }

    public static string LocalizeErrorString(string key)
    {
        return "$" + key + ";";
    }
}
