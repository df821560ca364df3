/*
 * Drives the PvE objective bar, where one label, two icons, a slider and a progress label show
 * whichever mining, generator, boss or waves objective was last started. Once the game mode
 * reports it is initialised, it subscribes to start, stop and update messages for each objective
 * and caches the NGUI components those handlers write to. It then shows a boss bar at once if an
 * active boss marker is already in the scene. Start handlers set the shared target and show the
 * default elements, and stop handlers hide them and clear the tracked references. Update polls
 * generator, boss and waves state every frame, while mining changes only when an update message
 * arrives.
 */
using Assets.Scripts.Game.Events.Systems;
using System.Collections.Generic;

using UnityEngine;

public class TUUIScorebar_PvE : MonoBehaviour
{
    public GameObject eqPrefab;

    public GameObject timerObject;

    public GameObject defaultElementsObject;
    public GameObject progressBarObject;
    public GameObject progressLabelObject;
    public GameObject ObjectiveLabelObject;
    public GameObject iconObject;
    public GameObject iconObject2;

    public TweenAlpha[] tweens;

    private UISlider progressBarSliderComponent;
    private UILabel progressLabelComponent;
    private UILabel ObjectiveLabelComponent;
    private UISprite iconSpriteComponent;
    private UISprite iconSpriteComponent2;

    /// <summary>
    /// Denominator shared by the mining, generator and waves objectives; each of their start
    /// handlers overwrites it.
    /// </summary>
    private float target;

    private List<HealthComponent> generatorHealthComponents;
    private HealthComponent bossHealthComponent;

    private List<NPCSpawnSequence> spawnSequenceComponents;
    /// <summary>
    /// Remaining kills shown by the waves bar; it starts equal to target and counts down as kill
    /// counts arrive.
    /// </summary>
    private float wavesProgress;
    /// <summary>
    /// Set once a waves objective has been shown, so repeated start messages are ignored until a
    /// stop message clears it.
    /// </summary>
    private bool wavesSetup;

    /// <summary>
    /// Only the initialised callback is subscribed here; the objective listeners are added later,
    /// in OnGameModeInitialise.
    /// </summary>
    private void OnEnable()
    {
        GameModeManager.OnInitialisedCallback += OnGameModeInitialise;
    }

    private void OnDisable()
    {
        GameModeManager.OnInitialisedCallback -= OnGameModeInitialise;
    }

    private void OnGameModeInitialise()
    {
        // The timer is switched on only for the EnergonQuest HUD type, and nothing in this class
        // switches it off again.
        if (IGameUI.GetGameModeHUDPrefab() == ScorebarPrefabType.EnergonQuest) timerObject.SetActive(true);

        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StartMiningObjectiveMessage> (StartMiningObjective));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StopMiningObjectiveMessage> (StopMiningObjective));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <UpdateMiningObjectiveMessage> (UpdateMiningObjective));

        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StartGeneratorObjectiveMessage> (StartGeneratorObjective));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StopGeneratorObjectiveMessage> (StopGeneratorObjective));

        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StartBossObjectiveMessage> (StartBossObjective));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StopBossObjectiveMessage> (StopBossObjective));

        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StartWavesObjectiveMessage> (StartWavesObjective));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <StopWavesObjectiveMessage> (StopWavesObjective));
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate <UpdateWavesObjectiveMessage> (UpdateWavesObjective));

        // Every objective handler writes to these cached components, so they must be fetched
        // before any objective message is handled.
        progressBarSliderComponent = progressBarObject.GetComponent <UISlider> ();
        progressLabelComponent = progressLabelObject.GetComponent <UILabel> ();
        ObjectiveLabelComponent = ObjectiveLabelObject.GetComponent <UILabel> ();
        iconSpriteComponent = iconObject.GetComponent <UISprite> ();
        iconSpriteComponent2 = iconObject2.GetComponent <UISprite> ();

        // A boss already placed in the scene is picked up here without waiting for a start
        // message. The first marker whose own GameObject is active supplies the health, label text
        // and icon, and the loop stops there.
        ScorebarObjectiveComponent_Boss[] objectiveComponents = (ScorebarObjectiveComponent_Boss[]) FindObjectsOfType (typeof (ScorebarObjectiveComponent_Boss));

        if (objectiveComponents.Length > 0)
        {
            foreach (ScorebarObjectiveComponent_Boss objectiveComponent in objectiveComponents)
            {
                if (objectiveComponent.gameObject.activeSelf)
                {
                    defaultElementsObject.SetActive(true);
                    bossHealthComponent = objectiveComponent.gameObject.GetComponent <HealthComponent> ();
                    ObjectiveLabelComponent.text = TextManager.Text(objectiveComponent.textID);
                    iconSpriteComponent.spriteName = objectiveComponent.icon;
                    iconSpriteComponent.MakePixelPerfect ();
                    iconSpriteComponent2.spriteName = objectiveComponent.icon;
                    iconSpriteComponent2.MakePixelPerfect ();
                    UpdateBossObjective ();
                    break;
                }
            }
        }
    }

    private void StartMiningObjective(StartMiningObjectiveMessage message)
    {
        defaultElementsObject.SetActive(true);

        target = message.target;
        // The mining label is built with the key bound to the energon scan action substituted into
        // it; the other objectives look up plain text.
        ObjectiveLabelComponent.text = LocalizedString.GetKeybindingsDynamicText(message.Objective, InputToAction.ActionIndex.ScanForEnergon, InputToAction.BindingKeySlot.action);
        iconSpriteComponent.spriteName = message.icon;
        iconSpriteComponent.MakePixelPerfect ();
        iconSpriteComponent2.spriteName = message.icon;
        iconSpriteComponent2.MakePixelPerfect ();

        // Resets the bar to 0 and the label to 0% for the new target.
        UpdateMiningObjective (0.0f);
    }

    private void StopMiningObjective(StopMiningObjectiveMessage message)
    {
        defaultElementsObject.SetActive(false);
    }

    private void UpdateMiningObjective(UpdateMiningObjectiveMessage message)
    {
        UpdateMiningObjective (message.current);
    }

    /// <summary>
    /// Mining progress is a fraction of target, and the int cast truncates the percentage. For
    /// example, current 1 of target 3 gives a slider value of about 0.333 and the label 33%.
    /// </summary>
    private void UpdateMiningObjective(float current)
    {
        progressBarSliderComponent.value = current / target;
        progressLabelComponent.text = string.Format("{0}%", (int) (current * 100 / target));
    }

    private void StartGeneratorObjective(StartGeneratorObjectiveMessage message)
    {
        defaultElementsObject.SetActive(true);
        // The list is kept by reference, so Update reads the generators' live health every frame.
        // Target becomes the generator count, which is the label's denominator.
        generatorHealthComponents = message.healthComponents;
        target = generatorHealthComponents.Count;
        ObjectiveLabelComponent.text = TextManager.Text(message.Objective);
        iconSpriteComponent.spriteName = message.icon;
        iconSpriteComponent.MakePixelPerfect ();
        iconSpriteComponent2.spriteName = message.icon;
        iconSpriteComponent2.MakePixelPerfect ();

        UpdateGeneratorObjective ();
    }

    private void StopGeneratorObjective(StopGeneratorObjectiveMessage message)
    {
        generatorHealthComponents = null;
        defaultElementsObject.SetActive(false);
    }

    /// <summary>
    /// The slider shows the combined remaining health of all generators, while the label counts
    /// those below 1 health as destroyed. For example, three generators with max 100 and health
    /// 100, 50 and 0.5 give 150.5 / 300 ≈ 0.50 on the slider and 1 / 3 in the label.
    /// </summary>
    private void UpdateGeneratorObjective()
    {
        float maxHealth = 0.0f;
        float health = 0.0f;
        float destroyedCount = 0.0f;

        foreach (HealthComponent generatorHealthComponent in generatorHealthComponents)
        {
            maxHealth += generatorHealthComponent.m_MaxHealth;
            health += generatorHealthComponent.m_Health;

            if (generatorHealthComponent.m_Health < 1.0f) destroyedCount++;
        }

        progressBarSliderComponent.value = health / maxHealth;
        progressLabelComponent.text = string.Format("{0} / {1}", destroyedCount, target);
    }

    private void StartBossObjective(StartBossObjectiveMessage message)
    {
        defaultElementsObject.SetActive(true);
        bossHealthComponent = message.healthComponent;
        ObjectiveLabelComponent.text = TextManager.Text(message.Objective);
        iconSpriteComponent.spriteName = message.icon;
        iconSpriteComponent.MakePixelPerfect ();
        iconSpriteComponent2.spriteName = message.icon;
        iconSpriteComponent2.MakePixelPerfect ();

        UpdateBossObjective ();
    }

    private void StopBossObjective(StopBossObjectiveMessage message)
    {
        bossHealthComponent = null;
        defaultElementsObject.SetActive(false);
    }

    /// <summary>
    /// Health and shields are added together for both the current and the maximum value. For
    /// example, 120 health plus 30 shields out of 200 plus 50 gives 0.6 and the label 150 / 250.
    /// </summary>
    private void UpdateBossObjective()
    {
        float health = bossHealthComponent.m_Health + bossHealthComponent.m_Shields;

        // A boss with no health or shields left hides the bar. The reference is not cleared, so
        // Update keeps calling this method and the bar stays hidden.
        if (health == 0.0f)
        {
            defaultElementsObject.SetActive(false);
            return;
        }

        float maxHealth = bossHealthComponent.m_MaxHealth + bossHealthComponent.m_MaxShields;

        progressBarSliderComponent.value = health / maxHealth;
        // The "0" format rounds current health to a whole number, while maxHealth uses its default
        // formatting.
        progressLabelComponent.text = string.Format("{0} / {1}", health.ToString("0"), maxHealth);
    }

    private void StartWavesObjective(StartWavesObjectiveMessage message)
    {
        if (wavesSetup) return;

        defaultElementsObject.SetActive(true);
        target = 0.0f;
        spawnSequenceComponents = message.spawnSequenceComponents;

        // Target is the total NPC count across all spawn sequences. For example, sequences of 10
        // and 15 give 25, and the bar starts full at 25 / 25.
        foreach (NPCSpawnSequence spawnSequence in spawnSequenceComponents)
        {
            target += spawnSequence.totalNPCSpawnsInSequence;
        }

        wavesProgress = target;
        ObjectiveLabelComponent.text = TextManager.Text(message.Objective);
        iconSpriteComponent.spriteName = message.icon;
        iconSpriteComponent.MakePixelPerfect ();
        iconSpriteComponent2.spriteName = message.icon;
        iconSpriteComponent2.MakePixelPerfect ();

        UpdateWavesObjective ();

        wavesSetup = true;
    }

    /// <summary>
    /// Clearing wavesSetup lets the next start message set the objective up again.
    /// </summary>
    private void StopWavesObjective(StopWavesObjectiveMessage message)
    {
        spawnSequenceComponents = null;
        defaultElementsObject.SetActive(false);
        wavesSetup = false;
    }

    private void UpdateWavesObjective(UpdateWavesObjectiveMessage message)
    {
        // The kill count is taken as a running total, not a delta. With target 25 and killCount 5
        // the label shows 20 / 25 and the bar 0.8.
        wavesProgress = target - message.killCount;
        UpdateWavesObjective ();
    }

    private void UpdateWavesObjective()
    {
        // The bar drains from 1 toward 0 as kills accumulate.
        float health = wavesProgress / target;

        progressBarSliderComponent.value = health;
        progressLabelComponent.text = string.Format("{0} / {1}", wavesProgress.ToString("0"), target);
    }

    /// <summary>
    /// Polls each tracked objective every frame, and the generator check also needs a non-empty
    /// list. A stopped objective drops out because its stop handler nulls the reference. Mining is
    /// not polled, so it changes only on update messages.
    /// </summary>
    private void Update()
    {
        if (generatorHealthComponents != null && generatorHealthComponents.Count > 0)
        {
            UpdateGeneratorObjective ();
        }

        if (bossHealthComponent != null)
        {
            UpdateBossObjective ();
        }

        if (spawnSequenceComponents != null)
        {
            UpdateWavesObjective ();
        }
    }
}
