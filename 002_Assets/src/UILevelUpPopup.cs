/*
 * Fills the level-up popup's data-store keys from a LevelUpResult, plays a sound and opens the
 * popup on the Popup3 layer. Close optionally asks the server to clear session unlocks before
 * closing. The parameterless Show builds the result from the character's last known level-up to
 * its current level.
 */
using Fabric;
using Game.Progression;
using WelreLia;
using UnityEngine;

public class UILevelUpPopup : TUUIBaseScene
{
	public void ConfirmClicked()
	{
		Close();
	}

	/// <summary>
	/// Closes the popup; clears the server's session unlocks only when it was shown with
	/// closeContinuously.
	/// </summary>
	public static void Close()
	{
		if (TUUIDataStore.instance.GetValue<bool>("LevelUp.ClearOnClose"))
		{
			RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<NetworkUserClientState>().networkView.RPC("ClearAllSessionUnlocks", uLink.RPCMode.Server);
		}
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UILevelUpPopup"));
	}

	/// <summary>
	/// At most one advice flag is set: power core type when a known type was unlocked, else power
	/// core slot when slots expanded, else tuning point. Example: a Rare type together with an
	/// expanded slot sets only AdvisePowercoreType.
	/// </summary>
	public static void Show(LevelUpResult powerCoreInfo, bool closeContinuously = false)
	{
		bool value = false;
		bool value2 = false;
		bool value3 = false;
		if (powerCoreInfo.powerCoreExpandedCount > 0)
		{
			value2 = true;
			TUUIDataStore.instance.SetValue("LevelUp.HasPowerCore", true);
		}
		else
		{
			TUUIDataStore.instance.SetValue("LevelUp.HasPowerCore", false);
		}
		// "D3" pads the level to three digits, so 7 gives the icon name "007".
		TUUIDataStore.instance.SetValue("LevelUp.RankIcon", powerCoreInfo.currentLevel.ToString("D3"));
		TUUIDataStore.instance.SetValue("LevelUp.LevelReached", powerCoreInfo.currentLevel.ToString());
		TUUIDataStore.instance.SetValue("LevelUp.RelicsAmount", "+" + powerCoreInfo.relicsAwarded + " Relics");
		TUUIDataStore.instance.SetValue("LevelUp.TuningPointsAmount", string.Format(TextManager.Text(TextID.UIHangarLevelUpTuningPointInfo), powerCoreInfo.statPointsUnlocked.ToString()));
		// A type outside these four cases leaves the Core key unchanged and marks no type
		// unlocked.
		switch (powerCoreInfo.powerCoreType)
		{
		case PowerCoreType.Common:
			TUUIDataStore.instance.SetValue("LevelUp.PowerCoreType.Core", "PowerCrystal_Blue01");
			value = true;
			break;
		case PowerCoreType.Uncommon:
			TUUIDataStore.instance.SetValue("LevelUp.PowerCoreType.Core", "PowerCrystal_Blue02");
			value = true;
			break;
		case PowerCoreType.Rare:
			TUUIDataStore.instance.SetValue("LevelUp.PowerCoreType.Core", "PowerCrystal_Blue03");
			value = true;
			break;
		case PowerCoreType.Legendary:
			TUUIDataStore.instance.SetValue("LevelUp.PowerCoreType.Core", "PowerCrystal_Blue04");
			value = true;
			break;
		}
		TUUIDataStore.instance.SetValue("LevelUp.PowerCoreTypeUnlocked", value);
		if (value2 && value)
		{
			value2 = false;
		}
		value3 = (!value && !value2);
		TUUIDataStore.instance.SetValue("LevelUp.AdviseTuningPoint", value3);
		TUUIDataStore.instance.SetValue("LevelUp.AdvisePowercoreSlot", value2);
		TUUIDataStore.instance.SetValue("LevelUp.AdvisePowercoreType", value);
		TUUIDataStore.instance.SetValue("LevelUp.ClearOnClose", closeContinuously);
		AudioManager.PostEvent("GUI/Commander_LevelUp", ActionType.PlaySound, null);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UILevelUpPopup", TUUILayer.Popup3));
	}

	/// <summary>
	/// Shows nothing when the level is 0 or below, or when the last known level-up already equals
	/// the current level.
	/// </summary>
	public static void Show(bool closeContinuously = false)
	{
		GameObject localUser = IGameUI.GetLocalUser();
		CharacterData character = localUser.GetComponent<NetworkUserClientState>().Character;
		int currentLevel = character.CharacterProgressionInfo.CommanderProgressionInfo.CurrentLevel;
		if (currentLevel <= 0)
		{
			return;
		}
		int lastKnownLevelUp = character.lastKnownLevelUp;
		if (lastKnownLevelUp != currentLevel)
		{
			LevelUpResult powerCoreInfo = ProgressionAssetManager.Instance.BuildLevelUpList(lastKnownLevelUp, currentLevel);
			// The popup is given the current level plus one, e.g. 4 shows "5".
			powerCoreInfo.currentLevel = currentLevel + 1;
			Show(powerCoreInfo, closeContinuously);
		}
	}
}
