/// <summary>Notification display times, in seconds.</summary>
public static class Bwk
{
	/// <summary>The usual time a primary notification stays up.</summary>
	public const int ajws = 3;
}
