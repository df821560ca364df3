/*
 * Capture point states, also reachable through the two global aliases declared here.
 */
global using LogicObjectiveState = CapturePointState;
global using LogicCapturePointState = CapturePointState;
public enum CapturePointState
{
	AutobotOwned,
	DecepticonOwned,
	Contested,
	Neutral,
	Inactive,
}
