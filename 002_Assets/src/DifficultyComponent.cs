/*
 * Carries a quest difficulty value on a networked behaviour, and its Init method is empty.
 */
using UnityEngine;

public class DifficultyComponent : uLink.MonoBehaviour
{
	#region Public Attributes
	public QuestDifficulty difficulty;
	#endregion Public Attributes

	#region Public Methods
	public void Init()
	{

	}
	#endregion Public Methods
}
