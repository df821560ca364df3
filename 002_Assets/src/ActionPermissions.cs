/*
 * Keeps, per enum type, an int bitmask of blocked flags, stored in the PermissionsList given to
 * the constructor rather than in this object. Each call looks the type up by name through
 * ActionCheckerDictionary, which returns a fresh ActionChecker bound to that entry's index; the
 * checker's bit operations then read and write the list directly. A type with no entry counts as
 * fully allowed.
 */
using System;

public class ActionPermissions {
    private ActionCheckerDictionary actionCheckers;

    public ActionPermissions(PermissionsList sourceData) {
        this.actionCheckers = new ActionCheckerDictionary(sourceData);
    }

    /// <summary>
    /// With no entry the type is allowed; otherwise it is allowed only while its whole mask is 0.
    /// </summary>
    public bool CheckActionAllowed<TAction>() where TAction : struct, IConvertible {
        ActionChecker checker;
        if (!actionCheckers.TryGetValue(typeof(TAction), out checker)) {
            return true;
        }
        return checker.CheckActionAllowed();
    }

    /// <summary>
    /// Allowed when none of the flag's bits are set: mask 5 with flag 4 gives 5 &amp; 4 = 4, so
    /// this returns false. A zero-valued flag always passes.
    /// </summary>
    public bool CheckActionAllowedSpecific<TFlag>(TFlag flag) where TFlag : struct, IConvertible {
        ActionChecker checker;
        if (!actionCheckers.TryGetValue(typeof(TFlag), out checker)) {
            return true;
        }
        return checker.CheckActionAllowedSpecific(flag.ToInt32(null));
    }

    /// <summary>
    /// Walks the enum's values in the order Enum.GetValues returns them and reports the first one
    /// with a blocked bit; a zero-valued member can never be reported, and when nothing is blocked
    /// this throws.
    /// </summary>
    public TFlag GetFirstBlockingFlag<TFlag>() where TFlag : struct, IConvertible {
        foreach (TFlag key in Enum.GetValues(typeof(TFlag))) {
            if (!this.CheckActionAllowedSpecific(key)) {
                return key;
            }
        }
        throw new InvalidOperationException();
    }

    public void ClearActionBlock<TFlag>(TFlag flag) where TFlag : struct, IConvertible {
        this.ClearActionBlock(typeof(TFlag), flag.ToInt32(null));
    }

    /// <summary>
    /// Unlike ClearAllActionBlocks, a type with no entry gets one appended before its bits are
    /// cleared.
    /// </summary>
    public void ClearActionBlock(Type action, int blockFlags) {
        ActionChecker checker;
        if (!actionCheckers.TryGetValue(action, out checker)) {
            checker = new ActionChecker();
            actionCheckers.Add(action, checker);
        }
        checker.ClearActionBlock(blockFlags);
    }

    public void ClearAllActionBlocks<TAction>() where TAction : struct, IConvertible {
        this.ClearAllActionBlocks(typeof(TAction));
    }

    public void ClearAllActionBlocks(Type action) {
        ActionChecker checker;
        if (actionCheckers.TryGetValue(action, out checker)) {
            checker.ClearAllActionBlocks();
        }
    }

    public void BlockAction<TFlag>(TFlag flag) where TFlag : struct, IConvertible {
        this.BlockAction(typeof(TFlag), flag.ToInt32(null));
    }

    public void BlockAction(Type action, int blockFlags) {
        ActionChecker checker;
        if (!actionCheckers.TryGetValue(action, out checker)) {
            checker = new ActionChecker();
            actionCheckers.Add(action, checker);
        }
        checker.BlockAction(blockFlags);
    }

    /// <summary>
    /// Converts the raw mask back into a value of the enum type for display; a missing entry or a
    /// zero mask prints as empty brackets.
    /// </summary>
    public string ToString<TAction>() where TAction : struct, IConvertible {
        Type type = typeof(TAction);
        ActionChecker checker;
        if (!actionCheckers.TryGetValue(type, out checker) || checker.blockFlags == 0) {
            return "[]";
        }
        return string.Format("[{0}]", Enum.ToObject(type, checker.blockFlags));
    }

    /// <summary>
    /// Holds no bits itself: blockFlags reads and writes the dictionary's entry at externalIndex,
    /// so both fields must be set before any other member is used.
    /// </summary>
    private class ActionChecker {
        public int externalIndex;
        public ActionCheckerDictionary externalAccesor;

        public ActionChecker() {
        }

        public int blockFlags {
            get {
                return this.externalAccesor.GetAt(this.externalIndex);
            }
            private set {
                this.externalAccesor.SetAt(this.externalIndex, value);
            }
        }

        public bool CheckActionAllowed() {
            return this.blockFlags == 0;
        }

        public bool CheckActionAllowedSpecific(int flag) {
            return (this.blockFlags & flag) == 0;
        }

        public void ClearActionBlock(int _blockFlags) {
            // Removes only the given bits, e.g. mask 5 cleared with 1 gives 5 & ~1 = 4.
            this.blockFlags &= ~_blockFlags;
        }

        public void ClearAllActionBlocks() {
            this.blockFlags = 0;
        }

        public void BlockAction(int _blockFlags) {
            this.blockFlags |= _blockFlags;
        }

        public override string ToString() {
            return this.blockFlags.ToString();
        }
    }

    private class ActionCheckerDictionary {
        private PermissionsList rawList;

        public ActionCheckerDictionary(PermissionsList sourceData) {
            rawList = sourceData;
        }

        /// <summary>
        /// Linear scan for the first entry whose name equals the type's ToString() text; a hit
        /// yields a new checker bound to that index, so checkers are never cached between calls.
        /// </summary>
        public bool TryGetValue(Type action, out ActionChecker checker) {
            int i = 0;
            for (; i < rawList.actionPermissions.Length; ++i) {
                if (rawList.actionPermissions[i].actionTypeName == action.ToString()) {
                    break;
                }
            }
            if (i == rawList.actionPermissions.Length) { // not found
                checker = null;
                return false;
            }
            checker = new ActionChecker();
            checker.externalAccesor = this;
            checker.externalIndex = i;
            return true;
        }

        public void Add(Type action, ActionChecker checker) {
            checker.externalAccesor = this;
            // The length before the append is the position the new entry will occupy.
            checker.externalIndex = rawList.actionPermissions.Length;
            PermissionEncoder encoder = new PermissionEncoder{actionTypeName=action.ToString()};
            ArrayHelpers.Add(ref rawList.actionPermissions, encoder);
        }

        public int GetAt(int index) {
            return rawList.actionPermissions[index].actionChecker;
        }

        public void SetAt(int index, int value) {
            rawList.actionPermissions[index].actionChecker = value;
        }
    }
}
