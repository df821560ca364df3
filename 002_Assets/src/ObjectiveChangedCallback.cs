/// <summary>Called when an objective's value changes.</summary>
public delegate void ObjectiveChangedCallback(int objectiveId, int value);
