using System;
using System.ComponentModel;

/// <summary>
/// Attribute that specifyes units of measurement for a property that contains measurable value.
/// </summary>
[ImmutableObject(true), AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
public sealed class UnitsAttribute : Attribute {
  readonly string units;

  public UnitsAttribute(string _units) {
    units = _units;
  }

  /// <summary>
  /// Returns units of measurement for the given member.
  /// </summary>
  /// <returns>Units of measurement.</returns>
  public static string GetUnits(System.Reflection.MemberInfo a)
  {
    var attrs = a.GetCustomAttributes(typeof(UnitsAttribute), false);
    // Returns an empty string when the member has no units attribute, and only attributes declared
    // directly on the member are read.
    return attrs.Length > 0 ? ((UnitsAttribute)attrs[0]).units : string.Empty;
  }
}
