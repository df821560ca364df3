/*
 * A named group of module effects sharing a chance-to-apply pair, tags, a hit marker, a chain
 * reference and buff display fields. ModuleData keeps a list of these groups and scans their
 * effects.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModuleEffectGroup
{
    public string m_GroupName;

    public ModuleSpecialsValues m_ChanceToApply = new ModuleSpecialsValues();

    public string[] m_Tags;

    public enum ModuleHitmark
    {
        None,
        Stunned,
        KnockedDown,
        WeaponJammed,
        EquipmentBlocked,
        Immobolized,
        Slowed

    }

    public ModuleHitmark m_Hitmark;

    [CatalogueRequiredThing(typeof(WelreLia.ChainEffectGroup))]
    public int m_ChainReference;

    public bool m_DisplayMissOnChanceToApply;

    [CatalogueRequiredThing]
    public int m_BuffIcon;
    [CatalogueRequiredThing]
    public int m_BuffIconGeneric;

    public TextID m_BuffName;
    public TextID m_BuffDescription;
    public TextID m_BuffCategory;
    public TextID m_BuffShortCategory;

    public List<ModuleEffect> m_Effects = new List<ModuleEffect>();

    /// <summary>
    /// Both chance-to-apply values start at 1, the same as ModuleData's own.
    /// </summary>
    public ModuleEffectGroup()
    {
        m_ChanceToApply.Init(1f, 1f);
    }
}
