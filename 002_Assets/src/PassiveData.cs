/*
 * Holds a module, category and icon; Awake hands the module to InstantiateAsChild.
 */
using UnityEngine;
using WelreLia;

public class PassiveData : AbstractConfigData
{
	public ModuleData module;
	public AbilityCategory m_AbilityCategory;
	public string m_Icon;

	void Awake()
	{
		InternalConfigUtils.InstantiateAsChild<ModuleData>(this, ref module);
	}
}
