/// <summary>
/// Update need levels: none, a required update, or a full reinstall.
/// </summary>
public enum UpdateRequirement
{
	None,
	Required,
	Reinstall,
}
