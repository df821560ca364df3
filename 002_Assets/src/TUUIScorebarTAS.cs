/*
 * Runs a scorebar for a mode with flags, generator-shielded domes, per-site buffs and a boss.
 * Start fills the target labels by faction and mirrors the buff and dome widgets horizontally when
 * the owning network user is a Decepticon. It then subscribes to boss start and stop messages,
 * caches the progress components and picks up a boss objective that is already active. Update
 * refreshes scores and the boss bar. It also polls ObjectiveManager each frame for boss HUD
 * visibility, buff timers, dome colors and flag counts. The red energon label is driven by an
 * objective listener registered in OnEnable and removed in OnDisable.
 */
using Assets.Scripts.Game.Events.Systems;
using talneria;
using WelreLia;
using UnityEngine;

public class TUUIScorebarTAS : MonoBehaviour
{
	[HideInInspector]
	public UILabel autobotScoreLabelComponent;
	[HideInInspector]
	public UILabel decepticonScoreLabelComponent;

	public UILabel leftTargetLabel;
	public UILabel rightTargetLabel;

	/// <summary>
	/// Shown or hidden every frame by BossRange.
	/// </summary>
	public GameObject defaultElementsObject;
	public GameObject progressBarObject;
	public GameObject progressLabelObject;
	public GameObject ObjectiveLabelObject;
	public GameObject iconObject;

	/// <summary>
	/// Buff icons per site and team, with the matching timer labels below. Only one team's icon per
	/// site is active at a time.
	/// </summary>
	public GameObject BuffAutobotA;
	public GameObject BuffAutobotB;
	public GameObject BuffAutobotC;
	public GameObject BuffDecepticonA;
	public GameObject BuffDecepticonB;
	public GameObject BuffDecepticonC;
	public UILabel AB_Timer_BuffA;
	public UILabel AB_Timer_BuffB;
	public UILabel AB_Timer_BuffC;
	public UILabel DE_Timer_BuffA;
	public UILabel DE_Timer_BuffB;
	public UILabel DE_Timer_BuffC;

	/// <summary>
	/// Dome sprites tinted by generator damage in DomeShieldStatus and mirrored in Start along with
	/// the buff icons.
	/// </summary>
	public UISprite FlagDomeStatusAutobotA;
	public UISprite FlagDomeStatusAutobotB;
	public UISprite FlagDomeStatusAutobotC;
	public UISprite FlagDomeStatusDecepticonA;
	public UISprite FlagDomeStatusDecepticonB;
	public UISprite FlagDomeStatusDecepticonC;

	/// <summary>
	/// Flag icons switched on in order A, B, C to count a team's score from 0 to 3.
	/// </summary>
	public GameObject FlagStatusAutobotA;
	public GameObject FlagStatusAutobotB;
	public GameObject FlagStatusAutobotC;
	public GameObject FlagStatusDecepticonA;
	public GameObject FlagStatusDecepticonB;
	public GameObject FlagStatusDecepticonC;

	/// <summary>
	/// BotColor and ConColor mark a generator at 750 or above; the Damage colors cover the lower
	/// bands.
	/// </summary>
	public Color BotColor;
	public Color ConColor;
	public Color Damage01Color;
	public Color Damage02Color;
	public Color Damage03Color;
	public Color Damage04Color;

	private UISlider progressBarSliderComponent;
	private UILabel progressLabelComponent;
	private UILabel ObjectiveLabelComponent;
	private UISprite iconSpriteComponent;

	private float target;
	/// <summary>
	/// Set by the startup scan or StartBossObjective and cleared by StopBossObjective. While it is
	/// non-null, Update refreshes the boss bar every frame.
	/// </summary>
	private HealthComponent bossHealthComponent;

	public UILabel RedEnergon;

	/// <summary>
	/// Objective uids passed to ObjectiveManager; their current values drive the HUD. The red
	/// energon uid is only used when UidUtils reports it valid.
	/// </summary>
	[Objective]
	public int RedEnergonObjective = 0;
	[Objective]
	public int BossRangeShowHUD;
	[Objective]
	public int BOT_Generator01_Damage;
	[Objective]
	public int BOT_Generator02_Damage;
	[Objective]
	public int BOT_Generator03_Damage;
	[Objective]
	public int CON_Generator01_Damage;
	[Objective]
	public int CON_Generator02_Damage;
	[Objective]
	public int CON_Generator03_Damage;

	[Objective]
	public int Buff_A_AutobotObjective;
	[Objective]
	public int Buff_A_DecepticonObjective;
	[Objective]
	public int Buff_B_AutobotObjective;
	[Objective]
	public int Buff_B_DecepticonObjective;
	[Objective]
	public int Buff_C_AutobotObjective;
	[Objective]
	public int Buff_C_DecepticonObjective;

	/// <summary>
	/// Stays false when there is no network user singleton or no owner. It becomes true only when
	/// the owner's faction is Decepticon.
	/// </summary>
	bool swap;

	private void Start()
	{
		int autobotScoreTarget = IGameUI.GetAutobotScoreTarget();
		int decepticonScoreTarget = IGameUI.GetDecepticonScoreTarget();
		Faction localPlayerFaction = IGameUI.GetFactionClient();

		if (localPlayerFaction == Faction.AUTOBOT)
		{
			leftTargetLabel.text = string.Format("/{0}", autobotScoreTarget);
			rightTargetLabel.text = string.Format("/{0}", decepticonScoreTarget);
		}
		else
		{
			leftTargetLabel.text = string.Format("/{0}", decepticonScoreTarget);
			rightTargetLabel.text = string.Format("/{0}", autobotScoreTarget);
		}

		// Mirroring uses the network user's faction, while the target labels above use
		// IGameUI.GetFactionClient.
		if (RegistrySingleton<NetworkUserSingleton>.instance && RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
		{
			Faction faction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true);
			if (faction == Faction.DECEPTICON)
			{
				swap = true;
			}
			else
			{
				swap = false;
			}
		}

		// Negates the world x position of each widget that is present, mirroring it across x = 0.
		// For example, x = 0.4 becomes -0.4. Missing widgets are skipped, and this runs only once
		// in Start.
		if (BuffAutobotA)
		{
			Vector3 transformPosition = BuffAutobotA.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			BuffAutobotA.transform.position = transformPosition;
		}
		if (BuffDecepticonA)
		{
			Vector3 transformPosition = BuffDecepticonA.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			BuffDecepticonA.transform.position = transformPosition;
		}

		if (BuffAutobotB)
		{
			Vector3 transformPosition = BuffAutobotB.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			BuffAutobotB.transform.position = transformPosition;
		}
		if (BuffDecepticonB)
		{
			Vector3 transformPosition = BuffDecepticonB.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			BuffDecepticonB.transform.position = transformPosition;
		}

		if (BuffAutobotC)
		{
			Vector3 transformPosition = BuffAutobotC.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			BuffAutobotC.transform.position = transformPosition;
		}
		if (BuffDecepticonC)
		{
			Vector3 transformPosition = BuffDecepticonC.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			BuffDecepticonC.transform.position = transformPosition;
		}

		if (FlagDomeStatusAutobotA)
		{
			Vector3 transformPosition = FlagDomeStatusAutobotA.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			FlagDomeStatusAutobotA.transform.position = transformPosition;
		}

		if (FlagDomeStatusAutobotB)
		{
			Vector3 transformPosition = FlagDomeStatusAutobotB.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			FlagDomeStatusAutobotB.transform.position = transformPosition;
		}

		if (FlagDomeStatusAutobotC)
		{
			Vector3 transformPosition = FlagDomeStatusAutobotC.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			FlagDomeStatusAutobotC.transform.position = transformPosition;
		}

		if (FlagDomeStatusDecepticonA)
		{
			Vector3 transformPosition = FlagDomeStatusDecepticonA.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			FlagDomeStatusDecepticonA.transform.position = transformPosition;
		}

		if (FlagDomeStatusDecepticonB)
		{
			Vector3 transformPosition = FlagDomeStatusDecepticonB.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			FlagDomeStatusDecepticonB.transform.position = transformPosition;
		}

		if (FlagDomeStatusDecepticonC)
		{
			Vector3 transformPosition = FlagDomeStatusDecepticonC.transform.position;
			if (swap)
				transformPosition.x = -transformPosition.x;
			FlagDomeStatusDecepticonC.transform.position = transformPosition;
		}

		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<StartBossObjectiveMessage>(StartBossObjective));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<GameAlertStopBossObjective_TAS>(StopBossObjective));

		// The boss scan below and later boss messages call UpdateBossObjective, which writes into
		// these components.
		progressBarSliderComponent = progressBarObject.GetComponent<UISlider>();
		progressLabelComponent = progressLabelObject.GetComponent<UILabel>();
		ObjectiveLabelComponent = ObjectiveLabelObject.GetComponent<UILabel>();
		iconSpriteComponent = iconObject.GetComponent<UISprite>();

		// Only the first boss objective whose own GameObject is active is used; break stops the
		// search there.
		ScorebarObjectiveComponent_TASBoss[] bossObjectives = (ScorebarObjectiveComponent_TASBoss[])ScorebarObjectiveComponent_TASBoss.FindObjectsOfType(typeof(ScorebarObjectiveComponent_TASBoss));
		if (bossObjectives.Length > 0)
		{
			foreach (ScorebarObjectiveComponent_TASBoss bossObjective in bossObjectives)
			{
				if (bossObjective.gameObject.activeSelf)
				{
					bossHealthComponent = bossObjective.gameObject.GetComponent<HealthComponent>();
					ObjectiveLabelComponent.text = TextManager.Text(bossObjective.textID);
					iconSpriteComponent.spriteName = bossObjective.icon;
					iconSpriteComponent.MakePixelPerfect();
					UpdateBossObjective();
					break;
				}
			}
		}
	}

	private void Update()
	{
		// Unity null checks. Until both score labels are assigned, the boss bar, buffs, domes and
		// flags are not refreshed either.
		if (!autobotScoreLabelComponent || !decepticonScoreLabelComponent)
		{
			return;
		}
		autobotScoreLabelComponent.text = IGameUI.GetAutobotScore().ToString();
		decepticonScoreLabelComponent.text = IGameUI.GetDecepticonScore().ToString();

		if (bossHealthComponent != null)
		{
			UpdateBossObjective();
		}

		BossRange();
		BuffStatus();
		DomeShieldStatus();
		FlagStatus();
	}

	/// <summary>
	/// Shows the default elements while the objective value is 1 or more and hides them otherwise.
	/// </summary>
	private void BossRange()
	{
		int Boss = ObjectiveManager.GetObjective(BossRangeShowHUD);
		// c_Hud starts false on every call, so only the objective value decides the branch.
		bool c_Hud = false;

		if (Boss >= 1 && c_Hud == false)
		{
			defaultElementsObject.SetActive(true);
			c_Hud = true;
		}
		else
		{
			defaultElementsObject.SetActive(false);
			c_Hud = false;
		}
	}

	/// <summary>
	/// Flags fill in order: a score of 2 shows A and B and hides C. Scores outside 0 to 3 leave the
	/// previous flags as they were.
	/// </summary>
	private void FlagStatus()
	{
		int autobotScore = IGameUI.GetAutobotScore();
		int decepticonScore = IGameUI.GetDecepticonScore();

		if (autobotScore == 0)
		{
			FlagStatusAutobotA.SetActive(false);
			FlagStatusAutobotB.SetActive(false);
			FlagStatusAutobotC.SetActive(false);
		}
		else if (autobotScore == 1)
		{
			FlagStatusAutobotA.SetActive(true);
			FlagStatusAutobotB.SetActive(false);
			FlagStatusAutobotC.SetActive(false);
		}
		else if (autobotScore == 2)
		{
			FlagStatusAutobotA.SetActive(true);
			FlagStatusAutobotB.SetActive(true);
			FlagStatusAutobotC.SetActive(false);
		}
		else if (autobotScore == 3)
		{
			FlagStatusAutobotA.SetActive(true);
			FlagStatusAutobotB.SetActive(true);
			FlagStatusAutobotC.SetActive(true);
		}

		if (decepticonScore == 0)
		{
			FlagStatusDecepticonA.SetActive(false);
			FlagStatusDecepticonB.SetActive(false);
			FlagStatusDecepticonC.SetActive(false);
		}
		else if (decepticonScore == 1)
		{
			FlagStatusDecepticonA.SetActive(true);
			FlagStatusDecepticonB.SetActive(false);
			FlagStatusDecepticonC.SetActive(false);
		}
		else if (decepticonScore == 2)
		{
			FlagStatusDecepticonA.SetActive(true);
			FlagStatusDecepticonB.SetActive(true);
			FlagStatusDecepticonC.SetActive(false);
		}
		else if (decepticonScore == 3)
		{
			FlagStatusDecepticonA.SetActive(true);
			FlagStatusDecepticonB.SetActive(true);
			FlagStatusDecepticonC.SetActive(true);
		}
	}

	/// <summary>
	/// Each generator value picks a band. At 750 or above the dome takes its team color, from 500
	/// to 749 Damage02Color, from 1 to 499 Damage03Color, and at 0 Damage04Color. For example, 620
	/// gives Damage02Color. A negative value leaves the color unchanged.
	/// </summary>
	private void DomeShieldStatus()
	{
		int BotGenerator01Damage = ObjectiveManager.GetObjective(BOT_Generator01_Damage);
		int BotGenerator02Damage = ObjectiveManager.GetObjective(BOT_Generator02_Damage);
		int BotGenerator03Damage = ObjectiveManager.GetObjective(BOT_Generator03_Damage);

		int ConGenerator01Damage = ObjectiveManager.GetObjective(CON_Generator01_Damage);
		int ConGenerator02Damage = ObjectiveManager.GetObjective(CON_Generator02_Damage);
		int ConGenerator03Damage = ObjectiveManager.GetObjective(CON_Generator03_Damage);

		if (BotGenerator01Damage >= 750)
		{
			FlagDomeStatusAutobotA.color = BotColor;
		}
		else if (BotGenerator01Damage >= 500)
		{
			FlagDomeStatusAutobotA.color = Damage02Color;
		}
		else if (BotGenerator01Damage >= 1)
		{
			FlagDomeStatusAutobotA.color = Damage03Color;
		}
		else if (BotGenerator01Damage == 0)
		{
			FlagDomeStatusAutobotA.color = Damage04Color;
		}

		if (BotGenerator02Damage >= 750)
		{
			FlagDomeStatusAutobotB.color = BotColor;
		}
		else if (BotGenerator02Damage >= 500)
		{
			FlagDomeStatusAutobotB.color = Damage02Color;
		}
		else if (BotGenerator02Damage >= 1)
		{
			FlagDomeStatusAutobotB.color = Damage03Color;
		}
		else if (BotGenerator02Damage == 0)
		{
			FlagDomeStatusAutobotB.color = Damage04Color;
		}

		if (BotGenerator03Damage >= 750)
		{
			FlagDomeStatusAutobotC.color = BotColor;
		}
		else if (BotGenerator03Damage >= 500)
		{
			FlagDomeStatusAutobotC.color = Damage02Color;
		}
		else if (BotGenerator03Damage >= 1)
		{
			FlagDomeStatusAutobotC.color = Damage03Color;
		}
		else if (BotGenerator03Damage == 0)
		{
			FlagDomeStatusAutobotC.color = Damage04Color;
		}

		if (ConGenerator01Damage >= 750)
		{
			FlagDomeStatusDecepticonA.color = ConColor;
		}
		else if (ConGenerator01Damage >= 500)
		{
			FlagDomeStatusDecepticonA.color = Damage02Color;
		}
		else if (ConGenerator01Damage >= 1)
		{
			FlagDomeStatusDecepticonA.color = Damage03Color;
		}
		else if (ConGenerator01Damage == 0)
		{
			FlagDomeStatusDecepticonA.color = Damage04Color;
		}

		if (ConGenerator02Damage >= 750)
		{
			FlagDomeStatusDecepticonB.color = ConColor;
		}
		else if (ConGenerator02Damage >= 500)
		{
			FlagDomeStatusDecepticonB.color = Damage02Color;
		}
		else if (ConGenerator02Damage >= 1)
		{
			FlagDomeStatusDecepticonB.color = Damage03Color;
		}
		else if (ConGenerator02Damage == 0)
		{
			FlagDomeStatusDecepticonB.color = Damage04Color;
		}

		if (ConGenerator03Damage >= 750)
		{
			FlagDomeStatusDecepticonC.color = ConColor;
		}
		else if (ConGenerator03Damage >= 500)
		{
			FlagDomeStatusDecepticonC.color = Damage02Color;
		}
		else if (ConGenerator03Damage >= 1)
		{
			FlagDomeStatusDecepticonC.color = Damage03Color;
		}
		else if (ConGenerator03Damage == 0)
		{
			FlagDomeStatusDecepticonC.color = Damage04Color;
		}
	}

	/// <summary>
	/// For each site the Autobot buff wins when both values are 1 or more. The winning value is
	/// written as that team's timer text. For example, Autobot 0 and Decepticon 12 show only the
	/// Decepticon icon with "12". Both at 0 or below hide both icons.
	/// </summary>
	private void BuffStatus()
	{
		int BuffAutobotAOBJ = ObjectiveManager.GetObjective(Buff_A_AutobotObjective);
		int BuffDecepticonAOBJ = ObjectiveManager.GetObjective(Buff_A_DecepticonObjective);
		int BuffAutobotBOBJ = ObjectiveManager.GetObjective(Buff_B_AutobotObjective);
		int BuffDecepticonBOBJ = ObjectiveManager.GetObjective(Buff_B_DecepticonObjective);
		int BuffAutobotCOBJ = ObjectiveManager.GetObjective(Buff_C_AutobotObjective);
		int BuffDecepticonCOBJ = ObjectiveManager.GetObjective(Buff_C_DecepticonObjective);

		if (BuffAutobotAOBJ >= 1)
		{
			BuffAutobotA.SetActive(true);
			BuffDecepticonA.SetActive(false);
			AB_Timer_BuffA.text = BuffAutobotAOBJ.ToString();
		}
		else if (BuffDecepticonAOBJ >= 1)
		{
			BuffDecepticonA.SetActive(true);
			BuffAutobotA.SetActive(false);
			DE_Timer_BuffA.text = BuffDecepticonAOBJ.ToString();
		}
		else
		{
			BuffAutobotA.SetActive(false);
			BuffDecepticonA.SetActive(false);
		}

		if (BuffAutobotBOBJ >= 1)
		{
			BuffAutobotB.SetActive(true);
			BuffDecepticonB.SetActive(false);
			AB_Timer_BuffB.text = BuffAutobotBOBJ.ToString();
		}
		else if (BuffDecepticonBOBJ >= 1)
		{
			BuffDecepticonB.SetActive(true);
			BuffAutobotB.SetActive(false);
			DE_Timer_BuffB.text = BuffDecepticonBOBJ.ToString();
		}
		else
		{
			BuffAutobotB.SetActive(false);
			BuffDecepticonB.SetActive(false);
		}

		if (BuffAutobotCOBJ >= 1)
		{
			BuffAutobotC.SetActive(true);
			BuffDecepticonC.SetActive(false);
			AB_Timer_BuffC.text = BuffAutobotCOBJ.ToString();
		}
		else if (BuffDecepticonCOBJ >= 1)
		{
			BuffDecepticonC.SetActive(true);
			BuffAutobotC.SetActive(false);
			DE_Timer_BuffC.text = BuffDecepticonCOBJ.ToString();
		}
		else
		{
			BuffAutobotC.SetActive(false);
			BuffDecepticonC.SetActive(false);
		}
	}

	/// <summary>
	/// Paired with OnDisable so the listener exists only while the component is enabled. The direct
	/// call fills the label with the current value without waiting for a callback.
	/// </summary>
	private void OnEnable()
	{
		if (UidUtils.IsUidValid(RedEnergonObjective))
		{
			ObjectiveManager.RegisterListener(RedEnergonObjective, OnRedEnergonUpdate);
			OnRedEnergonUpdate(RedEnergonObjective, ObjectiveManager.GetObjective(RedEnergonObjective));
		}
	}

	private void OnRedEnergonUpdate(int objectiveUid, int newValue)
	{
		// Ignores callbacks for any other objective uid.
		if (objectiveUid == RedEnergonObjective)
		{
			RedEnergon.text = string.Format("{0}", newValue);
		}
	}

	private void OnDisable()
	{
		if (UidUtils.IsUidValid(RedEnergonObjective))
		{
			// Removes the same uid and handler that OnEnable registered.
			ObjectiveManager.DeRegisterListener(RedEnergonObjective, OnRedEnergonUpdate);
		}
	}

	private void StartBossObjective(StartBossObjectiveMessage gameAlert)
	{
		// Replaces any boss found by the startup scan, so the newest message wins.
		bossHealthComponent = gameAlert.healthComponent;
		ObjectiveLabelComponent.text = TextManager.Text(gameAlert.Objective);
		iconSpriteComponent.spriteName = gameAlert.icon;
		iconSpriteComponent.MakePixelPerfect();
		UpdateBossObjective();
	}

	private void StopBossObjective(GameAlertStopBossObjective_TAS gameAlert)
	{
		// Clearing the boss stops Update from refreshing the bar; the bar and label keep their
		// last values.
		bossHealthComponent = null;
	}

	/// <summary>
	/// Health and shields are summed on both sides. For example, 300 health plus 200 shields over
	/// 1000 plus 500 gives a bar value of about 0.333 and the label "500 / 1500". The boss
	/// component must be set before this is called.
	/// </summary>
	private void UpdateBossObjective()
	{
		float health = bossHealthComponent.m_Health + bossHealthComponent.m_Shields;
		float maxHealth = bossHealthComponent.m_MaxHealth + bossHealthComponent.m_MaxShields;

		progressBarSliderComponent.value = health / maxHealth;
		progressLabelComponent.text = string.Format("{0} / {1}", health.ToString("0"), maxHealth);
	}
}
