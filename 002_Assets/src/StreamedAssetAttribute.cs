/*
 * Marks a field whose asset is copied from a streamed prefab during the pass with the given
 * sequence id.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true)]
public sealed class StreamedAssetAttribute : Attribute
{
	public StreamedAssetAttribute(ushort sequenceId = 0)
	{
		this.SequenceId = sequenceId;
	}

	public int SequenceId { get; private set; }
}
