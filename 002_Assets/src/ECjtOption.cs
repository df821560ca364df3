/// <summary>How a [PrefabAssetStreamMe] field's asset is picked: from the field itself, or by the generic asset of its kind.</summary>
public enum ECjtOption
{
    m_Auto,
    m_Generic,
}
