/*
 * Extension tests on PropertyFlags: IsSave checks the bit with value 4, and IsSync checks either
 * bit of mask 3.
 */
namespace PropertySystem
{
	public static class PropertyFlagsExtensions
	{
		public static bool IsSave(this PropertySystem.PropertyFlags scope)
		{
			return !((byte)((byte)scope & (byte)4u) == 0);
		}
		public static bool IsSync(this PropertySystem.PropertyFlags scope)
		{
			return !((byte)((byte)scope & (byte)3u) == 0);
		}
	}
}
