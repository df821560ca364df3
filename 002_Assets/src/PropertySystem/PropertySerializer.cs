/*
 * Turns an object graph marked with sync-property attributes into compact bit-stream deltas and
 * applies them back. GetSchema reflects a type once into a cached Schema tree whose nodes carry
 * delegates for atomic, array or compound values. Serialize walks that tree comparing the live
 * object with a stored last-synced copy, updates that copy, writes the changes once per scope to
 * each stream and fires change handlers, while a separate path diffs against an empty state to
 * send everything. Deserialize reads the same count, index and value layout, writes values into
 * the container and raises a change handler for each received member. The schema cache and the
 * path StringBuilder are static and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Logging;
using uLink;
using PropertyAttribute = PropertySystem.SyncPropertyAttribute;


namespace PropertySystem {
    using PropertyContainer = IPropertyHolder;

    public static class PropertySerializer {
        #region Fields and properties

        public const string EnablerPostfix = "Enabled";
        /// <summary>
        /// Written in place of an array length to mark a null array; DeserializeArray checks for it
        /// before rejecting other negative lengths.
        /// </summary>
        private const short nullArray = -1;


        /// <summary>
        /// Schemas already built, keyed by container type; an entry is added once per type and
        /// never removed.
        /// </summary>
        private static readonly Dictionary<Type, SchemaContainer> schemas;
        /// <summary>
        /// Single path buffer handed to every change handler; member names and array indexes are
        /// given to it through PathHolder as the walk goes deeper.
        /// </summary>
        private static readonly StringBuilder propertyPathBuilder;

        #endregion

        #region Initialization

        static PropertySerializer() {
            propertyPathBuilder = new StringBuilder();
            schemas = new Dictionary<Type, SchemaContainer>();
        }

        #endregion

        #region Schema Preparation

        /// <summary>
        /// Returns the cached schema, or validates the type, throwing DataAttributeBuildException
        /// with the validator's message on failure, then builds, caches and returns a new one.
        /// </summary>
        public static SchemaContainer GetSchema(Type type) {
            SchemaContainer cached;
            if (schemas.TryGetValue(type, out cached))
                return cached;

            string extended;
            if (!PropertyValidator.CheckClass(type, out extended))
                throw new DataAttributeBuildException(extended);

            // Ids are counted from 1 because the root takes 0, and children are numbered before
            // their parent: a root with an int a and a compound b holding x and y gives a=1, x=2,
            // y=3, b=4, leaving the counter at 5, which becomes FieldsCount.
            int changeHandlerIdsCount = 1;
            var result = new SchemaContainer { root = BuildType(type, ref changeHandlerIdsCount, new Dictionary<Type, Schema.FieldType>()) };
            
            schemas[type] = result;

            var rootSchema = result.root;
            if (rootSchema != null) {
                // Id 0 is what Serialize and Deserialize pass for the whole-object change call.
                rootSchema.field.changeHandlerId = 0;
                rootSchema.field.scope = PropertyScope.all;
                result.FieldsCount = changeHandlerIdsCount;
            }

            return result;
        }

        /// <summary>
        /// Builds a nameless schema for a bare type, the root or an array element; the visited-type
        /// map is copied so types seen on one branch don't cut off a sibling branch.
        /// </summary>
        private static Schema BuildType(Type type, ref int changeHandlerIdsCount, IDictionary<Type, Schema.FieldType> alreadyProcessed) {
            return BuildSchema(new Schema(type), ref changeHandlerIdsCount, new Dictionary<Type, Schema.FieldType>(alreadyProcessed));
        }

        /// <summary>
        /// Builds the schema for one field, throwing if it lacks the sync-property attribute. The
        /// InstantProperty attribute sets instantUpdate and the InstantChange attribute sets
        /// skipOverallChangeHandlers. The changeHandlerId is left invalid here; AddMembers assigns
        /// it after nested members have taken theirs.
        /// </summary>
        private static Schema BuildMember(FieldInfo memberField, ref int changeHandlerIdsCount, IDictionary<Type, Schema.FieldType> alreadyProcessed, FieldInfo propertyEnabler) {
            var property = MatchmakingInfoExtensions.GetCustomAttribute<PropertyAttribute>(memberField);
            if (property == null) {
                throw new DataAttributeBuildException(string.Format("field {0} doesn't have [Property] attribute", memberField.Name));
            }
            var getValue = new Func<object, object>(memberField.GetValue);
            // For a plain field the enabler is a bool field on the owning object; without an
            // enabler the member counts as enabled.
            var isEnabled = propertyEnabler != null && !memberField.FieldType.IsArray
                ? (Func<object,bool>)(obj => (bool)propertyEnabler.GetValue(obj))
                : (j => true);
            // For an array field the enabler is a bool array read by element index, so it must be
            // at least as long as the synced array or the lookup throws.
            var isArrayItemEnabled = propertyEnabler != null && memberField.FieldType.IsArray
                ? (Func<object, int, bool>)((obj, idx) => ((bool[])propertyEnabler.GetValue(obj))[idx])
                : ((m, n) => true);
            var schema = new Schema(
                memberField.Name,
                property.scope,
                MatchmakingInfoExtensions.HasCustomAttribute<InstantPropertyAttribute>(memberField),
                MatchmakingInfoExtensions.HasCustomAttribute<InstantChangeAttribute>(memberField),
                memberField.FieldType,
                isEnabled,
                isArrayItemEnabled,
                getValue,
                memberField.SetValue);
            return BuildSchema(schema, ref changeHandlerIdsCount, new Dictionary<Type, Schema.FieldType>(alreadyProcessed));
        }
        
        /// <summary>
        /// Chooses the diff, update, serialize and deserialize delegates by kind: atomic types per
        /// PropertyValidator, arrays with one element schema, and everything else as a compound of
        /// the public instance fields declared on the type itself. A nested instantUpdate flag is
        /// copied up to the containing schema so an update limited to instant members still
        /// descends into it.
        /// </summary>
        private static Schema BuildSchema(Schema schema, ref int changeHandlerIdsCount, IDictionary<Type, Schema.FieldType> alreadyProcessed) {
            var fieldType = schema.fieldType.type;
            if (PropertyValidator.IsAtomic(fieldType)) {
                // atomic
                schema.fieldType.getDiff = GetDiffAtomic;
                schema.fieldType.getDiffAndUpdate = GetDiffAndUpdateAtomic;
                schema.fieldType.serializeDiff = SerializeAtomic;
                schema.fieldType.deserializeDiff = DeserializeAtomic;
            } else if (fieldType.IsArray) {
                // The element schema is named "@" and gets its id here, before the array field
                // itself, which receives its id later in AddMembers.
                schema.fieldType.members = new List<Schema> { BuildType(fieldType.GetElementType(), ref changeHandlerIdsCount, alreadyProcessed) };
                var member = schema.fieldType.members[0];
                member.field.name = "@";
                member.field.changeHandlerId = changeHandlerIdsCount++;
                if (member.field.instantUpdate && !schema.field.instantUpdate) {
                    schema.field.instantUpdate = true;
                }
                schema.fieldType.getDiff = GetDiffArray;
                schema.fieldType.getDiffAndUpdate = GetDiffAndUpdateArray;
                schema.fieldType.serializeDiff = SerializeArray;
                schema.fieldType.deserializeDiff = DeserializeArray;
            } else {
                Schema.FieldType localAlreadyProcessed;
                // A type met again on the current path shares the outer member list, so recursive
                // types end here instead of looping forever.
                if (alreadyProcessed.TryGetValue(fieldType, out localAlreadyProcessed)) {
                    schema.fieldType.members = localAlreadyProcessed.members;
                    schema.fieldType.getDiff = GetDiffCompound;
                    schema.fieldType.getDiffAndUpdate = GetDiffAndUpdateCompound;
                    schema.fieldType.serializeDiff = SerializeCompound;
                    schema.fieldType.deserializeDiff = DeserializeCompound;
                    return schema;
                }

                // Registered before the members are built so a field of this same type further
                // down the path reuses this member list.
                alreadyProcessed.Add(fieldType, schema.fieldType);

                var members = schema.fieldType.members = new List<Schema>();
                // DeclaredOnly leaves out fields inherited from base classes.
                AddMembers(fieldType.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly), members, ref changeHandlerIdsCount, alreadyProcessed);
                var hasInstantUpdate = false;
                // Index is the position in the sorted list; it is what goes on the wire and what
                // diffs and GetScopedDiff use to find the member.
                for (short i = 0; i != members.Count; ++i) {
                    members[i].field.index = i;
                    hasInstantUpdate |= members[i].field.instantUpdate;
                }
                if (hasInstantUpdate && !schema.field.instantUpdate) {
                    schema.field.instantUpdate = true;
                }
                schema.fieldType.getDiff = GetDiffCompound;
                schema.fieldType.getDiffAndUpdate = GetDiffAndUpdateCompound;
                schema.fieldType.serializeDiff = SerializeCompound;
                schema.fieldType.deserializeDiff = DeserializeCompound;
            }
            return schema;
        }
        
        /// <summary>
        /// Builds member schemas in ordinal name order, leaving out fields marked as enablers; each
        /// remaining field is paired with the enabler whose PropertyName equals its name, or with
        /// none.
        /// </summary>
        private static void AddMembers(IEnumerable<FieldInfo> fields, List<Schema> members, ref int changeHandlerIdsCount, IDictionary<Type, Schema.FieldType> alreadyProcessed) {
            // This is not a strong requirement... Actually the only place where sorted member list is indeed required is arrays,
            // because arrays are indexed by member ids (we don't pass member name for an array, only index). But there's no problem to
            // sort all member lists since it's a one-time operation and it results in much more deterministic behavior.
            var sortedFields = fields.ToList();
            sortedFields.Sort((j, l) => String.CompareOrdinal(j.Name, l.Name));
            foreach (var fieldInfo in sortedFields.Where(field => !MatchmakingInfoExtensions.HasCustomAttribute<PropertyEnablerAttribute>(field))) {
                var field = fieldInfo;
                var member = BuildMember(field, ref changeHandlerIdsCount, alreadyProcessed, sortedFields.FirstOrDefault(f => {
                    var attr = MatchmakingInfoExtensions.GetCustomAttribute<PropertyEnablerAttribute>(f);
                    return attr != null && attr.PropertyName == field.Name;
                }));
                // Ids are given after the member's subtree is built, so nested members and array
                // elements are numbered before the field that contains them.
                if (member.field.changeHandlerId == Schema.Field.invalidChangeHandlerId) {
                    member.field.changeHandlerId = changeHandlerIdsCount++;
                }
                members.Add(member);
            }
        }

        #endregion

        /// <summary>
        /// One entry of a diff list: a member or element index paired with that entry's diff, which
        /// is a value, null, or a nested list. The length-only constructor makes the first entry of
        /// an array diff, where Index carries the array length.
        /// </summary>
        private struct Diff {
            public readonly short Index;
            public readonly object Obj;

            public Diff(short index, object obj) {
                Index = index;
                Obj = obj;
            }

            public Diff(short length)
            {
                Index = length;
                Obj = null;
            }
        }

        #region Serializing

        /// <summary>
        /// Writes one sync step. The owner and others streams get the delta since the stored
        /// last-synced state, each filtered by its own scope; the requested-all stream gets a full
        /// snapshot, the diff against an empty state. With updateAll false only instantUpdate
        /// members, and members containing them, are compared.
        /// </summary>
        public static void Serialize(PropertyContainer t, BitStream syncOwnerStream, BitStream requstedAllPropertiesStream, BitStream syncOthersStream, bool updateAll)
        {
            var schemaContainer = GetSchema(t.GetType());
            if ((schemaContainer == null) || (schemaContainer.root == null))
                return;
            var rootSchema = schemaContainer.root;

            if ((syncOwnerStream != null) || (syncOthersStream != null)) {
                object lastState = t.State.Sync;
                object diff;

                // With no stored state yet, one is created and member change handlers are not
                // fired for this first fill; the root handler below still runs if anything
                // differed.
                var hasState = true;
                if (lastState == null) {
                    t.State.Sync = lastState = t.CreateState();
                    hasState = false;
                }

                // Compares t with lastState, copies changed values into lastState and returns one
                // diff tree, or NotChanged; the same tree is then serialized separately per scope.
                diff = rootSchema.fieldType.getDiffAndUpdate(t, null, rootSchema, propertyPathBuilder, t, ref lastState, updateAll, hasState);

                if (!(diff is NotChanged)) {
                    if (syncOwnerStream != null) {
                        rootSchema.fieldType.serializeDiff(PropertyScope.syncOwner, rootSchema, diff, syncOwnerStream);
                    }
                    if (syncOthersStream != null) {
                        rootSchema.fieldType.serializeDiff(PropertyScope.syncOthers, rootSchema, diff, syncOthersStream);
                    }

                    t.OnChange(rootSchema.field.changeHandlerId, rootSchema.field.skipOverallChangeHandlers, propertyPathBuilder, lastState, t, false);
                }
            }
            if ((requstedAllPropertiesStream != null))
            {
                // The empty state is created once and kept, and getDiff does not modify it, so
                // each full snapshot is a diff against the same blank object.
                var emptyState = t.EmptyState;
                if (emptyState == null) {
                    t.EmptyState = emptyState = t.CreateState();
                }
                var emptyValue = emptyState;
                var diff = rootSchema.fieldType.getDiff(rootSchema, t, emptyValue);
                if (!(diff is NotChanged))
                {
                    // Snapshots use the syncOthers scope only, so members scoped to the owner
                    // alone are not included.
                    rootSchema.fieldType.serializeDiff(PropertyScope.syncOthers, rootSchema, diff, requstedAllPropertiesStream);
                }
            }
        }

        /// <summary>
        /// Diffs without updating: the same reference gives NotChanged, a null property gives null
        /// (the value became null), and otherwise each member is compared, all members of a null
        /// baseline being taken as null. Returns the changed entries or NotChanged.
        /// </summary>
        private static object GetDiffCompound(Schema schema, object property, object last) {
            if (property == last)
                return NotChanged.Value;
            if (property == null)
                return null;
            List<Diff> diffs = null;
            foreach (var memberSchema in schema.fieldType.members) {
                var member = memberSchema.fieldType.getValue(property);
                var emptyMember = (last == null) ? null : memberSchema.fieldType.getValue(last);
                var diff = memberSchema.fieldType.getDiff(memberSchema, member, emptyMember);
                if (!(diff is NotChanged)) {
                    if (diffs == null)
                        diffs = new List<Diff>();
                    diffs.Add(new Diff(memberSchema.field.index, diff));
                }
            }
            return diffs ?? (object)NotChanged.Value;
        }

        /// <summary>
        /// Like GetDiffCompound but also brings lastState in line with value: a null value clears
        /// it, a missing one is created with Activator, so reference types need a public
        /// parameterless constructor, and each changed member is written back. Members are skipped
        /// when disabled, or when updateAll is false and they are not instantUpdate.
        /// </summary>
        private static object GetDiffAndUpdateCompound(PropertyContainer container, object parent, Schema schema, StringBuilder propertyPath, object value, ref object lastState, bool updateAll, bool triggerChangeHandler) {
            if (value == lastState)
                return NotChanged.Value;
            if (value == null) {
                lastState = null;
                return null;
            }
            if (lastState == null) {
                lastState = Activator.CreateInstance(schema.fieldType.type);
            }
            List<Diff> diffs = null;
            foreach (var memberSchema in schema.fieldType.members) {
                if (!updateAll && !memberSchema.field.instantUpdate) {
                }
                else {
                    if (!memberSchema.field.isEnabled(value)) continue;
                    var member = memberSchema.fieldType.getValue(value);
                    var lastMember = memberSchema.fieldType.getValue(lastState);
                    // The old member is kept because the recursive call may replace lastMember
                    // through its ref parameter, for example with a new array or a new atomic
                    // value.
                    var oldMember = lastMember;
                    using (var ph = new PathHolder(propertyPath, memberSchema.field.name)) {
                        var diff = memberSchema.fieldType.getDiffAndUpdate(container, value, memberSchema, propertyPath, member, ref lastMember, updateAll, triggerChangeHandler);
                        if (diff is NotChanged) continue;
                        if (diffs == null)
                            diffs = new List<Diff>();
                        diffs.Add(new Diff(memberSchema.field.index, diff));
                        if (triggerChangeHandler) {
                            container.OnChange(memberSchema.field.changeHandlerId, memberSchema.field.skipOverallChangeHandlers, propertyPath, oldMember, member, PropertyValidator.IsAtomic(memberSchema.fieldType.type));
                        }
                        // Writing back is needed: for a new array, a new instance or a value-type
                        // member, the change made through the ref local would otherwise be lost.
                        memberSchema.fieldType.setValue(lastState, lastMember);
                    }
                }
            }
            return diffs ?? (object)NotChanged.Value;
        }

        /// <summary>
        /// Keeps the top-level entries of a compound diff whose member scope overlaps scope and
        /// that still have something to send under it. A non-list diff, an atomic value or null,
        /// counts when the member is in scope; a nested compound counts only if an entry inside it
        /// passes the same test. For an array the length entry is skipped, and the array counts if
        /// it changed only in length or if any element diff is a value or a compound with an
        /// in-scope entry.
        /// </summary>
        private static List<Diff> GetScopedDiff(PropertyScope scope, Schema schema, object diff) {
            Func<Schema, Diff, bool> predicate = null;
            predicate = (parentSchema, diff_) => {
                var memberSchema = parentSchema.fieldType.members[diff_.Index];
                if ((memberSchema.field.scope & scope) == 0)
                    return false;
                if (!(diff_.Obj is List<Diff>))
                    return true;
                IEnumerable<Diff> diffs = (List<Diff>) diff_.Obj;
                                
                if (memberSchema.fieldType.type.IsArray) { // 1d-arrays only
                    diffs = diffs.Skip(1);
                    memberSchema = memberSchema.fieldType.members[0];
                    if (!diffs.Any())
                        return true;
                    return diffs.Any(d => !(d.Obj is List<Diff>) || ((List<Diff>) d.Obj).Any(dd => predicate(memberSchema, dd)));
                }
                return diffs.Any(d => predicate(memberSchema, d));
            };
            return ((List<Diff>) diff).Where(d => predicate(schema, d)).ToList();
        }

        /// <summary>
        /// Layout: a short count, then per entry a short member index and the member's own
        /// encoding; a count of 0 marks null. When nothing is in scope nothing is written, which at
        /// the root leaves the stream empty so Deserialize sees EOF; nested compounds and array
        /// items are only reached after the same scope test found something to write.
        /// </summary>
        private static void SerializeCompound(PropertyScope scope, Schema schema, object diff, BitStream stream) {
            if (diff == null) {
                stream.Write((short) 0);
                return;
            }
            var scopedDiff = GetScopedDiff(scope, schema, diff);
            if (scopedDiff.Count == 0)
                return;
            stream.Write((short) scopedDiff.Count);
            foreach (var d in scopedDiff) {
                var memberSchema = schema.fieldType.members[d.Index];
                // Equal to d.Index, since each member sits at its own index in the list.
                stream.Write(memberSchema.field.index);
                memberSchema.fieldType.serializeDiff(scope, memberSchema, d.Obj, stream);
            }
        }

        /// <summary>
        /// The result starts with the length entry, then diffs for changed elements in the shared
        /// range and a diff against null for each element past the baseline's length; it is
        /// NotChanged only if nothing differs and the length is the same. Example: baseline [1,2]
        /// and property [1,3,4] give [length 3, (1:3), (2:4)]; baseline [1,2,3] and property [1,2]
        /// give just [length 2].
        /// </summary>
        private static object GetDiffArray(Schema schema, object property, object last) {
            if (property == last)
                return NotChanged.Value;
            if (property == null)
                return null;
            var array = (Array) property;
            var result = new List<Diff> { new Diff((short)array.Length) };
            var memberSchema = schema.fieldType.members[0];
            var emptyArray = (Array) last;
            var emptyLength = emptyArray == null ? 0 : emptyArray.Length;
            var minLength = Math.Min(array.Length, emptyLength);
            for (var i = 0; i != minLength; ++i) {
                var member = array.GetValue(i);
                var emptyMember = emptyArray.GetValue(i);
                var diff = memberSchema.fieldType.getDiff(memberSchema, member, emptyMember);
                if (!(diff is NotChanged)) {
                    result.Add(new Diff((short)i, diff));
                }
            }
            for (var i = minLength; i < array.Length; ++i) {
                result.Add(new Diff((short)i, memberSchema.fieldType.getDiff(memberSchema, array.GetValue(i), null)));
            }
            return (result.Count == 1 && emptyLength == array.Length) ? (object)NotChanged.Value : result;
        }

        /// <summary>
        /// Creates or resizes the stored array to the source length, marking the length as changed,
        /// then diffs each enabled element against its stored copy, fires the element handler with
        /// the array's skipOverallChangeHandlers flag, and writes the element back. Enabled flags
        /// are read from parent, the object holding the array field; disabled elements are neither
        /// sent nor copied. Returns NotChanged only if the length is unchanged and no element
        /// differs.
        /// </summary>
        private static object GetDiffAndUpdateArray(PropertyContainer container, object parent, Schema schema, StringBuilder propertyPath, object value, ref object lastState, bool updateAll, bool triggerChangeHandler) {
            if (value == lastState)
                return NotChanged.Value;
            if (value == null) {
                lastState = null;
                return null;
            }
            var srcArray = (Array)value;
            var result = new List<Diff> { new Diff((short)srcArray.Length) };
            var memberSchema = schema.fieldType.members[0];
            var dstArray = (Array)lastState;
            var changed = false;
            if (dstArray == null) {
                lastState = dstArray = Array.CreateInstance(memberSchema.fieldType.type, srcArray.Length);
                changed = true;
            }
            else if (dstArray.Length != srcArray.Length) {
                lastState = dstArray = ArrayExtensions.WithResize(dstArray, srcArray.Length);
                changed = true;
            }
            for (short i = 0; i != srcArray.Length; ++i) {
                if (!schema.field.isArrayItemEnabled(parent, i)) continue;
                var member = srcArray.GetValue(i);
                var lastMember = dstArray.GetValue(i);
                var oldMember = lastMember;
                using (var ph = new PathHolder(propertyPath, i)) {
                    var diff = memberSchema.fieldType.getDiffAndUpdate(container, value, memberSchema, propertyPath, member, ref lastMember, updateAll, triggerChangeHandler);
                    if (diff is NotChanged) continue;
                    result.Add(new Diff(i, diff));
                    if (triggerChangeHandler) {
                        container.OnChange(memberSchema.field.changeHandlerId, schema.field.skipOverallChangeHandlers, propertyPath, oldMember, member, PropertyValidator.IsAtomic(memberSchema.fieldType.type));
                    }
                    dstArray.SetValue(lastMember, i);
                }
            }
            return (result.Count == 1 && !changed) ? (object)NotChanged.Value : result;
        }

        /// <summary>
        /// Layout: a short length, or nullArray for null, a short item count, then per item a short
        /// index and the element's encoding. The length is written even when no item is in scope,
        /// so the receiver still resizes.
        /// </summary>
        private static void SerializeArray(PropertyScope scope, Schema schema, object diff, BitStream stream) {
            if (diff == null) {
                stream.Write(nullArray);
                return;
            }
            var diffs = (List<Diff>) diff;
            stream.Write(diffs[0].Index); // length
            var memberSchema = schema.fieldType.members[0];
            // Compound elements with nothing in scope are left out, as they would write no count.
            var items = diffs.Skip(1).Where(d => !(d.Obj is List<Diff>) || memberSchema.fieldType.type.IsArray || GetScopedDiff(scope, memberSchema, d.Obj).Count != 0).ToList();
            stream.Write((short)items.Count);
            foreach (var d in items) {
                stream.Write(d.Index);
                memberSchema.fieldType.serializeDiff(scope, memberSchema, d.Obj, stream);
            }
        }

        #region Atomic diff/serialization
        
        /// <summary>
        /// Equals compares boxed values by value; the diff of a changed atomic is the new value
        /// itself, which may be null.
        /// </summary>
        private static object GetDiffAtomic(Schema schema, object property, object last) {
            return Equals(property, last) ? NotChanged.Value : property;
        }

        private static object GetDiffAndUpdateAtomic(PropertyContainer container, object parent, Schema schema, StringBuilder propertyPath, object value, ref object lastState, bool updateAll, bool triggerChangeHandler) {
            // Stores and returns the new value when it differs; the caller then writes it back
            // into its parent.
            return !Equals(value, lastState) ? (lastState = value) : NotChanged.Value;
        }

        /// <summary>
        /// Sentinel for no difference, needed because null already means the value became null.
        /// </summary>
        private sealed class NotChanged {
            public static readonly NotChanged Value = new NotChanged();
        }

        private static void SerializeAtomic(PropertyScope scope, Schema schema, object diff, BitStream stream) {
            // Written with the schema type's handle so the reader decodes it with the same type.
            stream.WriteObject(schema.fieldType.type.TypeHandle, diff);
        }

        #endregion

        #endregion

        #region Deserializing
        
        /// <summary>
        /// Applies one stream written by Serialize to c; an empty stream means nothing in scope
        /// changed. The root is read into c itself, and with a non-zero count the existing instance
        /// is reused, so members are set on c in place. Handlers fire for every received member,
        /// and the root handler last with c as both old and new value.
        /// </summary>
        public static void Deserialize(BitStream stream, PropertyContainer c) {
            if (stream.isEOF)
                return;
            var schemaContainer = GetSchema(c.GetType());
            var rootSchema = schemaContainer.root;
            if (rootSchema == null) return;
            object typedC = c;
            rootSchema.fieldType.deserializeDiff(rootSchema, stream, c, propertyPathBuilder, ref typedC);

            c.OnChange(rootSchema.field.changeHandlerId, rootSchema.field.skipOverallChangeHandlers, propertyPathBuilder, c, c, false);
        }

        /// <summary>
        /// Reads a count, then that many index and value pairs, applied to the current object; a
        /// count of 0 sets the value to null, and a missing object is created with Activator. Each
        /// member's current value is read, replaced by the nested reader through a ref local,
        /// reported to the handler as old and new, then stored back. Failures are wrapped with the
        /// member name, or the raw index if it could not be resolved.
        /// </summary>
        private static void DeserializeCompound(Schema schema, BitStream stream, PropertyContainer c, StringBuilder propertyPath, ref object property) {
            var changes = stream.Read<short>();
            if (changes < 0) {
                throw new DeserializationException(schema.field.name, property, null, new ArgumentOutOfRangeException("changes", changes, "Change count must not be negative"));
            }
            if (changes == 0) {
                property = null;
            }
            else if (property == null) {
                property = Activator.CreateInstance(schema.fieldType.type);
            }
            for (short i = 0; i != changes; ++i) {
                var memberIndex = (short)(-1);
                Schema memberSchema = null;
                object member = null;
                object lastMemberState = null;
                try {
                    memberIndex = stream.Read<short>();
                    // Indexes come from the stream, so they are checked against the member list
                    // before use.
                    if (memberIndex < 0 || memberIndex >= schema.fieldType.members.Count) {
                        throw new ArgumentOutOfRangeException("memberIndex", memberIndex, "Member index is out of range");
                    }
                    memberSchema = schema.fieldType.members[memberIndex];
                    member = memberSchema.fieldType.getValue(property);
                    lastMemberState = member;
                    using (var ph = new PathHolder(propertyPath, memberSchema.field.name)) {
                        memberSchema.fieldType.deserializeDiff(memberSchema, stream, c, propertyPath, ref lastMemberState);
                        c.OnChange(memberSchema.field.changeHandlerId, memberSchema.field.skipOverallChangeHandlers, propertyPath, member, lastMemberState, PropertyValidator.IsAtomic(memberSchema.fieldType.type));
                        memberSchema.fieldType.setValue(property, lastMemberState);
                    }
                }
                catch (Exception ex) {
                    throw new DeserializationException(memberSchema != null ? memberSchema.field.name : memberIndex.ToString(), member, lastMemberState, ex);
                }
            }
        }

        /// <summary>
        /// Reads the length, with nullArray meaning null, then an item count, then index and value
        /// pairs. The array is created or resized to the received length before items are applied,
        /// so a length-only change takes effect with no items, and each index is checked against
        /// the new length. Element handlers use the element id with the array field's
        /// skipOverallChangeHandlers flag, as on the sending side.
        /// </summary>
        private static void DeserializeArray(Schema schema, BitStream stream, PropertyContainer c, StringBuilder propertyPath, ref object property) {
            var length = stream.Read<short>();
            if (length == nullArray) {
                property = null;
                return;
            }
            if (length < 0) {
                throw new DeserializationException(schema.field.name, property, null, new ArgumentOutOfRangeException("length", length, "Array length must not be negative"));
            }
            var changes = stream.Read<short>();
            if (changes < 0) {
                throw new DeserializationException(schema.field.name, property, null, new ArgumentOutOfRangeException("changes", changes, "Change count must not be negative"));
            }
            var memberSchema = schema.fieldType.members[0];
            var array = (Array) property;
            if (array == null) {
                property = array = Array.CreateInstance(memberSchema.fieldType.type, length);
            }
            else if (array.Length != length) {
                property = array = ArrayExtensions.WithResize(array, length);
            }

            for (int i = 0; i != changes; ++i) {
                var memberIndex = (short)(-1);
                object member = null;
                object lastMemberState = null;
                try {
                    memberIndex = stream.Read<short>();
                    if (memberIndex < 0 || memberIndex >= array.Length) {
                        throw new ArgumentOutOfRangeException("memberIndex", memberIndex, "Array index is out of range");
                    }
                    member = array.GetValue(memberIndex);
                    lastMemberState = member;
                    using (var ph = new PathHolder(propertyPath, memberIndex)) {
                        memberSchema.fieldType.deserializeDiff(memberSchema, stream, c, propertyPath, ref lastMemberState);
                        c.OnChange(memberSchema.field.changeHandlerId, schema.field.skipOverallChangeHandlers, propertyPath, member, lastMemberState, PropertyValidator.IsAtomic(memberSchema.fieldType.type));
                        array.SetValue(lastMemberState, memberIndex);
                    }
                }
                catch (Exception ex) {
                    // Failures are labelled with the element index, so the joined field path reads
                    // like items.3.x.
                    throw new DeserializationException(memberIndex.ToString(), member, lastMemberState, ex);
                }
            }
        }

        private static void DeserializeAtomic(Schema schema, BitStream stream, PropertyContainer c, StringBuilder propertyPath, ref object property) {
            // Replaces the value outright; atomic values carry no partial update.
            property = stream.ReadObject(schema.fieldType.type.TypeHandle);
        }

        #endregion
        
        #region Schema Classes
        /// <summary>
        /// A node of the schema tree: Field says where the value sits and how it is flagged,
        /// FieldType how it is read, diffed and encoded. For a recursive type, a node shares the
        /// members list of the first node of that type on its path, so the tree loops back on
        /// itself instead of growing without end.
        /// </summary>
        public class Schema {
            /// <summary>
            /// Used for the root and array elements; Field keeps its defaults, so index is -1, the
            /// id is invalid until set and the enabler delegates are null.
            /// </summary>
            public Schema(Type type) {
                fieldType.type = type;
            }

            public Schema(string name, PropertyScope scope, bool instantUpdate, bool skipOverallChangeHandlers, Type type, Func<object, bool> isEnabled, Func<object, int, bool> isArrayItemEnabled, Func<object, object> getValue, Action<object, object> setValue) {
                field.name = name;
                field.scope = scope;
                field.instantUpdate = instantUpdate;
                field.skipOverallChangeHandlers = skipOverallChangeHandlers;
                field.isEnabled = isEnabled;
                field.isArrayItemEnabled = isArrayItemEnabled;
                fieldType.type = type;
                fieldType.getValue = getValue;
                fieldType.setValue = setValue;
            }

            public readonly Field field = new Field();

            public FieldType fieldType = new FieldType();

            public class Field {
                public const int invalidChangeHandlerId = -1;

                public string name;
                public short index = -1;
                public int changeHandlerId = invalidChangeHandlerId; 
                // Indicates whether this member is targeted by owner sync stream, by other players sync stream, or both.
                public PropertyScope scope;
                /// <summary>
                /// Also set when anything inside this member is instant, so updates with updateAll
                /// false still reach it.
                /// </summary>
                public bool instantUpdate;
                public bool skipOverallChangeHandlers;

                /// <summary>
                /// Called by the owning compound with the object that holds the member.
                /// </summary>
                public Func<object, bool> isEnabled;
                /// <summary>
                /// Called by the array update with the object holding the array and the element
                /// index.
                /// </summary>
                public Func<object, int, bool> isArrayItemEnabled;
            }

            public class FieldType {
                public Type type;
                public Func<object, object> getValue;
                public Action<object, object> setValue;

                public GetDiffDelegate getDiff;
                public GetDiffAndUpdateDelegate getDiffAndUpdate;
                public SerializeDiffDelegate serializeDiff;
                public DeserializeDelegate deserializeDiff;
                
                /// <summary>
                /// One entry, the element schema, for an array; the sorted fields for a compound;
                /// null for an atomic type.
                /// </summary>
                public List<Schema> members;

                /// <summary>
                /// subject is the current value and empty the baseline it is compared with.
                /// </summary>
                public delegate object GetDiffDelegate(Schema schema, object subject, object empty);
                public delegate object GetDiffAndUpdateDelegate(PropertyContainer container, object parent, Schema schema, StringBuilder propertyPath, object subject, ref object lastState, bool updateAll, bool triggerChangeHandler);
                public delegate void SerializeDiffDelegate(PropertyScope scope, Schema schema, object diff, BitStream stream);
                public delegate void DeserializeDelegate(Schema schema, BitStream stream, PropertyContainer parent, StringBuilder propertyPath, ref object obj);
            }

            public override string ToString() {
                return ToString(string.Empty, new HashSet<Type>());
            }

            /// <summary>
            /// Prints one line per node with index, scope, name, type and id, indenting children
            /// and stopping at a type already printed on the current path so recursive types end.
            /// </summary>
            private string ToString(string indent, ICollection<Type> alreadyProcessed) {
                string result = string.Format("{0}[{1}] ({2}) {3} : {4} -> CH:{5}", indent, field.index, field.scope, field.name, fieldType.type, field.changeHandlerId);
                if ((fieldType.members == null) || (fieldType.members.Count == 0) || alreadyProcessed.Contains(fieldType.type))
                    return result + "\n";
                alreadyProcessed.Add(fieldType.type);
                var innerIndent = indent + "\t";

                var builder = new StringBuilder();
                foreach (var member in fieldType.members) {
                    builder.Append(member.ToString(innerIndent, new HashSet<Type>(alreadyProcessed)));
                }
                return result + ":\n" + builder;
            }
        }

        /// <summary>
        /// FieldsCount is the number of change handler ids in use, which run from 0 to FieldsCount
        /// - 1.
        /// </summary>
        public class SchemaContainer {
            public Schema root;
            public int FieldsCount;
        }
        #endregion

        /// <summary>
        /// Carries the path of the failing member and the innermost old and new values; when it
        /// wraps another DeserializationException the field names are joined with dots, outer
        /// first, and the inner values are kept.
        /// </summary>
        public class DeserializationException : BaseException {
            private readonly string field;
            private readonly object oldValue;
            private readonly object newValue;

            public DeserializationException(string _field, object _oldValue, object _newValue, System.Exception innerException) : base(innerException) {
                var deserizlizeExAsInner = innerException as DeserializationException;
                if (deserizlizeExAsInner == null) {
                    field = _field;
                    oldValue = _oldValue;
                    newValue = _newValue;
                }
                else {
                    field = _field + "." + deserizlizeExAsInner.field;
                    oldValue = deserizlizeExAsInner.oldValue;
                    newValue = deserizlizeExAsInner.newValue;    
                }              
            }

            public override string Message {
                get {
                    return string.Format("Error deserialising {0} (old value: {1} of type {2}, new value: {3} of type {4}): {5}", field, oldValue, oldValue != null ? oldValue.GetType().ToString() : "null", newValue, newValue != null ? newValue.GetType().ToString() : "null", base.Message);
                }
            }
        }
    }
}
