/// <summary>Base of the data categories that fill the UI blackboard under a path.</summary>
public abstract class BlackboardCategoryBaseData
{
    public string blackboardPath;
}
