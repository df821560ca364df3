/// <summary>
/// Movement states of a character: idle, walking, running, shuffling, turning and evading.
/// </summary>
public enum LocomotionState
{
	Idle,
	WalkForwards,
	RunForwards,
	WalkBackwards,
	RunBackwards,
	ShuffleRight,
	ShuffleLeft,
	StationaryTurnRight,
	StationaryTurnLeft,
	Evade,
}
