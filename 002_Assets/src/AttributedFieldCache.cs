/*
 * Builds, once per type, a tree of the instance fields that an attribute selects, and caches it.
 * ForType checks the cache, and ForType2 walks the base type first and then each declared field. A
 * field is kept if it passes the serialisation, required-type, array and selector checks. A
 * failing field that is a serialisable plain class is explored instead, and its own matches become
 * children. Types from another assembly yield an empty array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Logging;
using UnityEngine;

public class AttributedFieldCache<TAttribute> where TAttribute : Attribute
{
	private readonly bool includeFieldsWithoutAttribute;

	private readonly bool allowNonSerialisedFields;

	private readonly Type requiredType;

	private readonly bool allowArrayTypes;

	private readonly IAttributedFieldSelector<TAttribute> selector;

	/// <summary>
	/// Keyed by the type that was scanned; each entry holds inherited fields followed by that
	/// type's own fields.
	/// </summary>
	private readonly Dictionary<Type, AttributedFieldCache<TAttribute>.Field[]> cachedFieldsByType = new Dictionary<Type, AttributedFieldCache<TAttribute>.Field[]>();

	public AttributedFieldCache(bool includeFieldsWithoutAttribute, bool allowNonSerialisedFields, Type requiredType, bool allowArrayTypes, IAttributedFieldSelector<TAttribute> selector)
	{
		this.includeFieldsWithoutAttribute = includeFieldsWithoutAttribute;
		this.allowNonSerialisedFields = allowNonSerialisedFields;
		this.requiredType = requiredType;
		this.allowArrayTypes = allowArrayTypes;
		this.selector = selector;
	}

	public AttributedFieldCache<TAttribute>.Field[] ForType(Type targetType)
	{
		AttributedFieldCache<TAttribute>.Field[] fields;
		if (!this.cachedFieldsByType.TryGetValue(targetType, out fields))
		{
			// An empty placeholder goes in before the scan so that a self-referencing type (a
			// class with a field of its own type) hits this entry when it recurses, and returns
			// empty instead of recursing forever.
			this.cachedFieldsByType[targetType] = EmptyArray<AttributedFieldCache<TAttribute>.Field>.Array;
			fields = this.ForType2(targetType);
			this.cachedFieldsByType[targetType] = fields;
		}
		return fields;
	}

	private AttributedFieldCache<TAttribute>.Field[] ForType2(Type targetType)
	{
		// Only types in the same assembly as this class are scanned, so base types such as
		// System.Object end the recursion with nothing.
		if (targetType.Assembly != Assembly.GetExecutingAssembly())
		{
			return EmptyArray<AttributedFieldCache<TAttribute>.Field>.Array;
		}
		List<AttributedFieldCache<TAttribute>.Field> list = new List<AttributedFieldCache<TAttribute>.Field>();
		if (targetType.BaseType != null)
		{
			// Base-type results come from the cache, so inherited fields appear first and a shared
			// base is scanned only once.
			list.AddRange(this.ForType(targetType.BaseType));
		}
		// DeclaredOnly keeps inherited fields from being added twice, since the base-type call
		// already supplied them.
		foreach (FieldInfo fieldInfo in targetType.GetFields(BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = fieldInfo.FieldType;
			bool isArray = false;
			// Arrays and List<T> are both marked isArray, and type becomes the element type; for
			// example, List<int> gives isArray true and type int.
			if (type.IsArray)
			{
				isArray = true;
				type = type.GetElementType();
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				isArray = true;
				type = type.GetGenericArguments()[0];
			}
			string notSerialisedReason;
			// A non-null reason means a Unity-style serialiser skips the field: [NonSerialized]
			// always excludes it, and otherwise it must be public or carry [SerializeField].
			if (fieldInfo.IsNotSerialized)
			{
				notSerialisedReason = "it has [NonSerialized] on it";
			}
			else if (fieldInfo.IsPublic || fieldInfo.GetCustomAttributes(typeof(SerializeField), false).Length > 0)
			{
				notSerialisedReason = null;
			}
			else
			{
				notSerialisedReason = "it's not public and it doesn't have [SerializeField] on it";
			}
			TAttribute[] fieldAttributes = (TAttribute[])fieldInfo.GetCustomAttributes(typeof(TAttribute), false);
			if (fieldAttributes.Length > 0 || this.includeFieldsWithoutAttribute)
			{
				// A check failure logs an error only when the field carries the attribute; fields
				// taken in through includeFieldsWithoutAttribute are skipped silently.
				if (notSerialisedReason != null && !this.allowNonSerialisedFields)
				{
					if (fieldAttributes.Length > 0)
					{
						Logger.ErrorConcat(LibraryLog.MISC, new object[]
						{
							"[",
							TypeNameUtil.CSharpName(typeof(TAttribute)),
							"] doesn't make sense for field \"",
							TypeNameUtil.CSharpName(fieldInfo.DeclaringType),
							".",
							fieldInfo.Name,
							"\": ",
							notSerialisedReason,
							"!"
						});
					}
				}
				else if (this.requiredType != null && fieldInfo.FieldType != this.requiredType && type != this.requiredType)
				{
					if (fieldAttributes.Length > 0)
					{
						Logger.ErrorConcat(LibraryLog.MISC, new object[]
						{
							"[",
							TypeNameUtil.CSharpName(typeof(TAttribute)),
							"] doesn't make sense for field \"",
							TypeNameUtil.CSharpName(fieldInfo.DeclaringType),
							".",
							fieldInfo.Name,
							"\": it doesn't have type ",
							TypeNameUtil.CSharpName(this.requiredType),
							"!"
						});
					}
				}
				else if (isArray && !this.allowArrayTypes)
				{
					if (fieldAttributes.Length > 0)
					{
						Logger.ErrorConcat(LibraryLog.MISC, new object[]
						{
							"[",
							TypeNameUtil.CSharpName(typeof(TAttribute)),
							"] doesn't make sense for field \"",
							TypeNameUtil.CSharpName(fieldInfo.DeclaringType),
							".",
							fieldInfo.Name,
							"\": array types aren't supported!"
						});
					}
				}
				else if (this.selector == null || this.selector.CheckField(fieldInfo, isArray, type, fieldAttributes))
				{
					list.Add(new AttributedFieldCache<TAttribute>.Field(fieldAttributes, isArray, fieldInfo, null));
					// An accepted field is a leaf, and its own members are not explored.
					continue;
				}
			}
			// A field that was not accepted is searched for nested matches if it is serialised and
			// is a serialisable class not derived from UnityEngine.Object.
			if (notSerialisedReason == null && type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				AttributedFieldCache<TAttribute>.Field[] childFields = this.ForType(type);
				if (childFields != null && childFields.Length > 0)
				{
					// The node's attributes are merged from its children by the selector, or left
					// null when there is no selector.
					TAttribute[] attributes = (this.selector != null) ? this.selector.CoalesceAttributes(childFields) : null;
					list.Add(new AttributedFieldCache<TAttribute>.Field(attributes, isArray, fieldInfo, childFields));
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// One node of the tree, where children is null for a leaf and non-null for a container whose
	/// matches lie inside it.
	/// </summary>
	public class Field
	{
		public readonly TAttribute[] attributes;

		public readonly bool isArray;

		public readonly FieldInfo field;

		public readonly AttributedFieldCache<TAttribute>.Field[] children;

		public Field(TAttribute[] attributes, bool isArray, FieldInfo field, AttributedFieldCache<TAttribute>.Field[] children)
		{
			this.attributes = attributes;
			this.isArray = isArray;
			this.field = field;
			this.children = children;
		}
	}
}
