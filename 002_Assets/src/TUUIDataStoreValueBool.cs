/*
 * Bool binding; with invert set, the flipped value is stored and written.
 */
using UnityEngine;

public class TUUIDataStoreValueBool : TUUIDataStoreValue<bool>
{
    public bool invert;

    protected override void OnValueChanged (bool oldValue, bool newValue)
    {
        base.OnValueChanged (oldValue, (invert) ? !newValue : newValue);
    }
}
