/*
 * Its one member, None, is 814743553, so default(PowerCoreCommonId) is not None.
 */
namespace WelreLia
{
	public enum PowerCoreCommonId
	{
		None = 814743553
	}
}
