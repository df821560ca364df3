/*
 * Asset listing public missions and mission buildings as ResourceObjects. Each converts to a
 * string as its stored name, and to a Unity Object by loading from Resources by name on first use
 * and caching the result.
 */
using UnityEngine;

[System.Serializable]
public class PublicMissionTable : ScriptableObject
{
    public ResourceObject[] publicMissions;
    public ResourceObject[] publicMissionBuildings;
}

[System.Serializable]
public class ResourceObject
{
    [SerializeField]
    private string _name = string.Empty;
    private Object _obj;

    public static implicit operator Object(ResourceObject publicMission)
    {
        if (publicMission._obj == null)
        {
            string str = publicMission._name;
            // Strips the last extension before loading, so "Foo/Bar.prefab" becomes "Foo/Bar". A
            // name with no dot, or a dot only at index 0, is used unchanged. A failed load leaves
            // _obj null, so the next conversion retries and logs again.
            int n = str.LastIndexOf('.');
            if (n > 0) str = str.Substring(0, n);
            publicMission._obj = Resources.Load(str);
            if (publicMission._obj == null) Logging.Logger.Error(GameLog.DEBUG, "ResourceObject: ERROR - can't find asset in resources (" + str + ")");
        }
        return publicMission._obj;
    }

    public static implicit operator string(ResourceObject publicMission)
    {
        return publicMission._name;
    }
}
