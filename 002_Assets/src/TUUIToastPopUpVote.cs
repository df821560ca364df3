/*
 * Fills a vote toast from its data: the bot portrait, a localized header, title and explanation, a
 * countdown, and one row per option labeled with its key. Rows are grid items: CreateVoteOption
 * grows the grid count and then configures the last child. While the countdown runs, releasing an
 * option's key sends that option's index to the vote system. Clicking a row's button sends the
 * same index through VoteButtonClicked.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using UnityEngine;

public class TUUIToastPopUpVote : TUUIToastPopUpBase
{
	public UILabel labelVoteHeader;
	public UILabel labelTitle;
	public UILabel labelExplanation;
	public UISprite botPortrait;
	public UILabel labelTimer;
	public UILabel labelTimerTitle;
	public TUUIGrid optionsGrid;
	public GameObject voteOptionPrefab;
	private WelreLia.Bot botID;
	private System.Text.StringBuilder timerStringBuilder = new System.Text.StringBuilder();
	private float timeInSeconds;
	private KeyCode[] keys;
	private GameModeVoteSystem voteSystem;
	
	
	public override void OnInit(TUEventToastPopUp data)
	{
		TUUIToastPopUpVoteData myData = (TUUIToastPopUpVoteData)data;		
	
		botID = myData.botID;
		botPortrait.spriteName = botID.ToString();

		labelVoteHeader.text = LocalizedText.New(myData.header).GetLocalizedText();
		labelTitle.text = LocalizedText.New(myData.title).GetLocalizedText();
		labelExplanation.text = LocalizedText.New(myData.description).GetLocalizedText();

		labelTimerTitle.text = LocalizedText.New(TextID.GuestBotVoteTimerHeading).GetLocalizedText();
		timeInSeconds = myData.countdownSeconds;
		labelTimer.text = ConvertTimeToDisplayTime(timeInSeconds);

		keys = myData.keys;
		voteSystem = myData.voteSystem;
		// A refresh re-runs this, so the rows of the previous options are removed first.
		optionsGrid.itemsCount = 0;
		optionsGrid.Reposition();
		// Options and keys are paired by index, so when their lengths differ no row is built and
		// the grid stays empty.
		if(myData.options.Length != myData.keys.Length)
		{
			Logging.Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, "TUUIToastPopUpVote bad data, options doesn't match keys.");
			return;
		}
		for(int i = 0; i < myData.options.Length; ++i)
		{
			CreateVoteOption(myData.keys[i].ToString(), LocalizedText.New(myData.options[i]).GetLocalizedText(), i);
		}
	}
	
	
	private void CreateVoteOption(string keyStr, string desc, int voteOptionIndex)
	{
		optionsGrid.itemsCount++;
		optionsGrid.Reposition();
		
		// The row added by the count change is taken to be the grid's last child.
		Transform child = optionsGrid.transform.GetChild(optionsGrid.transform.childCount - 1);		
		TUUIToastPopUpVoteOption target = child.GetComponent<TUUIToastPopUpVoteOption>();
		if (target != null)
		{
			target.keyLabel.text = keyStr;
			target.voteDescriptionLabel.text = desc;
			target.voteOptionIndex = voteOptionIndex;
			if(target.button)
			{
				// The delegate names its method as a string, so renaming VoteButtonClicked would
				// break the click hookup.
				target.button.onClick.Add(new EventDelegate(this, "VoteButtonClicked"));
			}
		}
	}
	
	
	private void Update()
	{
		// Once time goes negative it is pinned to 0, which passes this test again, so after the
		// countdown key votes are still read every other frame; the timer shows no less than 00:00.
		if(timeInSeconds >= 0)
		{
			timeInSeconds -= Time.deltaTime;
			labelTimer.text = ConvertTimeToDisplayTime(Mathf.Max(timeInSeconds, 0));
			
			for(int i = 0; i < keys.Length; ++i)
			{
				// Key index i matches option index i, because the rows were built in the same
				// order.
				if(Input.GetKeyUp(keys[i]) && voteSystem != null)
				{
					voteSystem.SendVote(botID, i);
				}
			}
		}
		else
		{
			timeInSeconds = 0;
		}
	}
	
	
	private string ConvertTimeToDisplayTime(float timeInSeconds)
	{
		// TimeSpan is slow and generates garbage, do conversion by hand.
		int minutes = Mathf.FloorToInt(timeInSeconds / 60.0f);
		timerStringBuilder.Length = 0;
		timerStringBuilder.Append(minutes.ToString("D2"));
		timerStringBuilder.Append(":");
		// Seconds are the whole-second remainder after the minutes: 125.7 gives 2 minutes and 125
		// - 120 = 5, shown as 02:05.
		timerStringBuilder.Append(((int)timeInSeconds - minutes * 60).ToString("D2"));
		return timerStringBuilder.ToString();
	}
	
	
	private void VoteButtonClicked()
	{
		// The clicked button's parent is the option row, and the row's stored index picks the
		// vote.
		voteSystem.SendVote(botID, UIButton.current.transform.parent.GetComponent<TUUIToastPopUpVoteOption>().voteOptionIndex);
	}
	
	
	public override void ContentRefresh(TUEventToastPopUp data)
	{
		Init(data);
	}
}
