/*
 * Recursive hierarchy helpers for counting descendants and building slash-separated name paths.
 */
using UnityEngine;
public static class TransformExtensions
{
    public static int CountChildren(this Transform transform)
    {
        // Starts from the direct children and adds each child's own descendant count, so the
        // transform itself is not counted.
        int childCount = transform.childCount;
        for (int i = 0; i < transform.childCount; i++)
        {
            childCount += transform.GetChild(i).CountChildren();
        }
        return childCount;
    }
    public static string GetPathToParent(this Transform transform, Transform parent = null)
    {
        if (transform == parent)
        {
            return string.Empty;
        }
        string name = transform.name;
        while (transform.parent != null && transform.parent != parent)
        {
            transform = transform.parent;
            name = transform.name + "/" + name;
        }
        // Reaching the root means parent was null or is not an ancestor. Null gives a rooted path
        // such as "/Root/A/B", otherwise the result is an empty string; with parent Root, B gives
        // "A/B".
        if (transform.parent == null)
        {
            if (parent == null)
            {
                return "/" + name;
            }
            return string.Empty;
        }
        return name;
    }
}
