/*
 * Per-holder state container with one untyped Sync field; each property holder owns one instance.
 */
namespace bmb
{
	using PropertySystem;
	using System;

	public class PropertyState
	{
		public Object Sync;
	}
}
