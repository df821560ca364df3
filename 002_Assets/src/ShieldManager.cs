/// <summary>The shields' data, found by their uids in the game item database.</summary>
public static class ShieldManager
{
	/// <summary>The shield's data, or null when the database has no item of that uid.</summary>
	public static ShieldData GetShield(WelreLia.Shield shield)
	{
		return GameItemDatabase.GetItem<ShieldData>((int)shield);
	}
}
