/*
 * Client-side helper for the hangar screens. Static methods read the owning player's character
 * state through NetworkUserClient, then NetworkUserClientState, then Character: energon buckets,
 * repair bay, crafting and booster bays, donation settings and tutorial flags. When any link in
 * that chain is missing they return 0, false or null, and they send requests to the server with
 * VRPC. Repair queries build on each other: GetBotRepairInfo builds six slot entries,
 * GetCurrentRepairJobInfo picks the active slot and prices a speedup, and IsBotBroken reads that
 * result. Two static values are shared by all callers, the hangar tutorial progress and the auto
 * withdrawal flag, and RPC receivers turn relic rewards into toast events.
 */
using UnityEngine;
using uLink;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Events.Systems;

/// <summary>
/// One entry per repair slot, as produced by GetBotRepairInfo, which always returns six of these.
/// </summary>
public struct HBotRepairInfo
{
	public int	repairtime;
	/// <summary>
	/// Computed as 1 minus remaining time over the slot's full repair time, so 1.0 means done.
	/// Locked slots report 0.
	/// </summary>
	public float repairpercentage;
	/// <summary>
	/// Set on at most one entry per list: the first slot, in index order, that still has time left.
	/// </summary>
	public bool bCurrentlyRepairing;
	/// <summary>
	/// True when the slot index is at or beyond the unlocked power core slot count plus one.
	/// </summary>
	public bool bLocked;
};

/// <summary>
/// Result of GetCurrentRepairJobInfo. All int fields are zero when no slot is repairing.
/// </summary>
public struct HCurrentRepairJobInfo
{
	/// <summary>
	/// Index of the active slot. It is also 0 when nothing is repairing, so check CurrentTime
	/// before reading it.
	/// </summary>
	public int	TimeIndex;
	public int	OriginalTime;
	public int	CurrentTime;
	/// <summary>
	/// Time remaining after applying the requested percentage speedup to CurrentTime.
	/// </summary>
	public int	AdjustedTime;
	public int	EnergonCost;
	public int	NumRepairPacksRequired;
	public float CurrentRepairPercentage;
};

/// <summary>
/// Snapshot of one crafting bay entry, built by GetCraftingJobsInProgress.
/// </summary>
public struct HCraftingJobInfo
{
	public int	time;
	public int	itemid;
	public int	jobid;
	public int	quantity;
	public int	mtxflag;
	/// <summary>
	/// Holds 100 minus time expressed as a percentage of the item craft time multiplied by
	/// quantity.
	/// </summary>
	public float percentcomplete;
};

public struct HBoostersJobInfo
{
	public int	time;
	public int	boosterid;
};

/// <summary>
/// Predicted rewards for a donation, filled by CalcDonationRewards.
/// </summary>
public struct HBonusRewards
{
	public int rewardFWP;
	public int rewardRelics;
}

public class HangarManagerClient : uLink.MonoBehaviour
{
	/// <summary>
	/// Shared by all instances and callers. SetHangarTutorialProgress is the only method shown that
	/// writes it.
	/// </summary>
	public static TutorialSequence.HangarProgress m_HangarTutorialProgress = TutorialSequence.HangarProgress.NotStarted;
	
	void Start()
	{
	}
	
	// client functions
	
	public static TutorialSequence.HangarProgress GetHangarTutorialProgress()
	{
		return m_HangarTutorialProgress;
	}
	
	/// <summary>
	/// Stores the new progress and then runs side effects for two values. HangarTutorial asks the
	/// server for both tutorial bot awards and starts the UI sequence. Complete writes three
	/// data-store flags. Any other value is only stored.
	/// </summary>
	public static void SetHangarTutorialProgress(TutorialSequence.HangarProgress progress)
	{
		m_HangarTutorialProgress = progress;
		
		if (progress == TutorialSequence.HangarProgress.HangarTutorial)
		{
			AwardTutorialBots_A();
			AwardTutorialBots_B();
			TUUIRoot.instance.GetComponent<HangarTutorialManager>().BeginSequence();
		}

		if (progress == TutorialSequence.HangarProgress.Complete)
		{
            TUUIDataStore.instance.SetValue<bool>("Hangar.HangarTutorial", false);
            TUUIDataStore.instance.SetValue<bool>("Hangar.DisablePowerCoreWidget", false);
            TUUIDataStore.instance.SetValue<bool>("Hangar.ShowKnowledgeBaseCallout", true);
		}
	}

	/// <summary>
	/// Looks up the owner user itself. It returns true only when a bay entry for this bot has
	/// repairtime above zero. Only the first RepairBayNumBots entries of RepairBayData are scanned.
	/// </summary>
	public static bool IsBotInRepairbay(int botid)
	{
		// get user client
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get repair times
				int numrepairbots = userclientstate.Character.RepairBayNumBots;
				for (int i = 0; i < numrepairbots; i++)
				{
					if (userclientstate.Character.RepairBayData[i].botid == botid)
					{
						if (userclientstate.Character.RepairBayData[i].repairtime > 0)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the repairtime of the first bay entry matching botid. A return of 0 can mean no
	/// entry, missing state, or a finished repair.
	/// </summary>
	public static int GetBotRepairTime(NetworkUserClient userclient, int botid)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get repair times
				int numrepairbots = userclientstate.Character.RepairBayNumBots;
				for (int i = 0; i < numrepairbots; i++)
				{
					if (userclientstate.Character.RepairBayData[i].botid == botid)
					{
						return userclientstate.Character.RepairBayData[i].repairtime;
					}
				}
			}
		}
		return 0;
	}
	
	public static int GetRefinedEnergon(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get refined energon store
				int refinedenergon = userclientstate.Character.RefinedEnergonStore;
				return refinedenergon;
			}
		}
		return 0;
	}
	
	public static int GetMainRawEnergon(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get raw energon in main bucket
				int rawenergon = userclientstate.Character.EnergonMainStore;
				return rawenergon;
			}
		}
		return 0;
	}
	
	public static int GetTrickleRawEnergon(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get raw energon in trickle bucket
				int rawenergon = (int)userclientstate.Character.TrickleBucket;
				return rawenergon;
			}
		}
		return 0;
	}
	
	public static int GetTotalRawEnergon(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get raw energon in trickle bucket
				int Trickle = (int)userclientstate.Character.TrickleBucket;
				// get raw energon in main bucket
				int Main = userclientstate.Character.EnergonMainStore;
				// Both buckets count toward spending, which is why CanAffordEnergon compares
				// against this sum rather than the main store alone.
				return Main + Trickle;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// A missing user gives false even for a cost of 0. Example: a main store of 80 plus a trickle
	/// of 30 gives 110, so a cost of 100 is affordable.
	/// </summary>
	public static bool CanAffordEnergon(NetworkUserClient userclient, int cost)
	{
		if (userclient)
		{
			int totalenergon = GetTotalRawEnergon(userclient);
			if (totalenergon >= cost)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same shape as CanAffordEnergon, but it checks only the refined store.
	/// </summary>
	public static bool CanAffordRefinedEnergon(NetworkUserClient userclient, int cost)
	{
		if (userclient)
		{
			int totalenergon = GetRefinedEnergon(userclient);
			if (totalenergon >= cost)
			{
				return true;
			}
		}
		return false;
	}
	
	public static int GetMainRawEnergonCapacity(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.EnergonCapacity;
			}
		}
		return 0;
	}
	
	public static int GetTrickleRawEnergonCapacity(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.TrickleCapacity;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Does no local cost or state check. The server receives the bot, bay index and time index and
	/// performs the repair.
	/// </summary>
	public static void RepairBotWithEnergon(NetworkUserClient userclient, int botid, int repairbayindex, int timeindex)
	{
		if (userclient)
		{
			userclient.networkView.VRPC("RepairBotWithEnergonRPC", 0, uLink.RPCMode.Server, botid, repairbayindex, timeindex);
		}
	}
	
	/// <summary>
	/// Combines the slot list from GetBotRepairInfo with the RepairTimes tables to describe the
	/// active repair. It then prices finishing percentcomplete percent of the remaining time early.
	/// Only the returned struct reflects the change in percentcomplete; the argument is a copy.
	/// </summary>
	public static HCurrentRepairJobInfo GetCurrentRepairJobInfo(NetworkUserClient userclient, int botid, int percentcomplete)
	{		
		// Indexing 0 to 5 below relies on GetBotRepairInfo returning exactly six entries on every
		// path.
		List<HBotRepairInfo> repairinfo = GetBotRepairInfo(userclient, botid);		
		HCurrentRepairJobInfo repairjobinfo = new HCurrentRepairJobInfo();
		
		int currentrepairindex = -1;
		// Picks the first slot flagged bCurrentlyRepairing. GetBotRepairInfo sets that flag on at
		// most one slot.
		for (int i=0; i<6; i++)
		{
			if (repairinfo[i].bCurrentlyRepairing == true)
			{
				currentrepairindex = i;
				break;
			}
		}
		
		// No active repair. CurrentRepairPercentage is not set here and keeps its default of 0.
		if (currentrepairindex == -1)
		{
			repairjobinfo.TimeIndex = 0;
			repairjobinfo.OriginalTime = 0;
			repairjobinfo.CurrentTime = 0;
			repairjobinfo.AdjustedTime = 0;
			repairjobinfo.EnergonCost = 0;
			repairjobinfo.NumRepairPacksRequired = 0;
		}
		else
		{
			// Slot 0 uses the commander-level time and pack count. Higher slots replace both with
			// per-slot values from RepairTimes.
			int originaltime = HangarManagerClient.CalcBotRepairTime();
			
			repairjobinfo.TimeIndex = currentrepairindex;
			repairjobinfo.NumRepairPacksRequired = HangarManagerClient.CalcBotRepairPacks();
			if (currentrepairindex > 0)
			{
				originaltime = HangarManagerClient.GetPowerCoreSlotRepairTime(currentrepairindex);
				repairjobinfo.NumRepairPacksRequired = HangarManagerClient.GetPowerCoreSlotRepairPacks(currentrepairindex);
			}
			repairjobinfo.OriginalTime = originaltime;
			repairjobinfo.CurrentTime = repairinfo[currentrepairindex].repairtime;
			repairjobinfo.CurrentRepairPercentage = repairinfo[currentrepairindex].repairpercentage;
			
			// Example: CurrentTime 300 and percentcomplete 50 give 300 minus 150, so AdjustedTime
			// is 150. A value of 0 or below leaves AdjustedTime equal to CurrentTime.
			percentcomplete = Mathf.Clamp(percentcomplete, 0, 100);		
			int adjustedtime = repairjobinfo.CurrentTime;
			if (percentcomplete > 0)
			{
				float val = (float)repairjobinfo.CurrentTime;
				val -= (val / 100.0f) * (float)percentcomplete;
				adjustedtime = (int)val;
			}
			repairjobinfo.AdjustedTime = adjustedtime;
			
			// calculate energon cost
			int energoncost = 0;
			// Cost is half the time removed, with a floor of 1 whenever any speedup is requested.
			// Example: 150 removed gives 75. A removal of 1 gives 0.5, which is raised to 1.
			if (percentcomplete > 0)
			{
				float timechange = (float)repairjobinfo.CurrentTime - repairjobinfo.AdjustedTime;
				float ecost = timechange * 0.5f;
				if (ecost < 1.0f) ecost = 1.0f;
				energoncost = (int)ecost;
			}
			repairjobinfo.EnergonCost = energoncost;	
		}
		
		return repairjobinfo;
	}
	
	public static int GetPowerCoreSlotRepairTime(int slotnum)
	{
		return RepairTimes.GetPowerCoreSlotRepairTime(slotnum);
	}
	
	public static int GetPowerCoreSlotRepairPacks(int slotnum)
	{
		return RepairTimes.GetPowerCoreSlotRepairPacks(slotnum);
	}
	
	/// <summary>
	/// Falls back to level 1 when the owner user, its state or its character is missing, so repair
	/// tables still get a valid level.
	/// </summary>
	public static int GetCurrentCommanderLevel()
	{
		int commanderlevel = 1;
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient != null)
		{
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				commanderlevel = userclientstate.Character.CharacterProgressionInfo.CommanderProgressionInfo.CurrentLevel;
			}
		}
		return commanderlevel;
	}
	
	public static int CalcBotRepairTime()
	{
		int commanderlevel = GetCurrentCommanderLevel();
		return RepairTimes.GetBotRepairTime(commanderlevel);
	}
	
	public static int CalcBotRepairPacks()
	{
		int commanderlevel = GetCurrentCommanderLevel();
		return RepairTimes.GetBotRepairPacks(commanderlevel);
	}
	
	/// <summary>
	/// Returns 0 when state is missing. GetBotRepairInfo adds one to this value, so at least one
	/// slot stays unlocked.
	/// </summary>
	public static int GetNumPowerCoreSlots()
	{
		int numslots = 0;
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient != null)
		{
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				numslots = userclientstate.Character.CharacterProgressionInfo.CommanderProgressionInfo.UnlockedPowerCoreSlots;
			}
		}
		return numslots;
	}
		
	/// <summary>
	/// Scans the bay for this bot and, if it has repair time left, builds six entries from its
	/// per-slot repairtimes. Otherwise, including when the bot is absent or its repairtime is 0, it
	/// builds six idle entries. Lock state depends only on the unlocked slot count.
	/// </summary>
	public static List<HBotRepairInfo> GetBotRepairInfo(NetworkUserClient userclient, int botid)
	{		
		List<HBotRepairInfo> botrepairinfolist = new List<HBotRepairInfo>();
		HBotRepairInfo newrepairinfo = new HBotRepairInfo();
		int numslots = GetNumPowerCoreSlots() + 1; // so an 'extra' one is always available for repair
		
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// get repair times
				int numrepairbots = userclientstate.Character.RepairBayNumBots;
				// A bot entry with repairtime 0 does not stop the scan. If no later entry matches,
				// the idle list is returned.
				for (int i = 0; i < numrepairbots; i++)
				{
					if (userclientstate.Character.RepairBayData[i].botid == botid)
					{
						if (userclientstate.Character.RepairBayData[i].repairtime > 0)
						{
							// Only the first slot with time left is marked current. The flag is
							// cleared after its first use.
							bool iscurrentrepair = true;
							for (int j = 0; j < 6; j++)
							{
								// newrepairinfo is a struct reused across iterations, and Add
								// stores a copy of it. Every field must therefore be set each
								// pass, which the branches below do.
								newrepairinfo.repairtime = userclientstate.Character.RepairBayData[i].repairtimes[j];
								
								// calculate percentage
								float repairpercentage = 1.0f;
								// Example: a full slot time of 600 with 150 remaining gives 1
								// minus 0.25, which is 0.75. A slot with no remaining time stays
								// at 1.0.
								if (newrepairinfo.repairtime > 0)
								{
									float currenttime = (float)newrepairinfo.repairtime;
									float totaltime = (float)CalcBotRepairTime();
									if (j > 0)
									{
										totaltime = (float)GetPowerCoreSlotRepairTime(j);
									}
									repairpercentage = currenttime / totaltime;
									repairpercentage = 1.0f - repairpercentage;
								}
								newrepairinfo.repairpercentage = repairpercentage;
								
								if (newrepairinfo.repairtime > 0)
								{
									newrepairinfo.bCurrentlyRepairing = iscurrentrepair;
									iscurrentrepair = false;
								}
								else
								{
									newrepairinfo.bCurrentlyRepairing = false;
								}
								
								// Locked slots override the computed percentage with 0, even if
								// they have time stored.
								if (j < numslots)
								{
									newrepairinfo.bLocked = false;
								}
								else
								{
									newrepairinfo.bLocked = true;
									newrepairinfo.repairpercentage = 0.0f;
								}
								
								botrepairinfolist.Add(newrepairinfo);
							}
							
							return botrepairinfolist;
						}
					}
				}
			}
		}
		
		// no bot found !
		for (int j=0; j<6; j++)
		{
			// Idle entries have no time left, are complete, and are not repairing. Locked slots
			// still show 0 percentage.
			newrepairinfo.repairpercentage = 1.0f;
			newrepairinfo.repairtime = 0;
			newrepairinfo.bCurrentlyRepairing = false;
							
			if (j < numslots)
			{
				newrepairinfo.bLocked = false;
			}
			else
			{
				newrepairinfo.bLocked = true;
				newrepairinfo.repairpercentage = 0.0f;
			}
			
			botrepairinfolist.Add(newrepairinfo);
		}
		
		return botrepairinfolist;
	}
	
	/// <summary>
	/// Checks affordability locally first. If the item cannot be afforded, nothing is sent and the
	/// caller is not told.
	/// </summary>
	public static void AddCraftingJob(NetworkUserClient userclient, int itemid, int quantity)
	{
		if (userclient)
		{
			if (CanAffordToCraft(userclient, itemid, quantity) )
			{
	            userclient.networkView.VRPC("CraftItemRPC", 0, uLink.RPCMode.Server, itemid, quantity);
			}
		}
	}
	
	/// <summary>
	/// True means only that the request was sent, not that the server accepted it.
	/// </summary>
	public static bool BoostCraftingJobWithEnergon(NetworkUserClient userclient, int jobid, int percentcomplete)
	{
		if (userclient)
		{
			userclient.networkView.VRPC("BoostCraftingJobWithEnergonRPC", 0, uLink.RPCMode.Server, jobid, percentcomplete);
			return true;
		}
		return false;
	}
	
	public static bool InstantFinishCraftJob(NetworkUserClient userclient, int jobid)
	{
		if (userclient)
		{
			userclient.networkView.VRPC("InstantFinishCraftJobRPC", 0, uLink.RPCMode.Server, jobid);
			return true;
		}
		return false;
	}
	
	public static bool PauseCraftingJob(NetworkUserClient userclient, int jobid, bool ispaused)
	{
		if (userclient)
		{
			userclient.networkView.VRPC("PauseCraftingJobRPC", 0, uLink.RPCMode.Server, jobid, ispaused);
			return true;
		}
		return false;
	}
	
	public static int GetMaxCraftingJobs(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.MaxCraftingJobs;
			}
		}
		return 0;
	}
	
	public static int GetNumCraftingJobsInProgress(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.CraftingNumJobs;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Every recipe ingredient must be covered, and any shortfall gives false. A null recipe or a
	/// missing user gives false. An empty recipe array gives true.
	/// </summary>
	public static bool CanAffordToCraft(NetworkUserClient userclient, int itemid, int quantity)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				bool cannotafford = false;
				RecipeItem[] recipe = GameItemDatabase.GetItemRecipe(itemid);
				if (recipe != null)
				{
					for (int i=0; i<recipe.Length; i++)
					{
						int count = recipe[i].m_count;
						int uid = recipe[i].m_uid;
						
						// don't consider ammo or cores raw energon when calculating cost to craft
						if (uid == 808583169 || uid == 808583172 || uid == 808583173) continue;
						
						// This uid is checked against the combined raw buckets and the next
						// against the refined store. Any other uid is checked against the
						// inventory count.
						if (uid == 808583170)
						{
							if (!CanAffordEnergon(userclient, count))
							{
								cannotafford = true;
							}
						}
						else if (uid == 808583171)
						{
							if (!CanAffordRefinedEnergon(userclient, count))
							{
								cannotafford = true;
							}
						}
						else if (PlayerInventory.ItemCount(uid) < count)
						{
							cannotafford = true;
						}
					}
					
					if (cannotafford == false)
					{
						return true;
					}
				}				
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns null when state is missing and a list, possibly empty, otherwise. Entries with time
	/// 0 or below are left out.
	/// </summary>
	public static List<HCraftingJobInfo> GetCraftingJobsInProgress(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				List<HCraftingJobInfo> crafingjobslist = new List<HCraftingJobInfo>();
								
				// get crafting jobs
				int numitemsbeingcrafted = userclientstate.Character.CraftingNumJobs;
				for (int i = 0; i < numitemsbeingcrafted; i++)
				{
					if (userclientstate.Character.CraftingBayData[i].time > 0)
					{
						HCraftingJobInfo newjobinfo = new HCraftingJobInfo();
						newjobinfo.time = userclientstate.Character.CraftingBayData[i].time;
						newjobinfo.itemid = userclientstate.Character.CraftingBayData[i].itemid;
						newjobinfo.jobid = userclientstate.Character.CraftingBayData[i].jobid;
						newjobinfo.quantity = userclientstate.Character.CraftingBayData[i].quantity;
						newjobinfo.mtxflag = userclientstate.Character.CraftingBayData[i].mtxflag;
						
						// Total time scales with quantity. Example: a craft time of 60 with
						// quantity 2 gives 120. A time of 30 is 25 percent, so 75 is stored.
						float itemcrafttime = (float)GameItemDatabase.GetItemCraftTime(newjobinfo.itemid) * (float)newjobinfo.quantity;
						float currenttime = (float)newjobinfo.time;
						float percentcomplete = (currenttime / itemcrafttime) * 100.0f;
						float percentremaining = 100.0f - percentcomplete;
						newjobinfo.percentcomplete = percentremaining;
						
						crafingjobslist.Add(newjobinfo);
					}
					
				}
				return crafingjobslist;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns 0 when no job in the first CraftingNumJobs entries matches jobid.
	/// </summary>
	public static int GetCraftingJobCurrentTime(NetworkUserClient userclient, int jobid)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{					
				// get crafting jobs
				int numitemsbeingcrafted = userclientstate.Character.CraftingNumJobs;
				for (int i = 0; i < numitemsbeingcrafted; i++)
				{
					if (userclientstate.Character.CraftingBayData[i].jobid == jobid)
					{
						return userclientstate.Character.CraftingBayData[i].time;
					}
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// The clamp means at least 1 percent is priced. Example: a time of 200 at 50 percent gives 100
	/// times 0.73, which is 73. An unknown job has time 0 and still costs the floor of 1.
	/// </summary>
	public static int GetEnergonCostForCraftingItem(NetworkUserClient userclient, int jobid, int percentcomplete)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				percentcomplete = Mathf.Clamp(percentcomplete, 1, 100);
				
				float currenttime = GetCraftingJobCurrentTime(userclient, jobid);
				float percenttimechange = (currenttime / 100.0f) * (float)percentcomplete;
				float ecost = percenttimechange * 0.73f;
				if (ecost < 1.0f) ecost = 1.0f;
				return (int)ecost;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Example: a time of 200 at 50 percent leaves 100, and at 100 percent it leaves 0. The clamp
	/// makes even 0 percent remove 1 percent.
	/// </summary>
	public static int GetTimeForCraftingItem(NetworkUserClient userclient, int jobid, int percentcomplete)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				percentcomplete = Mathf.Clamp(percentcomplete, 1, 100);
				
				float currenttime = GetCraftingJobCurrentTime(userclient, jobid);
				currenttime -= (currenttime / 100.0f) * (float)percentcomplete;
				return (int)currenttime;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Unlike the crafting list, every entry up to BoostersNumJobs is included, even those with
	/// time 0 or below. Returns null when state is missing.
	/// </summary>
	public static List<HBoostersJobInfo> GetBoostersJobsInProgress(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				List<HBoostersJobInfo> boosterjobslist = new List<HBoostersJobInfo>();
								
				// get booster jobs
				int numboostersbeingbuilt = userclientstate.Character.BoostersNumJobs;								
				for (int i = 0; i < numboostersbeingbuilt; i++)
				{
					HBoostersJobInfo newjobinfo;
					newjobinfo.time = userclientstate.Character.BoostersBayData[i].time;
					newjobinfo.boosterid = userclientstate.Character.BoostersBayData[i].boosterid;					
					boosterjobslist.Add(newjobinfo);
				}
				return boosterjobslist;
			}
		}
		return null;
	}
	
	public static void DonateEnergon(NetworkUserClient userclient, int regularamount, int refinedamount)
	{
		if (userclient)
		{
            // The server applies the donation. CalcDonationRewards only predicts what it yields.
            userclient.networkView.VRPC("DonateEnergonRPC", 0, uLink.RPCMode.Server, regularamount, refinedamount);
		}
	}
	
	public static void SetDonationPercentage(NetworkUserClient userclient, int percentage)
	{
		if (userclient)
		{
            userclient.networkView.VRPC("SetDonationPercentageRPC", 0, uLink.RPCMode.Server, percentage);
		}
	}
	
	public static int GetDonationPercentage(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.DonationPercentage;
			}
		}
		return 0;
	}
	
	public static void SetBotWithdrawlPercentage(NetworkUserClient userclient, int percentage)
	{
		if (userclient)
		{
            userclient.networkView.VRPC("SetBotWithdrawlPercentageRPC", 0, uLink.RPCMode.Server, percentage);
		}
	}
	
	public static int GetBotWithdrawlPercentage(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.BotWithdrawlPercentage;
			}
		}
		return 0;
	}
	
	public static int GetBotWithdrawlMaxValue(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				return userclientstate.Character.EnergonBotCapacity;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Example: a percentage of 40 and a capacity of 250 give 0.4 times 250, which is 100.
	/// Truncation drops any fraction.
	/// </summary>
	public static int GetBotWithdrawlValue(NetworkUserClient userclient)
	{
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				float percentage = userclientstate.Character.BotWithdrawlPercentage / 100.0f;
				float max = userclientstate.Character.EnergonBotCapacity;
				float result = max * percentage;
				return (int)result;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Leftovers from earlier donations carry toward each threshold: FWP per 10 raw and per 2
	/// refined, relics per 500 raw and per 20 refined. Example: DonatedRawEnergon 1234 and raw 16
	/// give 4 plus 16, which is 20, divided by 10, so 2 FWP. For relics, 234 plus 16 divided by 500
	/// gives 0.
	/// </summary>
	public static HBonusRewards CalcDonationRewards(NetworkUserClient userclient, int raw, int refined)
	{
		HBonusRewards bonusrewards;
		bonusrewards.rewardFWP = 0;
		bonusrewards.rewardRelics = 0;
		
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{					
				int rawReminder = userclientstate.Character.DonatedRawEnergon % 10;
				int refReminder = userclientstate.Character.DonatedRefinedEnergon % 2;
				bonusrewards.rewardFWP += (raw + rawReminder) / 10;
				bonusrewards.rewardFWP += (refined + refReminder) / 2;
				
				rawReminder = userclientstate.Character.DonatedRawEnergon % 500;
				refReminder = userclientstate.Character.DonatedRefinedEnergon % 20;
				bonusrewards.rewardRelics += (raw + rawReminder) / 500;
				bonusrewards.rewardRelics += (refined + refReminder) / 20;
			}
		}
		return bonusrewards;
	}
	
	/// <summary>
	/// Sends the request only while the flag set by SetAutoEnergonWithdrawlBotFlag is true, then
	/// clears it. Repeated calls send at most once per set.
	/// </summary>
	public static void WithdrawlBotEnergon()
	{	
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
        if (userclient != null && AutoEnergonWithdrawlBotFlag == true)
        {
            userclient.networkView.VRPC("AutoWithdrawlBotEnergonRPC", 0, uLink.RPCMode.Server);
            AutoEnergonWithdrawlBotFlag = false;
        }
	}
	
	/// <summary>
	/// Returns the current bot if it is owned. Otherwise it returns the first available bot for the
	/// faction that the inventory holds. The owner user, state and character are dereferenced
	/// without checks, and First throws InvalidOperationException when no owned bot is found.
	/// </summary>
	public static WelreLia.Bot GetSafeBotForDeployment()
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		WelreLia.Bot curBotId = userclient.GetComponent<NetworkUserClientState>().Character.currentBotId;

		if (PlayerInventory.HasBot(curBotId)) {
			return curBotId;
		}

		var faction = IGameUI.GetFactionClient(userclient);
		var bots = HangarLogicHandler.GetAvailableBots(faction);
		
		return bots.First(a => PlayerInventory.HasBot(a.botUID)).botUID;
	}

	public static string GetSafeBotNameForDeployment()
	{
		WelreLia.Bot botUID = GetSafeBotForDeployment();
		// The bot enum is cast to int to use it as the item database key.
		BotData botData = GameItemDatabase.GetItem<BotData>((int) botUID);
		return botData.NumericName;
	}
	
	/// <summary>
	/// Static, so it is shared by all callers. OnHangarOpened clears it and WithdrawlBotEnergon
	/// consumes it.
	/// </summary>
	private static bool AutoEnergonWithdrawlBotFlag = false;
	
	public static void SetAutoEnergonWithdrawlBotFlag()
	{
		AutoEnergonWithdrawlBotFlag = true;
	}
	
	public static void RemoveInventoryItem(NetworkUserClient userclient, int itemid)
	{
		if (userclient)
		{
			userclient.networkView.VRPC("RemoveInventoryItemRPC", 0, uLink.RPCMode.Server, itemid);
		}
	}
	
	/// <summary>
	/// The flags value is passed to the server unchanged. GetHangarTutorialViewed reads the
	/// resulting HangarTutorialFlags.
	/// </summary>
	public static void SetHangarTutorialViewed(int flags)
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient)
		{
            userclient.networkView.VRPC("SetHangarTutorialViewedRPC", 0, uLink.RPCMode.Server, flags);
		}
	}
	
	public static bool GetHangarTutorialViewed(int flag)
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient)
		{
			// get user character
			NetworkUserClientState userclientstate = userclient.GetComponent<NetworkUserClientState>();
			if (userclientstate != null && userclientstate.Character != null)
			{
				// Tests a single bit by index. Example: flag 3 tests mask 8.
				if ((userclientstate.Character.HangarTutorialFlags & (1<<flag)) != 0)
				{
					return true;
				}
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Called from SetHangarTutorialProgress together with the B variant when the hangar tutorial
	/// starts.
	/// </summary>
	public static void AwardTutorialBots_A()
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient)
		{
            userclient.networkView.VRPC("AwardTutorialBotsA_RPC", 0, uLink.RPCMode.Server);
		}
	}
	
	public static void AwardTutorialBots_B()
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient)
		{
            userclient.networkView.VRPC("AwardTutorialBotsB_RPC", 0, uLink.RPCMode.Server);
		}
	}
	
	public static void ReportClientError(string error)
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient)
		{
            userclient.networkView.VRPC("ReportClientError_RPC", 0, uLink.RPCMode.Server, error);
		}
	}

    /// <summary>
    /// Notifies the server and drops any pending auto withdrawal. If the overall tutorial is
    /// complete, it marks hangar progress Complete, which also writes the data-store flags.
    /// </summary>
    void OnHangarOpened()
    {
        networkView.VRPC("OnHangarOpened", 0, uLink.RPCMode.Server);
		
		AutoEnergonWithdrawlBotFlag = false;
		
		TutorialSequence.TutorialState completed = TutorialSequence.GetTutorialState(NetworkUserSingleton.instance.OwnerNetworkUser);
		if (completed == TutorialSequence.TutorialState.Complete)
		{
			SetHangarTutorialProgress(TutorialSequence.HangarProgress.Complete);
		}
    }

    void OnHangarClosed()
    {
    }
	
    /// <summary>
    /// Receives a whole-relic award from the server and raises a single-instance toast through the
    /// event dispatcher. A heading of NONE is replaced by the fixed default.
    /// </summary>
    [UnityEngine.RPC]
    void OnRelicReward(int relicReward, TextID toastHeading)
    {
        ToastPopUpRelicRewardData relicRewardToast = new ToastPopUpRelicRewardData();
        relicRewardToast.heading = (TextID)(toastHeading == TextID.NONE ? 2835 : (int)toastHeading); // "HIGH COMMAND AWARD"
        relicRewardToast.relicReward = relicReward;
        relicRewardToast.toastType = TUUIToastPopUp.ToastType.RelicReward;
        relicRewardToast.singleInstance = true;
        EventDispatcher.instance.DispatchEvent(relicRewardToast, true);
    }
    
    /// <summary>
    /// Forwards fractional relic values and the public mission flag to a toast event. It uses the
    /// same default heading rule as OnRelicReward.
    /// </summary>
    [UnityEngine.RPC]
    void OnPartialRelicReward(float relicReward, float endPartialRelics, bool fromPublicMission, TextID toastHeading)
    {
        PartialRelicRewardToast relicRewardToast = new PartialRelicRewardToast();
        relicRewardToast.relicReward = relicReward;
        relicRewardToast.endPartialRelics = endPartialRelics;
        relicRewardToast.fromPublicMission = fromPublicMission;
        relicRewardToast.toastHeading = (TextID)(toastHeading == TextID.NONE ? 2835 : (int)toastHeading); // "HIGH COMMAND AWARD"
        EventDispatcher.instance.DispatchEvent(relicRewardToast, true);
    }
	
	// utility functions
	
	public static bool IsBotBroken(int botid)
	{
		NetworkUserClient userclient = NetworkUserSingleton.instance.OwnerNetworkUser;
		if (userclient != null)
		{
			// The value 100 only changes AdjustedTime and EnergonCost. CurrentTime and TimeIndex,
			// which are tested next, do not depend on it.
			HCurrentRepairJobInfo curjob = HangarManagerClient.GetCurrentRepairJobInfo(userclient, botid, 100);
			if (curjob.CurrentTime > 0 && curjob.TimeIndex == 0) // if there is a time remaining and this is the first time index
			{
				return true;
			}
		}
		return false;
	}

}
