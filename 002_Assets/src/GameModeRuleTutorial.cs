/*
 * Keeps a list of tutorial sequences and exposes them as an array; for score it always reports -1.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class GameModeRuleTutorial : GameModeRule
{
	private List<TutorialSequence> tutorialSequences = new List<TutorialSequence>();

	public override void Init(GameModeManager gameModeManager, IGameMode gameMode)
	{

	}

	private void AddTutorialSequence(TutorialSequence tutorialSequence)
	{
		tutorialSequences.Add(tutorialSequence);
	}

	private void RemoveTutorialSequence(TutorialSequence tutorialSequence)
	{
		tutorialSequences.Remove(tutorialSequence);
	}

	public TutorialSequence[] GetTutorialSequences()
	{
		// ToArray returns a new array, so callers cannot change the internal list through it.
		return tutorialSequences.ToArray();
	}

	public override void CleanUp()
	{
	}

	public override int GetScore(Faction faction)
	{
		return -1;
	}
}
