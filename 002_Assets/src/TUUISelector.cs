/*
 * Keeps exactly one listed GameObject visible: SetSelection hides every entry, then activates the
 * one at id, which must be a valid index into selectables.
 */
using System.Collections.Generic;

using UnityEngine;

public class TUUISelector : MonoBehaviour
{
    public List<GameObject> selectables = new List<GameObject>();

    private int currentSelection;

    public void SetSelection(int id)
    {
        foreach (GameObject selectable in selectables)
        {
            selectable.SetActive(false);
        }

        currentSelection = id;
        selectables[currentSelection].SetActive(true);
    }
}
