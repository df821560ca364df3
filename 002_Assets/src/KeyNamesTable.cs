/*
 * Maps keyboard keys and mouse actions to display text in one of three formats, using tables
 * edited on a ScriptableObject asset. Each lookup builds its dictionary from the serialized array
 * on first use, then picks the acronym, short name or full name with fallbacks. A code with no
 * entry falls back to its enum name, with a warning. KeyBindingName supplies the text itself,
 * either localised through a TextID or taken raw from its symbol.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Logging;

[System.Serializable]
public class KeyNamesTable : ScriptableObject
{
    public KeyName[] keys;
    public MouseActionName[] mouseActions;

    /// <summary>
    /// Built once from keys on first lookup, so later edits to keys are not seen, and ToDictionary
    /// throws ArgumentException if two entries share a key code.
    /// </summary>
    private Dictionary<KeyCode, KeyName> keyNames = null;
    private Dictionary<InputToAction.MouseAction, MouseActionName> mouseActionNames = null;

    public string GetKeyName(KeyCode a, InputToAction.ActionNameFormat b)
    {
        // Initialize the dictionaries if they are null
        if (keyNames == null)
        {
            keyNames = keys.ToDictionary(c => c.key);
        }

        if (keyNames.ContainsKey(a))
        {
            // Acronym falls back to the short name and then the full name; ShortName falls back to
            // the full name; any other format gives the full name. Example: Acronym on an entry
            // with only a full name returns the full name.
            if (b == InputToAction.ActionNameFormat.Acronym && keyNames[a].acronym.Exists())
            {
                return keyNames[a].acronym.GetText();
            }

            if (b == InputToAction.ActionNameFormat.ShortName || b == InputToAction.ActionNameFormat.Acronym)
            {
                if (keyNames[a].shortName.Exists())
                {
                    return keyNames[a].shortName.GetText();
                }
            }

            return keyNames[a].fullName.GetText();
        }

        // Unlisted letter keys A to Z and F1 to F15 fall back to the enum name silently; any other
        // unlisted key also logs a warning.
        if ((a < KeyCode.A || a > KeyCode.Z) &&
            (a < KeyCode.F1 || a > KeyCode.F15))
        {
            Logger.WarningFormat(GameLog.CONFIGURATION, "The key code {0} is not localized. Please add the corresponding entry in the Key Names Table.", a.ToString());
        }

        return a.ToString();
    }

    public string GetMouseActionName(InputToAction.MouseAction a, InputToAction.ActionNameFormat b)
    {
        // Initialize the dictionaries if they are null
        if (mouseActionNames == null)
        {
            mouseActionNames = mouseActions.ToDictionary(c => c.mouseActionCode);
        }

        if (mouseActionNames.ContainsKey(a))
        {
            if (b == InputToAction.ActionNameFormat.Acronym && mouseActionNames[a].acronym.Exists())
            {
                return mouseActionNames[a].acronym.GetText();
            }

            if (b == InputToAction.ActionNameFormat.ShortName || b == InputToAction.ActionNameFormat.Acronym)
            {
                if (mouseActionNames[a].shortName.Exists())
                {
                    return mouseActionNames[a].shortName.GetText();
                }
            }

            return mouseActionNames[a].fullName.GetText();
        }

        // Unlike keys, every unlisted mouse action logs a warning.
        Logger.WarningFormat(GameLog.CONFIGURATION, "The mouse action {0} is not localized. Please add the corresponding entry in the Key Names Table.", a.ToString());

        return a.ToString();
    }
}

[System.Serializable]
public class KeyName
{
    public string name;
    public KeyCode key;
    public KeyBindingName fullName;
    public KeyBindingName shortName;
    public KeyBindingName acronym;
}
[System.Serializable]
public class MouseActionName
{
    public string name;
    public InputToAction.MouseAction mouseActionCode;
    public KeyBindingName fullName;
    public KeyBindingName shortName;
    public KeyBindingName acronym;
}
[System.Serializable]
public class KeyBindingName
{
    public string symbol;
    public TextID textID;
    public string[] args;

    /// <summary>
    /// Retrieve the localized text from this key name.
    /// </summary>
    public string GetText()
    {
        // With no TextID the raw symbol is returned, which may be null or empty.
        if (textID == TextID.None)
        {
            // TextID is None so return untranslated string.
            return symbol;
        }
        else
        {
            // TextID is not None so return the localized string.
            return LocalizedText.New(textID, args).GetLocalizedText();
        }
    }

    /// <summary>
    /// Checks if this key name is defined and exists.
    /// </summary>
    public bool Exists()
    {
        // True when a TextID is set or the symbol has visible characters; an entry failing this
        // would make GetText return its bare symbol.
        return textID != TextID.None || !StringUtil.IsNullOrWhiteSpace(symbol);
    }
}
