/// <summary>
/// Pairs a weapon id with a module id to key per-module proficiency totals in a dictionary. Default
/// struct equality compares both fields.
/// </summary>
public struct WeaponModuleKey
{
	public readonly WelreLia.WeaponId m_WeaponUid;
	public readonly WelreLia.BotModuleId m_ModuleUid;
	public WeaponModuleKey(WelreLia.WeaponId weaponId, WelreLia.BotModuleId moduleId)
	{
		this.m_WeaponUid = weaponId;
		this.m_ModuleUid = moduleId;
	}
}
