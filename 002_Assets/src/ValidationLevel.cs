/// <summary>
/// Exposes one shared readonly integer, VALIDATED, set to 3.
/// </summary>
public static class ValidationLevel
{
	public static readonly int VALIDATED = 3;
}
