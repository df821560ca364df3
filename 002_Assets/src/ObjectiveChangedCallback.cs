// SKELETON
public delegate void ObjectiveChangedCallback();
