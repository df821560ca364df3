/*
 * Five recipe fields, Time through BatchSizeDefault, numbered consecutively from 808583169.
 */
using UnityEngine;

namespace WelreLia
{
	public enum RecipeEssential : int
	{
		Time = 808583169,
		RawEnergon = 808583170,
		RefinedEnergon = 808583171,
		RefinementCount = 808583172,
		BatchSizeDefault = 808583173
	}
}
