/*
 * Holds one FactionCounts queue-time value per matchmaking selection set, indexed by the set's
 * enum value, plus a concurrency level. It converts both to and from a uLink BitStream. A new
 * instance fills every slot with WaitingTimes.AVG_WAITTIME_MIN, and the deserializer starts from
 * such an instance, then overwrites each slot.
 */
using System;
using uLink;
public class QueueStatus
{
	public enum ConcurrencyState : int
	{
		Concurrency_Low,
		Concurrency_Moderate,
		Concurrency_High
	}

	private FactionCounts[] queueTimes;

	public QueueStatus.ConcurrencyState state;

	public QueueStatus()
	{
		// There is one slot per enum name, so indexing by (int)selectionSet relies on the values
		// running from 0 to count minus 1.
		this.queueTimes = new FactionCounts[Enum.GetNames(typeof(MatchmakingSettings.GameModeSelectionSets)).Length];
		for (int i = 0; i < this.queueTimes.Length; i++)
		{
			this.queueTimes[i].SetAllSame(WaitingTimes.AVG_WAITTIME_MIN);
		}
	}

	public FactionCounts GetQueueTimes(MatchmakingSettings.GameModeSelectionSets selectionSet)
	{
		return this.queueTimes[(int)selectionSet];
	}

	public void SetQueueTimes(MatchmakingSettings.GameModeSelectionSets selectionSet, FactionCounts times)
	{
		this.queueTimes[(int)selectionSet] = times;
	}

	/// <summary>
	/// The write order must match RpcDeserializer: every FactionCounts in slot order, then state as one byte.
	/// Both ends must have the same number of selection sets.
	/// </summary>
	public static void RpcSerializer(BitStream stream, object value, params object[] codecOptions)
	{
		QueueStatus status = (QueueStatus)value;
		FactionCounts[] array = status.queueTimes;
		for (int i = 0; i < array.Length; i++)
		{
			FactionCounts times = array[i];
			stream.Write<FactionCounts>(times, new object[0]);
		}
		stream.WriteByte((byte)status.state);
	}

	public static object RpcDeserializer(BitStream stream, params object[] codecOptions)
	{
		QueueStatus status = new QueueStatus();
		for (int i = 0; i < status.queueTimes.Length; i++)
		{
			status.queueTimes[i] = stream.Read<FactionCounts>(new object[0]);
		}
		// The state travels as a single byte, so its values must fit in 0 to 255.
		status.state = (QueueStatus.ConcurrencyState)stream.ReadByte();
		return status;
	}

	public override string ToString()
	{
		// Only slot 5 is printed, so this needs at least six selection sets.
		return string.Concat(new object[]
		{
			this.state,
			" ",
			this.queueTimes[5]
		});
	}
}
