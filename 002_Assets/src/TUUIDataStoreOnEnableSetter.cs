using UnityEngine;
using Logging;

/// <summary>
/// For setting an arbitrary value in the DataStore on start. Useful to keep the DataStore indexed based on a map
/// so that the data can be accessed once existent and the UI in a generic manner.
/// </summary>
[System.Serializable]
public class TUUIDataStoreOnEnableSetter<T> : MonoBehaviour 
{
	[SerializeField]
    private string m_path;
	[SerializeField]
    private T m_value;

    /// <summary>
    /// Assigning dataValue writes it to the store immediately.
    /// </summary>
    public T dataValue
    {
        get { return m_value; }
        set
        {
            m_value = value;
            UpdateValue();
        }
    }

	private void UpdateValue()
	{
		string path = m_path;
		if (!string.IsNullOrEmpty (path)) {
			// Example: path "Shop.<ObjectName>.Count" on object "Sword" writes to
			// "Shop.Sword.Count".
			path = path.Replace ("<ObjectName>", gameObject.name);
			TUUIDataStore.instance.SetValue<T> (path, m_value);
		} else {
			Logger.Info (UILog.EVENTS, "TUUIDataStoreOnEnableSetter::Start path is empty! " + gameObject.name);
		}
	}

	/// <summary>
	/// The value is rewritten every time the object is enabled.
	/// </summary>
	private void OnEnable()
	{
		UpdateValue ();
	}
}
