global using SyncedProperty = PropertySystem.SyncPropertyAttribute;
using System;
using System.ComponentModel;
using UnityEngine;

namespace PropertySystem
{
    /// <summary>
    /// Marks a field for synchronization and persistence, with the scope it applies to.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, Inherited = false )]
    [ImmutableObject( true )]
    public sealed class SyncPropertyAttribute : Attribute
    {
        /// <summary>
        /// The scope is a set of PropertyFlags flags combined with a bitwise OR, for example syncOwner |
        /// save.
        /// </summary>
        public SyncPropertyAttribute( PropertyFlags scope ) { this.scope = scope; }
        /// <summary>
        /// The private setter keeps the attribute immutable after construction, matching
        /// ImmutableObject.
        /// </summary>
        public PropertyFlags scope { get; private set; }
    }

    /// <summary>
    /// Properties can be marked with this attribute to indicate that they should be included
    /// in the prop check, which detects whether the object has been tampered with.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, Inherited = false )]
    [ImmutableObject( true )]
    public sealed class PropCheckAttribute : Attribute
    {
        public PropCheckAttribute()
        {
        }
    }

    /// <summary>
    /// Marks fields that are assigned new values during gameplay and can be restored to their values
    /// at the time of the last checkpoint in Trick Shot mode.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, Inherited = false )]
    [ImmutableObject( true )]
    public sealed class TrickShotRestorableAttribute : Attribute
    {
        public TrickShotRestorableAttribute()
        {
        }
    }

    /// <summary>
    /// Associates a field with a property name.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, Inherited = false )]
    [ImmutableObject( true )]
    public sealed class PropertyNameAttribute : Attribute
    {
        public PropertyNameAttribute( string propertyName ) { PropertyName = propertyName; }
        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// Marks a field whose data takes part in merging a Data Descriptor.
    /// </summary>
    [AttributeUsage( AttributeTargets.Field, Inherited = false )]
    [ImmutableObject( true )]
    public sealed class TrumpAttribute : Attribute
    {
        public TrumpAttribute()
        {
        }
    }

} // End Namespace
