// Stand-in for the NGUI toolkit: UIPopupList, a drop-down list. The items and the selected value are
// kept; choosing a value fires onChange with UIPopupList.current set while it runs. Clicking it opens
// or closes it (there is no list to show).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    /// <summary>The list whose selection is being reported.</summary>
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mSelectedItem;

    private bool mOpen;

    public bool isOpen { get { return mOpen; } }

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            mOpen = false;
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (mSelectedItem == null) return;
            UIPopupList previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    public void Close()
    {
        mOpen = false;
    }

    private void OnClick()
    {
        if (enabled) mOpen = !mOpen;
    }
}
