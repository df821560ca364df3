using UnityEngine;

/// <summary>
/// For setting an arbitrary Color value in the DataStore on start. Useful to keep the DataStore indexed based on a map
/// so that the data can be accessed once existent and the UI in a generic manner.
/// </summary>
[System.Serializable]
public class TUUIDataStoreSetter_Color : TUUIDataStoreSetter<Color> {}
