/*
 * Plain record for one buff entry, filled by BuffDataCollection.AddEntry and also reachable as
 * BuffInfo.
 */
global using BuffInfo = BuffDataContainer;
using UnityEngine;

public class BuffDataContainer
{
    public int m_IconGuid;
    public int m_GenericIconGuid;
    public int m_ModuleGuid;

    public float m_RemainingDuration;
    public float m_OriginalDuration;

    public int m_StackSize;

    public TextID m_Name;
    public TextID m_Description;
    public TextID m_Category;
    public TextID m_ShortCategory;

    public GameObject m_Source;

    public bool m_IsPassive;
    /// <summary>
    /// AddEntry never sets this, so it starts false.
    /// </summary>
    public bool m_SetHighlight;

    public string[] m_Tags;
}
