/*
 * Attribute for bundle-name fields, recording a prefix the field value omits and whether a
 * selection is required.
 */
using UnityEngine;

public class BundleNameAttribute : PropertyAttribute
{
    public readonly string bundleNamePrefixNotIncludedInFieldValue;
    public readonly bool requireSelection;

    public BundleNameAttribute(string prefix, bool requireSelection)
    {
        // A nonempty prefix gets one trailing slash: "sfx" becomes "sfx/".
        if (prefix.Length > 0 && !prefix.EndsWith("/")) {
            prefix = prefix + "/";
        }
        bundleNamePrefixNotIncludedInFieldValue = prefix;
        this.requireSelection = requireSelection;
    }
}
