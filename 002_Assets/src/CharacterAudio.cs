/*
 * Requests the audio bundles a character needs, adding one AudioRequire component per bundle, and
 * reports their combined loading state. The base Start creates the list of requires. Each subclass
 * Start calls it first and then adds "Bots", the bot's own bundle, and weapon, module, equipment,
 * passive and radio speech bundles, each named by a path prefix. The progress getters average over
 * that list, and PriorityEvaluator is pushed into every require. The client variant keeps its
 * radio speech require so preloading can be switched on later.
 */
using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;

public class CharacterAudioBase : MonoBehaviour {
  protected PlayerInterface m_PlayerInterface;
  private List<AudioRequire> m_AllAudioRequires;

  protected void Start() {
    m_PlayerInterface = GetComponent<PlayerInterface>();
    // The list stays null until Start, which AllAudioHasLoaded relies on to report false before
    // loading has begun. A list already present here means that rule was broken.
    if (m_AllAudioRequires != null) {
      Logger.Error(GameLog.PLAYER, "List wasn't null initially - this will break AllAudioHasLoaded property!", this);
    }
    m_AllAudioRequires = new List<AudioRequire>();
  }

  /// <summary>
  /// Null module data adds nothing, and each audio name becomes a bundle under Modules/.
  /// </summary>
  protected void AddAudioRequiresForModule(ModuleData modData) {
    if (modData != null) {
      foreach (var fmodId in modData.namesForAudio) {
        AddAudioRequire("Modules/" + fmodId);
      }
    }
  }

  /// <summary>
  /// This must run after base Start has created the list. The require takes the current priority
  /// evaluator, and later changes reach it through the PriorityEvaluator setter.
  /// </summary>
  protected AudioRequire AddAudioRequire(string bundleName) {
    var require = gameObject.AddComponent<AudioRequire>();
    require.PriorityEvaluator = priorityEvaluator;
    require.BundleName = bundleName;
    m_AllAudioRequires.Add(require);
    return require;
  }

  #region Progress Getters
  public bool AllAudioHasLoaded {
    get {
      // A disabled component logs an error and reports loaded, so callers do not wait. Before
      // Start it reports false, and with no requires it reports true.
      if (!enabled) {
        Logger.Error(GameLog.PLAYER, "AllAudioHasLoaded called too early - the object has not been enabled", this);
        return true;
      }
      if (m_AllAudioRequires == null) {
        return false;
      }
      foreach (var require in m_AllAudioRequires) {
        if (!require.HasLoaded) {
          return false;
        }
      }
      return true;
    }
  }

  public float AllAudioDownloadProgress {
    get {
      return AllAudioLoadProgress(a => a.DownloadProgress);
    }
  }

  public float AllAudioInstantiateProgress {
    get {
      return AllAudioLoadProgress(a => a.InstantiateProgress);
    }
  }

  public float AllAudioCombinedProgress {
    get {
      return AllAudioLoadProgress(a => a.CombinedProgress);
    }
  }

  /// <summary>
  /// The chosen progress is averaged over all requires, so two at 0.5 and 1.0 give 0.75. A disabled
  /// component or an empty list gives 1, and before Start it gives 0.
  /// </summary>
  private float AllAudioLoadProgress(Func<AudioRequire, float> getter) {
    if (!enabled) {
      Logger.Error(GameLog.PLAYER, "AllAudioLoadProgress called too early - the object has not been enabled", this);
      return 1.0f;
    }
    if (m_AllAudioRequires == null) {
      return 0.0f;
    }
    if (m_AllAudioRequires.Count == 0) {
      return 1.0f;
    }
    var combinedProgress = 0f;
    foreach (var require in m_AllAudioRequires) {
      combinedProgress += getter(require);
    }
    return combinedProgress / m_AllAudioRequires.Count;
  }
  #endregion

  Func<int> priorityEvaluator;
  public Func<int> PriorityEvaluator {
    get { return priorityEvaluator; }
    // The new evaluator is pushed into requires already created, and requires added later take it
    // in AddAudioRequire.
    set {
      priorityEvaluator = value;
      if (m_AllAudioRequires != null) {
        foreach (var require in m_AllAudioRequires) {
          require.PriorityEvaluator = value;
        }
      }
    }
  }
}

public class CharacterAudioClient : CharacterAudioBase {
  private AudioRequire botRadioSpeechRequire;

  protected new void Start() {
    // base.Start must come first, so the list exists before any AddAudioRequire.
    base.Start();

    AddAudioRequire("Bots");
    if (m_PlayerInterface) {
      BotData botData = m_PlayerInterface.GetBotData();

      if (botData) {
        AddAudioRequire("Bots/" + botData.NumericName);

        // Weapon bundles come from each weapon's audio names, and module bundles from its primary
        // and special modules.
        foreach (WeaponData wepData in botData.m_WeaponData) {
          foreach (string fmodId in wepData.m_WeaponNamesForAudio) {
            AddAudioRequire("Weapons/" + fmodId);
          }
          foreach (ModuleData modData in wepData.m_PrimaryModuleData) {
            AddAudioRequiresForModule(modData);
          }
          foreach (ModuleData modData in wepData.m_SpecialModuleData) {
            AddAudioRequiresForModule(modData);
          }
        }

        foreach (EquipmentData equipData in botData.m_EquipmentData) {
          if (equipData == null) {
            Logger.Info(GameLog.PLAYER, "equipmentData was null for bot " + botData.NumericName, this);
          } else {
            AddAudioRequiresForModule(equipData.module);
          }
        }

        if (botData.m_RobotPassiveData != null) {
          AddAudioRequiresForModule(botData.m_RobotPassiveData.module);
        }
        if (botData.m_VehiclePassiveData != null) {
          AddAudioRequiresForModule(botData.m_VehiclePassiveData.module);
        }

        // The reference is kept so EnableBotRadioPreloading can reach the radio speech components.
        botRadioSpeechRequire = AddAudioRequire("Speech/BotRadio/" + botData.NumericName);
      } else {
        // This branch runs when botData is falsy, so its name is not read here.
        Logger.ErrorConcat(GameLog.PLAYER, "Failed to get bot data for bot ", "(unknown)", " from ", m_PlayerInterface);
      }
    }
  }

  public void EnableBotRadioPreloading() {
    // Nothing happens until the radio bundle has loaded, and the call is not retried here, so it
    // must come after loading. The search also includes inactive children.
    if (botRadioSpeechRequire != null && botRadioSpeechRequire.HasLoaded) {
      foreach (var component in botRadioSpeechRequire.LoadedComponents.Values) {
        var audio = component.GetComponentsInChildren<RandomPreloadableAudioComponent>(true);
        foreach (var a in audio) {
          a.EnablePreloadingOfNextSelection();
        }
      }
    }
  }
}

public class CharacterAudioProxy : CharacterAudioBase {
  protected new void Start() {
    base.Start();

    AddAudioRequire("Bots");
    if (m_PlayerInterface) {
      BotData botData = m_PlayerInterface.GetBotData();

      if (botData) {
        AddAudioRequire("Bots/" + botData.NumericName);

        foreach (WeaponData wepData in botData.m_WeaponData) {
          foreach (string fmodId in wepData.m_WeaponNamesForAudio) {
            AddAudioRequire("Weapons/" + fmodId);
          }
          foreach (ModuleData modData in wepData.m_PrimaryModuleData) {
            AddAudioRequiresForModule(modData);
          }
          foreach (ModuleData modData in wepData.m_SpecialModuleData) {
            AddAudioRequiresForModule(modData);
          }
        }

        foreach (EquipmentData equipData in botData.m_EquipmentData) {
          if (equipData == null) {
            Logger.Info(GameLog.PLAYER, "equipmentData was null for bot " + botData.NumericName, this);
          } else {
            AddAudioRequiresForModule(equipData.module);
          }
        }

        if (botData.m_RobotPassiveData != null) {
          AddAudioRequiresForModule(botData.m_RobotPassiveData.module);
        }
        if (botData.m_VehiclePassiveData != null) {
          AddAudioRequiresForModule(botData.m_VehiclePassiveData.module);
        }
        
        // The proxy adds the same bundle but does not keep the reference.
        AddAudioRequire("Speech/BotRadio/" + botData.NumericName);

      } else {
        Logger.ErrorConcat(GameLog.PLAYER, "Failed to get bot data for bot ", "(unknown)", " from ", m_PlayerInterface);
      }
    }
  }
}
