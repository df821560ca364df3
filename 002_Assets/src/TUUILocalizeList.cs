using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a popup list with localized items, one per line.
/// </summary>
public class TUUILocalizeList : MonoBehaviour
{
    //! Input Text.
    public List<TextID> textIDs;

    void OnLocalize() { Localize(); }
    void Start() { Localize(); }
    void OnEnable() { Localize(); }

    //! Forces a refresh of the label.
    public void Localize()
    {
        string sFinalString = "";
        foreach (TextID currentTextID in textIDs)
        {
            // Every item, including the last, ends with a newline.
            sFinalString += (TextManager.Text(currentTextID) + "\n");
        }

        TUUIPopupList list = GetComponent<TUUIPopupList>();
        if (list != null)
        {
            // Set the contents of the list & close the list.
            list.itemsAsString = sFinalString;
            // Closing after setting the items keeps an open list from showing stale entries.
            list.Close();
        }
    }
}
