/// <summary>
/// Kinds of behaviour tree edit: a connection change or a node modification.
/// </summary>
public enum BehaviourTreeChangeType
{
	Connection,
	ModifyNode,
}
