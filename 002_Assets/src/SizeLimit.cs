/// <summary>
/// Holds a single shared size limit constant, set to 4.
/// </summary>
internal class SizeLimit
{
	public const int MaxSize = 4;
}
