/*
 * Shows the running game instances with rule-set and map filters and a spinning refresh indicator.
 * Start, the R key, the refresh button and each filter change all request the list from
 * ClientApplication. The callback rebuilds both filter popups, fills the grid with matching games
 * that have players, and lets the spinner run three more seconds. Clicking a row connects as a
 * spectator to the instance stored on that row.
 */
using UnityEngine;
using System;

public class UIGameList : MonoBehaviour 
{
	public TUUIGrid grid;
	public UIPopupList gameModePopup;
	public UIPopupList mapPopup;
	
	string mapSelectedItem;
	string modeSelectedItem;
	
	UISprite spinner;
	bool isSpinning = false;
	Vector3 spinnerRPS = new Vector3(0, 0, -0.6f);
	float spinnerEndTime = -1;

	void Start () 
	{
		// The spinner is looked up only when the refresh button has a UIButton; otherwise it stays
		// null and refreshes run without spinning.
		if(UnityEngine.GameObject.Find("RefreshButton").GetComponent<UIButton>() != null)
			spinner = UnityEngine.GameObject.Find("Spinner").GetComponent<UISprite>();
		RefreshGameList();
	}

	void Update () 
	{
		if (UnityEngine.Input.GetKeyDown (KeyCode.R))
		{
			RefreshGameList();
		}
		
		if (isSpinning)
		{
			SpinnerApplyDelta(Time.deltaTime);
			// An end time of -1 means no reply has come yet, so the spinner keeps turning until
			// SetInstanceInfoList sets one.
			if (Time.time > spinnerEndTime && spinnerEndTime != -1)
			{
				isSpinning = false;
				spinnerEndTime = -1;
			}
		}
	}
	
	void OnCloseUI()
	{
		UIFactionSelect factionSelect = FindObjectOfType(typeof(UIFactionSelect)) as UIFactionSelect;
		if (factionSelect != null)
			factionSelect.SendMessage("OnReturnedToFactionSelect");
	}
	
	void RefreshGameList()
	{
		if (spinner != null)
			isSpinning = true;
		if (ClientApplication.instance != null)
		{
			Logging.Logger.Info<UILog>(UILog.UI_SCENES, "Requesting game list.");
			ClientApplication.instance.GetInstanceInfoList(SetInstanceInfoList);
		}
	}
	
	public void SpinnerApplyDelta(float delta)
	{
		/*
		  * Apply delta (assuming 1:60:60 Hz:RPM:RPS) to
		  * Spinner UI
		  */
		
		delta = delta * 360.0f;
		
		// With spinnerRPS z at -0.6, one second turns the spinner 0.6 × 360 = 216 degrees about
		// the negative z axis.
		Quaternion rotation = Quaternion.Euler(spinnerRPS * delta);
		if (spinner != null)
			spinner.transform.rotation *= rotation;
	}
	
	void SetInstanceInfoList(InstanceInfo[] instanceInfoList)
	{
		Logging.Logger.Info<UILog>(UILog.UI_SCENES, "Received game list.");
		// Rows from the previous reply are dropped before matching games are added again one by
		// one.
		grid.itemsCount = 0;
		grid.Reposition();
		
		gameModePopup.items.Clear();
		gameModePopup.items.Add("SHOW ALL RULESETS");
		// The filter choice is kept across refreshes and is set to show-all only on the first
		// reply.
		if (modeSelectedItem == null)
		{
			gameModePopup.value = "SHOW ALL RULESETS";
			modeSelectedItem = "SHOW ALL RULESETS";
		}
		mapPopup.items.Clear();
		mapPopup.items.Add("SHOW ALL MAPS");
		if (mapSelectedItem == null)
		{
			mapPopup.value = "SHOW ALL MAPS";
			mapSelectedItem = "SHOW ALL MAPS";
		}
		
		foreach (InstanceInfo instanceInfo in instanceInfoList)
		{
			// Popup entries are upper-cased and de-duplicated, and the UI rule set and HANGAR map
			// are left out.
			if (instanceInfo != null && instanceInfo.gameModeType != string.Empty && instanceInfo.gameModeType.ToUpper() != "UI" 
				&& !gameModePopup.items.Contains(instanceInfo.gameModeType.ToUpper()))
				gameModePopup.items.Add(instanceInfo.gameModeType.ToUpper());
			if (instanceInfo != null && instanceInfo.map != string.Empty && instanceInfo.map.ToUpper() != "HANGAR" 
				&& !mapPopup.items.Contains(instanceInfo.map.ToUpper()))
				mapPopup.items.Add(instanceInfo.map.ToUpper());
		}
		
		foreach (InstanceInfo instanceInfo in instanceInfoList)
		{
			// A game is listed only when it matches both filters or their show-all entries, isn't
			// the UI rule set, and has at least one player.
			if (instanceInfo != null && (instanceInfo.gameModeType.ToUpper().Equals(modeSelectedItem) || modeSelectedItem == "SHOW ALL RULESETS"))
			{
				if (instanceInfo.map.ToUpper().Equals(mapSelectedItem) || mapSelectedItem == "SHOW ALL MAPS")
				{
					if (!instanceInfo.gameModeType.ToUpper().Equals("UI") && instanceInfo.playerCount > 0)
						AddListedGame(instanceInfo);
				}
			}
		}
		
		spinnerEndTime = Time.time + 3;
	}
	
	void AddListedGame(InstanceInfo instanceInfo)
	{
		// The first space-separated part is the date; the rest is the time.
		string[] splitString = instanceInfo.timeCreated.ToString().Split(' ');
		// The row's labels, in the order GetComponentsInChildren returns them, receive these
		// values in turn.
		string[] propertyValue = {
			instanceInfo.gameModeType.ToUpper(),
			instanceInfo.map.ToUpper(),
			instanceInfo.gameServerEndPoint.ToString(),
			instanceInfo.playerCount + "/" + instanceInfo.playerCountMax,
			instanceInfo.spectatorCount + "/" + instanceInfo.spectatorCountMax,
			splitString[0],
			string.Join(" ", splitString, 1, splitString.Length - 1)	
		};
		
		Transform child = null;
		if ((bool)grid)
		{
			// Raising itemsCount and repositioning makes the grid add one row, which is taken to
			// be its last child.
			grid.itemsCount++;
			grid.Reposition();
			child = grid.transform.GetChild(grid.transform.childCount - 1);
		}
		if ((bool)child)
		{
			UILabel[] labels = child.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].text = propertyValue[i];
			}
			// The instance is stored on the row so OnGameClicked can read it back.
			TUUIButtonContext context = child.gameObject.AddComponent<TUUIButtonContext>();			
			context.context = instanceInfo;
		}
	}
	
	void OnGameClicked(GameObject sender)
	{
		Logging.Logger.Info<UILog>(UILog.UI_SCENES, "OnGameClicked " + sender.name.ToUpper());
		// Disabling the row's button stops further clicks on it while the spectator connection is
		// made.
		sender.GetComponent<UIButton>().isEnabled = false;
		InstanceInfo instanceInfo = (InstanceInfo)sender.GetComponent<TUUIButtonContext>().context;
		if (ClientApplication.instance != null)
			ClientApplication.instance.ConnectToGameServerAsSpectator(instanceInfo.gameServerEndPoint);
	}
	
	void OnRefreshButtonClicked()
	{
		RefreshGameList();
	}

	public void OnGameModeFilterChange()
	{
		// The new filter value takes effect when the refreshed list arrives.
		modeSelectedItem = UIPopupList.current.value;
		RefreshGameList();
	}
	
	public void OnMapFilterChange()
	{
		mapSelectedItem = UIPopupList.current.value;
		RefreshGameList();
	}
}
