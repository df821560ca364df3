/*
 * Publishes the local player's active boosters to the blackboard, one slot per category:
 * offensive, defensive and utility. UpdateData calls UpdateCurrentBoosters, which fills
 * m_ActiveBoosters through GetCurrentActiveBooster from the in-progress booster jobs. It then
 * writes keys under "<blackboardPath>.ActiveBoosterItem<i>" for each slot. A slot with time above
 * zero gets a countdown, its icon, text, category and inventory quantity; any other slot gets the
 * empty-slot label and Active false. The netUser property is looked up again on every access and
 * returns null, after a warning, if that lookup throws.
 */
using System.Collections.Generic;
using Job = HBoostersJobInfo;
public class Category_EquippedAugmentData : BlackboardCategoryBaseData
{
	/// <summary>
	/// Always three slots, and the index sets the category: 0 offensive, 1 defensive, 2 utility.
	/// UpdateCurrentBoosters and its switch rely on this order.
	/// </summary>
	public ActiveBoosterInfo[] m_ActiveBoosters = new ActiveBoosterInfo[3];

	private NetworkUserClient m_netUser;

	public NetworkUserClient netUser
	{
		get
		{
			try
			{
				// The cached field is overwritten on every get and never read back, so each access
				// repeats the registry lookup.
				m_netUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
				return m_netUser;
			}
			catch (global::System.Exception ex)
			{
				object[] args = new object[1] { "Network user is null! " + ex };
				global::Logging.Logger.Warning<UILog>(UILog.INTERNAL, args);
			}
			// Only reached when the lookup above threw.
			return null;
		}
	}

	public struct ActiveBoosterInfo
	{
		public int boosterid;

		/// <summary>
		/// Read by UpdateCurrentBoosters as a count of seconds. Zero or less marks the slot as
		/// empty.
		/// </summary>
		public int time;

		public string icon;

		public string name;

		public string description;
	}

	public void UpdateData(string blackboardPath)
	{
		UpdateCurrentBoosters(blackboardPath);
	}

	public void Init()
	{
	}

	private void UpdateCurrentBoosters(string blackboardPath)
	{
		// The fill order must match the switch below and the slot index used in the key names.
		m_ActiveBoosters[0] = GetCurrentActiveBooster(BoosterData.Category.Offensive);
		m_ActiveBoosters[1] = GetCurrentActiveBooster(BoosterData.Category.Defensive);
		m_ActiveBoosters[2] = GetCurrentActiveBooster(BoosterData.Category.Utility);
		for (int i = 0; i < m_ActiveBoosters.Length; i++)
		{
			string text = "ActiveBoosterItem" + i;
			// A slot with no matching job comes back with time 0 and takes the empty branch.
			if (m_ActiveBoosters[i].time > 0)
			{
				int time = m_ActiveBoosters[i].time;
				// Splits seconds into days, hours, minutes and seconds. For example, 90061 gives
				// Days "1", Hours "01", Minutes "01" and Seconds "01", because hours, minutes and
				// seconds are zero-padded to two digits.
				int num = time / 86400;
				int num2 = (time - num * 86400) / 3600;
				int num3 = (time - (num * 86400 + num2 * 3600)) / 60;
				int num4 = time % 60;
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".TooltipType", 12);
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Active", true);
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Days", num.ToString());
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Days", num.ToString());
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Hours", num2.ToString("D2"));
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Minutes", num3.ToString("D2"));
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Seconds", num4.ToString("D2"));
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Icon", m_ActiveBoosters[i].icon);
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Name", m_ActiveBoosters[i].name);
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Description", m_ActiveBoosters[i].description);
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".ShowAbilityCategory", true);
				switch (i)
				{
				case 0:
					BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".AbilityCategoryIcon", AbilityCategory.Offensive.ToString());
					BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(AbilityCategory.Offensive));
					break;
				case 1:
					BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".AbilityCategoryIcon", AbilityCategory.Defensive.ToString());
					BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(AbilityCategory.Defensive));
					break;
				case 2:
					BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".AbilityCategoryIcon", AbilityCategory.Utility.ToString());
					BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(AbilityCategory.Utility));
					break;
				}
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".ShowWeaponIcon", true);
				// The quantity is the inventory count for the booster id, not a value taken from
				// the job.
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Quantity", PlayerInventory.ItemCount(m_ActiveBoosters[i].boosterid).ToString());
			}
			else
			{
				// The empty branch writes only TooltipType, Name, Description and Active. Other
				// keys keep whatever an earlier active update wrote.
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".TooltipType", 0);
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Name", TextManager.Text(TextID.UIHangarAugmentSlotLabel));
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Description", TextManager.Text(TextID.UIHangarSlotEmptyClickToEquip));
				BlackboardClient.instance.SetValue(blackboardPath + "." + text + ".Active", false);
			}
		}
	}

	/// <summary>
	/// Returns the first in-progress job whose item is a BoosterData in the requested category. If
	/// no item data is found, name and description stay null. If the list is null or nothing
	/// matches, it returns a struct with id and time 0. Each call fetches netUser and the job list
	/// again, so one update does this three times.
	/// </summary>
	private ActiveBoosterInfo GetCurrentActiveBooster(BoosterData.Category a_category)
	{
		List<Job> boostersJobsInProgress = HangarManagerClient.GetBoostersJobsInProgress(netUser);
		ActiveBoosterInfo result = default(ActiveBoosterInfo);
		if (boostersJobsInProgress != null)
		{
			for (int i = 0; i < boostersJobsInProgress.Count; i++)
			{
				int boosterid = boostersJobsInProgress[i].boosterid;
				// The "as" cast gives null for items that are not boosters, and those jobs are
				// skipped.
				BoosterData boosterData = GameItemDatabase.GetItem(boosterid) as BoosterData;
				if (boosterData != null && boosterData.category == a_category)
				{
					result.boosterid = boostersJobsInProgress[i].boosterid;
					result.time = boostersJobsInProgress[i].time;
					result.icon = boosterData.icon;
					GameItemDatabase.ItemData itemData = null;
					itemData = GameItemDatabase.GetItemData(boosterData);
					if (itemData != null)
					{
						result.name = itemData.name;
						result.description = itemData.description;
					}
					return result;
				}
			}
		}
		result.boosterid = 0;
		result.time = 0;
		return result;
	}
}
