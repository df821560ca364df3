public static class ComponentUtil
{
    /// <summary>
    /// This forwards to the GameObject overloads in GameObjectExtensions, so both receivers behave the same way.
    /// </summary>
    public static T GetComponentInChildren<T>(this UnityEngine.Component component, bool includeInactive) where T: UnityEngine.Component
    {
        return GameObjectExtensions.GetComponentInChildren<T>(component.gameObject, includeInactive);
    } // method GetComponentInChildren

    public static T GetComponentInParents<T>(this UnityEngine.Component component) where T: UnityEngine.Component
    {
        return GameObjectExtensions.GetComponentInParents<T>(component.gameObject);
    } // method GetComponentInParents

    public static T[] GetComponentsInParents<T>(this UnityEngine.Component component) where T: UnityEngine.Component
    {
        return GameObjectExtensions.GetComponentsInParents<T>(component.gameObject);
    } // method GetComponentsInParents

    /// <summary>
    /// An existing component is reused, so calling this again never adds a duplicate. Unity's
    /// overloaded == treats a destroyed component as null.
    /// </summary>
    public static T GetOrAddComponent<T>(this UnityEngine.Component component) where T: UnityEngine.Component
    {
        T result = component.gameObject.GetComponent<T>();
        if (result == null) {
            result = component.gameObject.AddComponent<T>();
        }
        return result;
    } // method GetOrAddComponent
} // class ComponentUtil
