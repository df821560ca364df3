/*
 * Builds one static cache of the fields tagged with PrefabAssetStreamMe, using a private selector
 * to check each field and to merge attributes across nested fields. Fields whose element type is
 * not a class are logged and rejected.
 */
using System;
using System.Reflection;
using Logging;

/// <summary>
/// Collects the fields marked with [PrefabAssetStreamMe]; only fields of class types are accepted.
/// </summary>
internal static class PrefabAssetStreamMeFields
{
    internal static readonly AttributedFieldCache<PrefabAssetStreamMe> instance = new AttributedFieldCache<PrefabAssetStreamMe>(false, false, null, true, new Selector());

    private class Selector : IAttributedFieldSelector<PrefabAssetStreamMe>
    {
        public Selector()
        {
        }

        bool IAttributedFieldSelector<PrefabAssetStreamMe>.CheckField(FieldInfo field, bool isArray, Type nonArrayType, PrefabAssetStreamMe[] attributes)
        {
            // For arrays, nonArrayType is the element type, so int[] is rejected just like int,
            // while string[] passes.
            if (!nonArrayType.IsClass)
            {
                Logger.ErrorConcat<LibraryLog>(LibraryLog.MISC, "[PrefabAssetStreamMe] doesn't make sense for field \"", TypeExtensions.CSharpName(field.DeclaringType), ".", field.Name, "\" of type ", field.FieldType, "!");
                return false;
            }
            return true;
        }

        // All nested fields must share the same sequence id, otherwise no attributes apply.
        PrefabAssetStreamMe[] IAttributedFieldSelector<PrefabAssetStreamMe>.CoalesceAttributes(AttributedFieldCache<PrefabAssetStreamMe>.Field[] nestedFields)
        {
            // Needs at least one entry, and compares only the first attribute of each entry.
            // Sequence ids 2, 2, 3 give null; ids 2, 2, 2 return the first entry's attributes.
            PrefabAssetStreamMe[] attributes = nestedFields[0].attributes;
            if (attributes != null)
            {
                for (int i = 1; i < nestedFields.Length; i++)
                {
                    if (nestedFields[i].attributes == null || nestedFields[i].attributes[0].SequenceId != attributes[0].SequenceId)
                    {
                        attributes = null;
                        break;
                    }
                }
            }
            return attributes;
        }
    }
}
