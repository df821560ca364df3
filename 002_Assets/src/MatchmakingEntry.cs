/*
 * A queued matchmaking request keyed by recipient character id. Equality and hashing use only that
 * id, so two entries for the same character match in collections. Queue progress is packed in
 * progressInQueue through Matchmaking, while SetField and GetFromField share varsBitField among
 * four BitField slots.
 */
using Logging;

public class MatchmakingEntry {
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum State {
		Queuing = 1,
		WaitingPlayers = 2,
		WaitingNewInstance = 4,
		InstanceReady = 8,
		TransferStarted = 16,
		TrasnferAborted = 32
	}

	public enum BitField {
		State = 0,
		SkillScore = 1,
		WaitTime = 2,
		_Available_ = 3
	}

	public long recepientCharId;

	public int targetGameMode;

	public int progressInQueue;

	private int varsBitField;

	/// <summary>
	/// The masks 0xFF, 0xFF00, 0x0FFF0000 and 0x70000000 are 8, 8, 12 and 3 bits wide at the
	/// offsets in FIELD_BIT, and BitField indexes both arrays.
	/// </summary>
	private readonly int[] FIELD_MASKS = new int[4] {
		255,
		65280,
		268369920,
		1879048192
	};

	private readonly int[] FIELD_BIT = new int[4] {
		0,
		8,
		16,
		28
	};

	public override bool Equals(object other) {
		// Casts without a type check, so the argument must be a non-null MatchmakingEntry.
		return ((MatchmakingEntry)other).recepientCharId == recepientCharId;
	}

	public override int GetHashCode() {
		return (0xFFFF & (int)recepientCharId) ^ (int)(recepientCharId >> 32);
	}

	public void SetField(BitField field, int value) {
		int index = (int)field;
		// Values above the slot's width are clamped, so a WaitTime of 5000 is stored as 4095;
		// other values are only masked.
		int maxValue = FIELD_MASKS[index] >> FIELD_BIT[index];
		if (value > maxValue)
			value = maxValue;

		varsBitField &= ~FIELD_MASKS[index];
		varsBitField |= FIELD_MASKS[index] & (value << (FIELD_BIT[index] & 31));
	}

	public int GetFromField(BitField field) {
		int index = (int)field;
		return (FIELD_MASKS[index] & varsBitField) >> FIELD_BIT[index];
	}

	public override string ToString() {
		return string.Format("recepientId:{0}  gameMode:{1}  avgWaitTime:{2}  proress:0x{3}  skillscore:{4}",
			recepientCharId,
			targetGameMode,
			GetFromField(BitField.WaitTime),
			progressInQueue.ToString("X"),
			GetFromField(BitField.SkillScore));
	}

	public MatchmakingEntry Clone() {
		return new MatchmakingEntry() {
			recepientCharId = recepientCharId,
			targetGameMode = targetGameMode,
			varsBitField = varsBitField,
			progressInQueue = progressInQueue
		};
	}

	public int GetProgress(MatchmakingProgressField field) {
		return Matchmaking.GetProgress(progressInQueue, field);
	}

	private void SetProgress(MatchmakingProgressField field, int value) {
		Matchmaking.SetProgress(ref progressInQueue, field, value);
	}
}
