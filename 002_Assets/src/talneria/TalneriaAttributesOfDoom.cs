/*
 * Declares attributes that mark fields, methods and classes with editor metadata: numeric bounds,
 * text and type options, and a UID section lock. The PropertyAttribute subclasses keep their
 * settings in properties set only by their constructors. The two global aliases make
 * RangePropertyAttribute usable as RangeGenericProperty or IntRange in every file.
 */
global using RangeGenericProperty = talneria.RangePropertyAttribute;
global using IntRange = talneria.RangePropertyAttribute;
namespace talneria
{
	using TriggerProperties;
	using System;

	/// <summary>
	/// Field marker with no data; unlike the field attributes below, it derives from Attribute
	/// rather than PropertyAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MetadataFieldAttribute : Attribute
	{
	}

	/// <summary>
	/// Field marker with no settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class FlagPropertyAttribute : UnityEngine.PropertyAttribute
	{
	}

	/// <summary>
	/// Keeps both int and float bounds. Int arguments widen to float, while float arguments
	/// truncate toward zero for the int bounds, so (-1.5f, 2.7f) gives -1 and 2.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class RangePropertyAttribute : UnityEngine.PropertyAttribute
	{
		public RangePropertyAttribute(int min, int max)
		{
			MinIntValue = min;
			MaxIntValue = max;
			MinFloatValue = min;
			MaxFloatValue = max;
		}

		public RangePropertyAttribute(float min, float max)
		{
			MinIntValue = (int)min;
			MaxIntValue = (int)max;
			MinFloatValue = min;
			MaxFloatValue = max;
		}

		public int MinIntValue { get; private set; }
		public int MaxIntValue { get; private set; }
		public float MinFloatValue { get; private set; }
		public float MaxFloatValue { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class NumericFieldAttribute : UnityEngine.PropertyAttribute
	{
		/// <summary>
		/// Takes its bounds from a limit kind through SetLimits and uses the Default style.
		/// </summary>
		public NumericFieldAttribute(PropertyNumberLimiter numericLimitKind)
		{
			NumberStyle = NumericFieldStyle.Default;
			SetLimits(numericLimitKind);
		}

		public NumericFieldAttribute(PropertyNumberLimiter numericLimitKind, NumericFieldStyle style)
		{
			NumberStyle = style;
			SetLimits(numericLimitKind);
		}

		/// <summary>
		/// Explicit int bounds, widened to float for the float pair.
		/// </summary>
		public NumericFieldAttribute(int minInt, int maxInt)
		{
			NumberStyle = NumericFieldStyle.Default;
			MinIntValue = minInt;
			MaxIntValue = maxInt;
			MinFloatValue = minInt;
			MaxFloatValue = maxInt;
		}

		public NumericFieldAttribute(int minInt, int maxInt, NumericFieldStyle style)
		{
			NumberStyle = style;
			MinIntValue = minInt;
			MaxIntValue = maxInt;
			MinFloatValue = minInt;
			MaxFloatValue = maxInt;
		}

		/// <summary>
		/// Float bounds truncate toward zero for the int pair, so 0.9f gives 0.
		/// </summary>
		public NumericFieldAttribute(float minFloat, float maxFloat)
		{
			NumberStyle = NumericFieldStyle.Default;
			MinIntValue = (int)minFloat;
			MaxIntValue = (int)maxFloat;
			MinFloatValue = minFloat;
			MaxFloatValue = maxFloat;
		}

		public NumericFieldAttribute(float minFloat, float maxFloat, NumericFieldStyle style)
		{
			NumberStyle = style;
			MinIntValue = (int)minFloat;
			MaxIntValue = (int)maxFloat;
			MinFloatValue = minFloat;
			MaxFloatValue = maxFloat;
		}

		public int MinIntValue { get; private set; }
		public int MaxIntValue { get; private set; }
		public float MinFloatValue { get; private set; }
		public float MaxFloatValue { get; private set; }

		public NumericFieldStyle NumberStyle { get; private set; }

		/// <summary>
		/// Maps a limit kind to the matching type's range, stored as ints; UnsignedInt stops at
		/// int.MaxValue because the bounds are ints. A float cannot hold int.MaxValue exactly, so
		/// MaxFloatValue becomes 2^31. An unlisted kind leaves all four bounds at 0.
		/// </summary>
		private void SetLimits(PropertyNumberLimiter numericLimitKind)
		{
			switch (numericLimitKind)
			{
			// Default falls through to the full int range.
			case PropertyNumberLimiter.Default:
			case PropertyNumberLimiter.Int:
				MinIntValue = int.MinValue;
				MaxIntValue = int.MaxValue;
				MinFloatValue = MinIntValue;
				MaxFloatValue = MaxIntValue;
				break;
			case PropertyNumberLimiter.Byte:
				MinIntValue = Byte.MinValue;
				MaxIntValue = Byte.MaxValue;
				MinFloatValue = MinIntValue;
				MaxFloatValue = MaxIntValue;
				break;
			case PropertyNumberLimiter.Short:
				MinIntValue = Int16.MinValue;
				MaxIntValue = Int16.MaxValue;
				MinFloatValue = MinIntValue;
				MaxFloatValue = MaxIntValue;
				break;
			case PropertyNumberLimiter.UnsignedShort:
				MinIntValue = UInt16.MinValue;
				MaxIntValue = UInt16.MaxValue;
				MinFloatValue = MinIntValue;
				MaxFloatValue = MaxIntValue;
				break;
			case PropertyNumberLimiter.UnsignedInt:
				MinIntValue = 0;
				MaxIntValue = int.MaxValue;
				MinFloatValue = MinIntValue;
				MaxFloatValue = MaxIntValue;
				break;
			default:
				break;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class TextFieldAttribute : UnityEngine.PropertyAttribute
	{
		/// <summary>
		/// Forces no line style and sets no numeric type.
		/// </summary>
		public TextFieldAttribute()
		{
			ForceLineStyle = TextFieldLineStyle.Default;
			NumericType = null;
		}

		/// <summary>
		/// Giving a numeric type also forces a single line.
		/// </summary>
		public TextFieldAttribute(Type numericType)
		{
			ForceLineStyle = TextFieldLineStyle.SingleLine;
			NumericType = numericType;
		}

		public TextFieldAttribute(TextFieldLineStyle lineStyle)
		{
			ForceLineStyle = lineStyle;
			NumericType = null;
		}

		public TextFieldAttribute(TextFieldLineStyle lineStyle, Type numericType)
		{
			ForceLineStyle = lineStyle;
			NumericType = numericType;
		}

		public TextFieldLineStyle ForceLineStyle { get; private set; }

		public Type NumericType { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class TypeFilterAttribute : UnityEngine.PropertyAttribute
	{
		/// <summary>
		/// Left null by the empty constructor.
		/// </summary>
		public Type _typeFilter;

		public TypeFilterAttribute()
		{
		}

		public TypeFilterAttribute(Type type)
		{
			_typeFilter = type;
		}
	}

	/// <summary>
	/// Handles int and float bounds the same way as RangePropertyAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class SliderRangeAttribute : UnityEngine.PropertyAttribute
	{
		public SliderRangeAttribute(int minInt, int maxInt)
		{
			MinIntValue = minInt;
			MaxIntValue = maxInt;
			MinFloatValue = minInt;
			MaxFloatValue = maxInt;
		}

		public SliderRangeAttribute(float minFloat, float maxFloat)
		{
			MinIntValue = (int)minFloat;
			MaxIntValue = (int)maxFloat;
			MinFloatValue = minFloat;
			MaxFloatValue = maxFloat;
		}

		public int MinIntValue { get; private set; }
		public int MaxIntValue { get; private set; }
		public float MinFloatValue { get; private set; }
		public float MaxFloatValue { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class UidSectionAttribute : UnityEngine.PropertyAttribute
	{
		/// <summary>
		/// A null type and an empty name mean no section is locked.
		/// </summary>
		public UidSectionAttribute()
		{
			LockedUidSectionType = null;
			LockedUidSectionName = string.Empty;
		}

		/// <summary>
		/// sectionType must not be null, since its Namespace is read first.
		/// </summary>
		public UidSectionAttribute(Type sectionType)
		{
			// Only types in the WelreLia namespace lock a section. Anything else acts like the empty
			// constructor.
			if (sectionType.Namespace == "WelreLia")
			{
				LockedUidSectionType = sectionType;
				// Keeps the text after the last dot of the type's ToString, so WelreLia.Foo gives
				// Foo.
				LockedUidSectionName = LockedUidSectionType.ToString();
				var i = LockedUidSectionName.LastIndexOf('.');
				if (i > 0)
				{
					LockedUidSectionName = LockedUidSectionName.Remove(0, (i + 1));
				}
			}
			else
			{
				LockedUidSectionType = null;
				LockedUidSectionName = string.Empty;
			}
		}

		public Type LockedUidSectionType { get; private set; }

		public string LockedUidSectionName { get; private set; }
	}

	/// <summary>
	/// Method marker with no settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	public sealed class SkipMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// Method marker with no settings, separate from SkipMethodAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	public sealed class IgnoreMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// Class marker; Inherited = true makes subclasses report it too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public class TranslatableAttribute : Attribute
	{
	}
}
