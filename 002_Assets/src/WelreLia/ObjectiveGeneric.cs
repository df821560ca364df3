/*
 * Values count up from 815136769, so ObjectiveGeneric04 takes 815136773, one past
 * ObjectiveGenericCounter01.
 */
namespace WelreLia
{
	public enum ObjectiveGeneric
	{
		ObjectiveGeneric01 = 815136769,
		ObjectiveGeneric02,
		ObjectiveGeneric03,
		ObjectiveGenericCounter01,
		ObjectiveGeneric04
	}
}
