/*
 * Moves the scene's RenderTweener fraction toward the faction with more lives left, and sharpens
 * the swing as lives or time run out. The target is recomputed every frame and approached at
 * lerpSpeed per second.
 */
using UnityEngine;

public class FactionDynamicLighting : MonoBehaviour
{
	public int killDifferenceForMaxLightingSwing = 8;

	public float lerpSpeed = 0.1f;
    public float gameAlmostFinishedTime = 120f;
    public float gameAlmostFinishedLivesRemaining = 5;

    private float currentFactionLerp;
	private RenderTweener tweener;

	// Use this for initialization
	void Start () 
	{
		tweener = FindObjectOfType(typeof(RenderTweener)) as RenderTweener;
		if( tweener != null )
		{
			currentFactionLerp = tweener.fraction;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( tweener == null )
		{
			return;
		}

		float desiredFactionLerp = 0;
		float hasTimeFactionMultiplier = 1;

		if( IGameUI.HasLimitedLives() )
		{
			int[] allowedKills = { IGameUI.GetAutobotKillsMax(), IGameUI.GetDecepticonKillsMax() };
			int[] currentKills = { IGameUI.GetAutobotKills(), IGameUI.GetDecepticonKills() };

			// max lives - current lives
			int[] livesRemaining = { allowedKills[0] - currentKills[0], allowedKills[1] - currentKills[1] };
			
			// Example: 10 lives left against 6 gives (10 - 6) / 8 = 0.5.
			desiredFactionLerp = Mathf.Clamp((float)(livesRemaining[0] - livesRemaining[1]) / killDifferenceForMaxLightingSwing, -1, 1);
		
			int multiplyOutDefensive = Mathf.Min(livesRemaining[0], livesRemaining[1]);
			// If the side with fewer lives has 3 left, 3 / 6 = 0.5 halves the multiplier, which
			// doubles a 0.5 target to 1.
			hasTimeFactionMultiplier = Mathf.Clamp01(multiplyOutDefensive / (gameAlmostFinishedLivesRemaining + 1.0f));
		}
		
		if( IGameUI.HasTimeLimit() )
		{
			System.TimeSpan timeLeft = IGameUI.GetTimeLeft();
			hasTimeFactionMultiplier = Mathf.Min( hasTimeFactionMultiplier, Mathf.Clamp01((float)timeLeft.TotalSeconds / gameAlmostFinishedTime) );
			
		}

		// Near a multiplier of zero, the target snaps to the sign of the leading side instead of
		// dividing by almost nothing; a tie stays at 0.
		if( hasTimeFactionMultiplier > 0.01f)
		{
			desiredFactionLerp /= hasTimeFactionMultiplier;
		}
		else
		{
			if( desiredFactionLerp > 0 )
			{
				desiredFactionLerp = 1.0f;
			}
			else if( desiredFactionLerp < 0 )
			{
				desiredFactionLerp = -1;
			}
		}

		if( currentFactionLerp != desiredFactionLerp )
		{
			// At 0.1 per second, a move from -1 to 1 takes 20 seconds.
			currentFactionLerp = Mathf.MoveTowards(currentFactionLerp, desiredFactionLerp, lerpSpeed*Time.deltaTime);
			tweener.fraction = currentFactionLerp;
		}
	}
}
