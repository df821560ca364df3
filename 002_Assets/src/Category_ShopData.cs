/// <summary>
/// Shop blackboard category: both UpdateData and Init have empty bodies, so it writes nothing.
/// </summary>
public class Category_ShopData : BlackboardCategoryBaseData
{
	public void UpdateData(string blackboardPath)
	{
	}

	public void Init()
	{
	}
}
