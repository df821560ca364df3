/*
 * Holds a pair of integer counts, one for Autobots and one for Decepticons, with arithmetic,
 * comparison and a uLink RPC encoding over the pair. Both constructors are private, so instances
 * come from the GetNew factories. The static helpers copy the first operand and run the matching
 * in-place method on the copy, so their inputs are left unchanged. A faction other than the two
 * used is ignored by Set and Add, gives zero from GetNew and -1 from Get.
 */
using System;
using Logging;
using uLink;

public struct FactionCounts {
	private int factionONE;

	private int factionTWO;	

	public static readonly Faction[] factionsUsed = new Faction[2] { Faction.AUTOBOT, Faction.DECEPTICON };

	/// <summary>
	/// Both counts are -32000, which still fits the signed 16-bit range that the RPC encoding
	/// keeps.
	/// </summary>
	public static readonly FactionCounts wildcard = new FactionCounts(-32000, -32000);

	public static readonly FactionCounts zero = new FactionCounts(0, 0);

	private FactionCounts(int countOne, int countTwo) {
		this.factionONE = countOne;
		this.factionTWO = countTwo;
	}

	private FactionCounts(FactionCounts other) {
		this.factionONE = other.factionONE;
		this.factionTWO = other.factionTWO;
	}

	public static FactionCounts GetNew(int countOne, int countTwo) {
		return new FactionCounts(countOne, countTwo);
	}

	public static FactionCounts GetNew(int count) {
		return new FactionCounts(count, count);
	}

	/// <summary>
	/// Reads only the first two elements, so the array needs at least two.
	/// </summary>
	public static FactionCounts GetNew(int[] counts) {
		return new FactionCounts(counts[0], counts[1]);
	}

	/// <summary>
	/// The casts truncate toward zero, so {2.9f, -1.7f} becomes (2, -1).
	/// </summary>
	public static FactionCounts GetNew(float[] counts) {
		return new FactionCounts((int)counts[0], (int)counts[1]);
	}

	public static FactionCounts GetNew(double[] counts) {
		return new FactionCounts((int)counts[0], (int)counts[1]);
	}

	public static FactionCounts GetNew() {
		return default(FactionCounts);
	}

	public static FactionCounts GetNew(Faction faction, int count) {
		switch (faction) {
			case Faction.AUTOBOT:
				return new FactionCounts(count, 0);
			case Faction.DECEPTICON:
				return new FactionCounts(0, count);
			default:
				return FactionCounts.zero;
		}
	}

	public static FactionCounts GetNew(FactionCounts other) {
		return new FactionCounts(other);
	}

	public static FactionCounts GetSum(FactionCounts first, FactionCounts second) {
		FactionCounts result = FactionCounts.GetNew(first);
		result.Add(second);
		return result;
	}

	public static FactionCounts GetDifference(FactionCounts first, FactionCounts second) {
		FactionCounts result = FactionCounts.GetNew(first);
		result.Subtract(second);
		return result;
	}

	public static FactionCounts GetDifferenceWithBound(FactionCounts first, FactionCounts second, FactionCounts lowerBound) {
		FactionCounts result = FactionCounts.GetNew(first);
		result.SubtractWithBound(second, lowerBound);
		return result;
	}

	public static void RpcSerializer(BitStream stream, object value, params object[] codecOptions) {
		FactionCounts counts = (FactionCounts)value;
		// Puts the Decepticon count in the upper 16 bits and the Autobot count in the lower 16 of
		// one Int32, so each must lie in -32768..32767 to read back intact; for example (3, 5)
		// becomes 0x00050003.
		long val = (long)counts.factionTWO << 16 | (long)(counts.factionONE & 0xFFFF);
		stream.WriteInt32((int)val);
	}

	public static object RpcDeserializer(BitStream stream, params object[] codecOptions) {
		int num = stream.ReadInt32();
		// Casting the low half to short restores its sign, so 0x8300 reads back as -32000, and the
		// arithmetic right shift does the same for the upper half.
		int factionA = (short)(num & 0xFFFF);
		int factionB = num >> 16;
		return FactionCounts.GetNew(factionA, factionB);
	}
	
	public void SetAll(int countOne, int countTwo) {
		this.factionONE = countOne;
		this.factionTWO = countTwo;
	}

	public void SetAllSame(int count) {
		this.factionONE = count;
		this.factionTWO = count;
	}

	public int Total() {
		return this.factionONE + this.factionTWO;
	}

	public int Get(Faction faction) {
		switch (faction) {
			case Faction.AUTOBOT:
				return this.factionONE;
			case Faction.DECEPTICON:
				return this.factionTWO;
			default:
				return -1;
		}
	}

	public void Set(Faction faction, int count) {
		switch (faction) {
			case Faction.AUTOBOT:
				this.factionONE = count;
				break;
			case Faction.DECEPTICON:
				this.factionTWO = count;
				break;
			default:
				return;
		}
	}

	public int GetMax() {
		return (this.factionONE <= this.factionTWO) ? this.factionTWO : this.factionONE;
	}

	public int GetMin() {
		return (this.factionONE >= this.factionTWO) ? this.factionTWO : this.factionONE;
	}

	public void Add(FactionCounts other) {
		this.SetAll(this.factionONE + other.factionONE, this.factionTWO + other.factionTWO);
	}

	public void Add(Faction faction, int amount = 1) {
		switch (faction) {
			case Faction.AUTOBOT:
				this.factionONE += amount;
				break;
			case Faction.DECEPTICON:
				this.factionTWO += amount;
				break;
			default:
				return;
		}
	}

	public void Subtract(FactionCounts other) {
		this.SetAll(this.factionONE - other.factionONE, this.factionTWO - other.factionTWO);
	}

	public void SubtractWithBound(FactionCounts other, FactionCounts lowerBound) {
		// Each difference is clamped on its own: (5, 2) minus (3, 4) with a zero bound gives (2,
		// 0), because 2 - 4 = -2 is raised to 0.
		this.SetAll(Math.Max(lowerBound.factionONE, this.factionONE - other.factionONE), Math.Max(lowerBound.factionTWO, this.factionTWO - other.factionTWO));
	}

	public void Multiply(float factor) {
		// Each product is truncated toward zero, so (7, 3) times 0.5 gives (3, 1).
		this.SetAll((int)((float)this.factionONE * factor), (int)((float)this.factionTWO * factor));
	}

	public bool LessEqualThan(FactionCounts other) {
		return this.factionONE <= other.factionONE && this.factionTWO <= other.factionTWO;
	}

	public bool GreaterEqualThan(FactionCounts other) {
		return this.factionONE >= other.factionONE && this.factionTWO >= other.factionTWO;
	}

	/// <summary>
	/// LessThan_Any needs one count to be smaller, LessThan_Strict needs both; for (1, 9) against
	/// (2, 5) LessThan_Any is true, while LessThan_Strict and LessEqualThan are false.
	/// </summary>
	public bool LessThan_Any(FactionCounts other) {
		return this.factionONE < other.factionONE || this.factionTWO < other.factionTWO;
	}

	public bool LessThan_Strict(FactionCounts other) {
		return this.factionONE < other.factionONE && this.factionTWO < other.factionTWO;
	}

	public override string ToString() {
		return "[A " + this.factionONE + ", D " + this.factionTWO + "]";
	}

	public override bool Equals(object obj) {
		// Any argument that is not a boxed FactionCounts, null included, throws ArgumentException;
		// otherwise both counts must match.
		if (!(obj is FactionCounts)) {
			throw new ArgumentException("Don't types other than FactionCounts to compare this object! ", "obj");
		}
		FactionCounts other = (FactionCounts)obj;
		return this.factionONE == other.factionONE && this.factionTWO == other.factionTWO;
	}

	public override int GetHashCode() {
		return base.GetHashCode() + 1000 * this.factionONE + this.factionTWO;
	}
}
