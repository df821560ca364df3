/// <summary>
/// Bool specialization that writes a fixed bool to a UIDataStore path.
/// </summary>
public class TutorialSetUIDataStoreBoolValue : TutorialSetUIDataStoreValue<bool>
{
}
