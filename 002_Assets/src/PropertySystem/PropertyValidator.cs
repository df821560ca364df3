/*
 * Checks a type by reflection against the property system's shape rules and collects every
 * violation as text, instead of stopping at the first one. CheckClass handles the holder-level
 * checks. RecursiveCheckType then walks array element types and the types of [SyncProperty] fields
 * depth-first. All levels share one error builder, a path builder that PathHolder extends per
 * member, and a visited set, so each type is checked once and self-referencing types terminate.
 * Atomic types are never descended into. The result is "OK" or "Errors:" followed by one block per
 * problem.
 */
namespace PropertySystem
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using UnityEngine;
	using Object = System.Object;

	public static class PropertyValidator
	{
		private const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Field names a holder type may not declare, checked only at the top level by CheckClass.
		/// </summary>
		public static readonly string[] ReservedFields = new string[] { "_id", "version" };

		public static bool CheckClass(Type type, out string result)
		{
			StringBuilder stringBuilder = new StringBuilder();

			if (!typeof(IPropertyHolder).IsAssignableFrom(type))
			{
				stringBuilder.AppendFormat("\"{0}\" must implement \"IPropertyContainer\"\n", type.Name);
			}

			// Without DeclaredOnly, this also sees non-private instance fields inherited from base
			// types, whereas RecursiveCheckType looks only at declared members.
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			var fn = from g in fieldInfos
				where ReservedFields.Contains(g.Name)
				select g.Name;

			foreach (var f in fn)
			{
				stringBuilder.AppendFormat("\"{0}\" cannot have reserved field \"{1}\"\n", type.Name, f);
			}
			// Check that other elements are of allowed or atomic types.
			RecursiveCheckType(type, 0, new StringBuilder(type.Name), stringBuilder, new HashSet<Type>());
			if (stringBuilder.Length > 0)
			{
				// Returns false with every collected message, so callers can show all problems at
				// once.
				result = "Errors:\n" + stringBuilder;
				return false;
			}
			result = "OK";
			return true;
		}

		/// <summary>
		/// Types treated as single values: their members are not validated or descended into, and
		/// they need no [SyncProperty] fields.
		/// </summary>
		public static bool IsAtomic(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2)
				|| type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion)
				|| type == typeof(Color) || type == typeof(DateTime);
		}

		/// <summary>
		/// scope holds the flags of the field that referenced this type, and CheckClass passes 0
		/// for the root. scope decides which field kinds the type must contain. path is mutated in
		/// place by PathHolder, so each message shows the member path current when it was appended.
		/// </summary>
		private static void RecursiveCheckType(Type type, PropertyFlags scope, StringBuilder path, StringBuilder errors, ICollection<Type> visited)
		{
			// The array type itself gets no member checks. Its element type is checked under the
			// "@" path part, the same name AddChangeHandler accepts for array elements.
			if (type.IsArray)
			{
				using (new PathHolder(path, "@"))
				{
					if (!PropertyValidator.IsAtomic(type.GetElementType()) && !visited.Contains(type.GetElementType()))
					{
						RecursiveCheckType(type.GetElementType(), scope, path, errors, visited);
					}
					return;
				}
			}
			string name = type.Name;
			PropertyInfo[] allProperties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.NonPublic);

			if (allProperties.Length > 0)
			{
				errors.AppendFormat("\"{0}\" Cannot have properties!\n", name);
			}
			MethodInfo[] methodInfos = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.NonPublic);
			// The error appears only when methods are declared and none is named ToString. A type
			// that declares ToString passes this check whatever else it declares.
			bool hasToStringMethod = methodInfos.Any(r => r.Name == "ToString");

			if (methodInfos.Length > 0 && !hasToStringMethod)
			{
				errors.AppendFormat("\"{0}\" Cannot have methods except ToString!\n", name);
			}
			EventInfo[] eventInfos = type.GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.NonPublic);

			if (eventInfos.Length > 0)
			{
				errors.AppendFormat("\"{0}\" Cannot have events!\n", name);
			}
			ConstructorInfo[] constructorInfos = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.NonPublic);
			// True when any declared constructor takes parameters. A type with only a
			// parameterless or static constructor passes.
			bool useEmptyConstructor = constructorInfos.Any(x => x.GetParameters().Length != 0);

			if (useEmptyConstructor)
			{
				errors.AppendFormat("\"{0}\" Cannot have constructors with parameters!\n", name);
			}
			// Marked before scanning fields, so a field whose type is this type does not recurse
			// again.
			visited.Add(type);
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
			bool hasSaveField = false;
			bool hasSyncField = false;
			FieldInfo[] fieldsToCheck = fieldInfos;

			for (int i = 0; i < fieldsToCheck.Length; i++)
			{
				FieldInfo fieldInfo = fieldsToCheck[i];
				// Problems gathered for this field alone. Where they are written depends on which
				// attribute the field has.
				List<string> problems = new List<string>();

				if (!fieldInfo.IsPublic)
				{
					problems.Add("must be public");
				}
				if (fieldInfo.IsStatic)
				{
					problems.Add("must not be static");
				}
				SyncPropertyAttribute propertyAttribute = MatchmakingInfoExtensions.GetCustomAttribute<SyncPropertyAttribute>(fieldInfo);
				PropertyEnablerAttribute enablerAttribute = MatchmakingInfoExtensions.GetCustomAttribute<PropertyEnablerAttribute>(fieldInfo);

				if (propertyAttribute == null && enablerAttribute == null)
				{
					problems.Add("doesn't have [Property] or [Enabler] attribute");
				}
				if (propertyAttribute != null && enablerAttribute != null)
				{
					problems.Add("have both [Property] and [Enabler] attribute");
				}
				if (enablerAttribute != null)
				{
					// An enabler must name a declared field that has a SyncPropertyAttribute whose
					// scope lacks the save bit. For example, a bound field of type int[] requires
					// the enabler to be bool[], and a bound int requires bool.
					FieldInfo boundField = fieldInfos.FirstOrDefault(f => f.Name == enablerAttribute.PropertyName && MatchmakingInfoExtensions.GetCustomAttribute<SyncPropertyAttribute>(f) != null && !PropertyFlagsExtensions.IsSave(MatchmakingInfoExtensions.GetCustomAttribute<SyncPropertyAttribute>(f).scope));

					if (boundField == null)
					{
						problems.Add("Bound property " + enablerAttribute.PropertyName + " doesn't exist");
					}
					else if (fieldInfo.FieldType != (boundField.FieldType.IsArray ? typeof(bool[]) : typeof(bool)))
					{
						problems.Add("Enabler field type " + fieldInfo.FieldType + " should be " + (boundField.FieldType.IsArray ? typeof(bool[]) : typeof(bool)) + " because of bound property " + boundField.Name);
					}
				}
				else if (propertyAttribute != null)
				{
					// These record whether any field of this type carries the save bit or a sync
					// bit, for the checks after the loop.
					if (PropertyFlagsExtensions.IsSave(propertyAttribute.scope))
					{
						hasSaveField = true;
					}
					if (PropertyFlagsExtensions.IsSync(propertyAttribute.scope))
					{
						hasSyncField = true;
					}
					// PathHolder appends the field name to the path for this block, so nested errors show
					// the full member path.
					using (new PathHolder(path, fieldInfo.Name))
					{
						// Problems for fields with an enabler attribute, or with neither
						// attribute, are written after this branch.
						if (problems.Count > 0)
						{
							errors.AppendFormat("\"{0}\"::\"{1}\":\n{2}\n", name, path, string.Join("\n", problems.ToArray()));
						}
						if (!IsAtomic(fieldInfo.FieldType) && !visited.Contains(fieldInfo.FieldType))
						{
							// The field's own scope is passed down, so the nested type must
							// contain fields matching it.
							RecursiveCheckType(fieldInfo.FieldType, propertyAttribute.scope, path, errors, visited);
						}
					}
				}
				// Constants are never synced, so a constant without an attribute is not a problem.
				if ((enablerAttribute != null || propertyAttribute == null) && problems.Count > 0 && !fieldInfo.IsLiteral)
				{
					using (new PathHolder(path, fieldInfo.Name))
					{
						errors.AppendFormat("\"{0}\"::\"{1}\":\n{2}\n", name, path, string.Join("\n", problems.ToArray()));
					}
				}
			}
			// When the referencing scope equals Default, the type needs at least one save or sync
			// field. Otherwise only that one error is reported and the scope checks are skipped.
			if (scope == PropertyFlags.Default && !hasSaveField && !hasSyncField)
			{
				errors.AppendFormat("\"{0}\" doesn't have any fields with [Property] attribute!\n", name);
				return;
			}
			// A field with the save bit must point to a type that has a save field of its own. For
			// example, a save-scoped field whose type holds only sync-scoped fields is reported
			// here.
			if (PropertyFlagsExtensions.IsSave(scope) && !hasSaveField)
			{
				errors.AppendFormat("\"{0}\" doesn't have any fields with [Property(Scope.save)] attribute but is a save property in {1}. Please remove redundant scope.\n", name, path);
			}
			// This applies the same rule for the sync bits: a sync-scoped field's type needs a
			// sync field.
			if (PropertyFlagsExtensions.IsSync(scope) && !hasSyncField)
			{
				errors.AppendFormat("\"{0}\" doesn't have any fields with [Property(Scope.save)] attribute but is a save property in {1}. Please remove redundant scope.\n", name, path);
			}
		}
	}
}
