using UnityEngine;
using Logging;

/// <summary>
/// For setting an arbitrary value in the DataStore on start. Useful to keep the DataStore indexed based on a map
/// so that the data can be accessed once existent and the UI in a generic manner.
/// </summary>
[System.Serializable]
public class TUUIDataStoreSetter<T> : MonoBehaviour 
{
	[SerializeField]
    private string m_path;
	[SerializeField]
    private T m_value;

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
		if (!string.IsNullOrEmpty(path)) {
			// "<ObjectName>" becomes this GameObject's name, as in the enable-time setter.
			path = path.Replace ("<ObjectName>", gameObject.name);
			TUUIDataStore.instance.SetValue<T> (path, m_value);
		} else {
			Logger.Info (UILog.EVENTS, "TUUIDataStoreSetter::Start path is empty! " + gameObject.name);
		}
	}

	/// <summary>
	/// Written once at Start. Later writes happen only by assigning dataValue.
	/// </summary>
	private void Start()
	{
		UpdateValue ();
	}
}
