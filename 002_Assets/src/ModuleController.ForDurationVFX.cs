/*
 * Creates and tracks visual effects that last as long as a module effect on this controller.
 * CreateForDurationVFX picks a build path from the effect's VFX behaviour: beam through SetupBeam,
 * oriented through SetupOrient, or played through PlayVFX. It runs that path for the bot, the left
 * weapon and the right weapon as the apply-to setting asks, and records each effect it gets in
 * m_ForDurationVFXList through AddForDurationVFX. AddRadiusVFX picks one of four radius prefabs by
 * how the local client relates to the effect, then scales, parents and records it as a radius
 * entry, and UpdateRadiusVFXRotation turns such entries toward the current aim. Entries are
 * matched by the ModuleEffectState reference: RemoveForDurationVFX stops and drops them, and
 * DoesForDurationVFXAlreadyExist finds non-radius ones and refreshes their severity.
 */
using Logging;
using System;
using UnityEngine;
using Logger = Logging.Logger;
using NetworkView = uLink.NetworkView;

public partial class ModuleController : MonoBehaviour {

  /// <summary>
  /// Resolves two objects: the one the effect plays from, chosen by m_Affector, and the anchor,
  /// chosen by the VFX category's m_Anchor. It plays the prefab on the first and registers the
  /// result with the anchor through AddToOrientList. It returns null if the prefab is null, if
  /// either object can't be resolved, or if the play fails, so callers must check the result before
  /// recording it.
  /// </summary>
  VisualEffect SetupOrient(ModuleEffectState ces, ModuleController.PlayedOn playedOn = ModuleController.PlayedOn.Bot) {
    GameObject prefab = ces.m_Effect.m_VFXCategoryData.m_Prefab;
    string _attachPoint = ces.m_Effect.m_VFXCategoryData.m_AttachPoint;
    if (prefab != null) {
      GameObject from = null;
      GameObject GameObject = null;

      //from
      switch (ces.m_Effect.m_Affector) {
        case ModuleEffect.Affector.User:
          from = ces.m_User;
          break;
        case ModuleEffect.Affector.Source:
          from = ces.m_Source;
          break;
        case ModuleEffect.Affector.Target:
          // m_Target and m_Attacker are this controller's own fields, while User, Source and Area
          // come from the effect state. A missing one logs and aborts before anything is played.
          if (m_Target == null) {
            Logger.Error(GameLog.MODULES, "ModuleController SetupOrient Affector is Target but User has no target.");
            return null;
          }
          from = m_Target;
          break;
        case ModuleEffect.Affector.Attacker:
          if (m_Attacker == null) {
            Logger.Error(GameLog.MODULES, "ModuleController SetupOrient Affector is Attacker but User has no Attacker.");
            return null;
          }
          from = m_Attacker;
          break;
        case ModuleEffect.Affector.Area:
          if (ces.m_Area == null) {
            Logger.Error(GameLog.MODULES, "ModuleController SetupOrient Affector is Area but EffectState has no Area.");
            return null;
          }
          from = ces.m_Area;
          break;
        // An unknown affector only logs here and leaves from null, so the null check after
        // GetGameObjectToUse ends the setup.
        default:
          Logger.Error(GameLog.MODULES, "ModuleController SetupOrient Affector is invalid: " + ces.m_Effect.m_Affector);
          break;
      }

      // The affector object is passed through GetGameObjectToUse together with playedOn. A null
      // result returns null without logging an error.
      from = GetGameObjectToUse(from, playedOn);

      if (from == null) {
        return null;
      }

      //Anchor
      switch (ces.m_Effect.m_VFXCategoryData.m_Anchor) {
        case ModuleEffect.Affector.User:
          GameObject = ces.m_User;
          break;
        case ModuleEffect.Affector.Source:
          GameObject = ces.m_Source;
          break;
        case ModuleEffect.Affector.Target:
          if (m_Target == null) {
            Logger.Error(GameLog.MODULES, "ModuleController SetupOrient VFX Anchor is Target but User has no target.");
            return null;
          }
          GameObject = m_Target;
          break;
        case ModuleEffect.Affector.Attacker:
          if (m_Attacker == null) {
            Logger.Error(GameLog.MODULES, "ModuleController SetupOrient VFX Anchor is Attacker but User has no Attacker.");
            return null;
          }
          GameObject = m_Attacker;
          break;
        case ModuleEffect.Affector.Area:
          if (ces.m_Area == null) {
            Logger.Error(GameLog.MODULES, "ModuleController SetupOrient VFX Anchor is Area but EffectState has no Area.");
            return null;
          }
          GameObject = ces.m_Area;
          break;
        default:
          Logger.Error(GameLog.MODULES, "ModuleController SetupOrient VFX Anchor is invalid: " + ces.m_Effect.m_Affector);
          break;
      }

      // Only the anchor can still be null at this point, which happens through the default case of
      // the switch above.
      if (from == null || GameObject == null) {
        Logger.Error(GameLog.MODULES, "ModuleController SetupOrient from or to is null, so can't create vfx");
        return null;
      }
      if (DebugDetailed()) {
        if (NetworkView.Get(gameObject) != null) {
          Logger.Info(GameLog.MODULES, "ModuleControllerClient SetupOrient: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
        } else {

          Logger.Info(GameLog.MODULES, "ModuleControllerClient SetupOrient: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
        }
        // The blank-to-empty normalisation only feeds the log line. Play still receives the
        // unmodified _attachPoint.
        string attachPointName = _attachPoint;
        if (attachPointName.IsNullOrWhiteSpace()) {
          attachPointName = string.Empty;
        }
        Logger.Info(GameLog.MODULES, "prefab: " + prefab.ToString() + " _attachPoint: " + attachPointName + " playedOn: " + playedOn.ToString());
      }
      // The effect is attached to the from object at the attach point, with the effect state's
      // source passed as the last argument.
      VisualEffect result = VisualEffect.Play(prefab, from, _attachPoint, ces.m_Source);
      // Unity's boolean conversion is false for a null or destroyed object, so a failed play falls
      // through to the final return null.
      if (result) {
        if (DebugDetailed()) {
          Logger.Info(GameLog.MODULES, "result vfx: " + result.ToString());
        }
        AddToOrientList(ces, result, GameObject);
        // For severity-driven effects, the effect's timeline range is overridden with the state's
        // current severity. DoesForDurationVFXAlreadyExist repeats this call when the same state
        // is seen again.
        if (ces.m_Effect.m_VFXCategoryData.m_UseSeverityToModifyTimeline) {
          result.OverrideRange(ces.m_Severity);
        }
        return result;
      }
    } else {
      // A null prefab is only reported once the module's client assets are loaded. While they are
      // still loading, the null return is silent.
      if (ModuleManager.GetModule(ces.m_ModuleGuid).AssetsAreLoaded(AssetGroups.Client)) {
        Logger.Error(GameLog.MODULES, "ModuleControllerClient SetupOrient type is: " + ces.m_Effect.m_VFXCategoryData.m_Type + " and m_Prefab was null, this won't work.  Module: " + ces.m_ModuleGuid.ToString("X") + " is: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid);
      }
    }
    return null;
  }

  /// <summary>
  /// Spawns at most one radius effect for the state and records it with radiusVFX set, so
  /// RemoveForDurationVFX(ces, true) can remove it apart from the ordinary effects.
  /// </summary>
  void AddRadiusVFX(ModuleEffectState ces) {
    // With no radius prefab configured at all there is nothing to show, and no entry is recorded.
    if (ces.m_Effect.m_SourceRadiusVFXPrefab == null && ces.m_Effect.m_AllyRadiusVFXPrefab == null && ces.m_Effect.m_EnemyRadiusVFXPrefab == null && ces.m_Effect.m_UserRadiusVFXPrefab == null) {
      return;
    }
    if (DebugDetailed()) {
      if (NetworkView.Get(gameObject) != null) {
        Logger.Info(GameLog.MODULES, "ModuleControllerClient AddRadiusVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      } else {

        Logger.Info(GameLog.MODULES, "ModuleControllerClient AddRadiusVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      }

      Logger.Info(GameLog.MODULES, "m_SourceRadiusVFXPrefab: " + ces.m_Effect.m_SourceRadiusVFXPrefab + " m_UserRadiusVFXPrefab: " + ces.m_Effect.m_UserRadiusVFXPrefab + " m_AllyRadiusVFXPrefab: " + ces.m_Effect.m_AllyRadiusVFXPrefab + " m_EnemyRadiusVFXPrefab: " + ces.m_Effect.m_EnemyRadiusVFXPrefab + " m_Affector: " + ces.m_Effect.m_Affector);
    }
    GameObject prefab = null;
    bool visible = true;

    // The local client's ModuleController and faction are looked up lazily and cached in fields.
    // Until the controller is found, the lookup repeats on every call.
    if (m_ClientModuleController == null) {
      NetworkUserSingleton networkUserSingleton = null;
      // An InvalidOperationException from the registry is swallowed, so a missing singleton just
      // leaves both cached values as they were.
      try {
        networkUserSingleton = RegistrySingleton<NetworkUserSingleton>.instance;
      } catch (InvalidOperationException) {
      }
      if (networkUserSingleton) {
        NetworkUserClient networkUser = networkUserSingleton.OwnerNetworkUser;
        if (networkUser) {
          NetworkUserClientState netUserClntState = networkUser.GetComponentInChildren<NetworkUserClientState>();
          if (netUserClntState) {
            // m_Faction is only assigned when a NetworkUserClientState child exists; otherwise it
            // keeps its previous value for the ally test below.
            m_Faction = netUserClntState.Character.faction;
          }
          m_ClientModuleController = networkUser.GetComponentInChildren<ModuleController>();
        }
      }
    }
    // source is true when the local client's controller is the effect's source controller. When
    // neither controller is set, the comparison also holds.
    bool source = false;
    //If the source is the player using the ability/item that spawned it, use source radius.
    if (m_ClientModuleController == ces.m_SourceModuleController) {
      source = true;
    } else if (m_IsArea && ces.m_SourceModuleController == m_ClientModuleController) {
      source = true;
    }
    bool user = false;
    // user is only considered when a user prefab exists.
    if (ces.m_Effect.m_UserRadiusVFXPrefab != null) {
      if (m_ClientModuleController == ces.m_UserModuleController) {
        user = true;
      } else if (m_IsArea && ces.m_UserModuleController == m_ClientModuleController) {
        user = true;
      }
    }
    // Priority is source, then user, then ally, then enemy. The first role that matches decides
    // the outcome even if its prefab is null. For example, an ally with only an enemy prefab
    // configured returns here with nothing spawned.
    if (source) {
      if (ces.m_Effect.m_SourceRadiusVFXPrefab == null) {
        return;
      }
      prefab = ces.m_Effect.m_SourceRadiusVFXPrefab;
    } else if (user) {
      if (ces.m_Effect.m_UserRadiusVFXPrefab == null) {
        return;
      }
      prefab = ces.m_Effect.m_UserRadiusVFXPrefab;
    } else if (FactionProvider.GetFaction(ces.m_Source, true) == m_Faction) {
      if (ces.m_Effect.m_AllyRadiusVFXPrefab == null) {
        return;
      }
      prefab = ces.m_Effect.m_AllyRadiusVFXPrefab;
    } else {
      if (ces.m_Effect.m_EnemyRadiusVFXPrefab == null) {
        return;
      }
      // An enemy radius is hidden when this controller's player proxy is cloaked. The local
      // client's effects can undo this if they contain the override tag for this source.
      if (m_PlayerControlProxy && m_PlayerControlProxy.IsCloaked()) {
        visible = false;
      }
      if (m_ClientModuleController && !ces.m_Effect.m_VFXCategoryData.m_VisiblityOverrideTag.IsNullOrWhiteSpace() && m_ClientModuleController.IsTagPresentInEffects(ces.m_Effect.m_VFXCategoryData.m_VisiblityOverrideTag, ces.m_Source)) {
        visible = true;
      }
      prefab = ces.m_Effect.m_EnemyRadiusVFXPrefab;
    }

    if (prefab != null) {
      GameObject goToUse = null;
      ModuleController moduleController = null;
      //goToUse
      switch (ces.m_Effect.m_Affector) {
        case ModuleEffect.Affector.Area:
          goToUse = ces.m_Area;
          moduleController = ces.m_SourceModuleController;
          break;
        case ModuleEffect.Affector.Attacker:
          goToUse = m_Attacker;
          moduleController = m_AttackerModuleController;
          break;
        case ModuleEffect.Affector.Source:
          goToUse = ces.m_Source;
          moduleController = ces.m_SourceModuleController;
          break;
        case ModuleEffect.Affector.Target:
          goToUse = m_Target;
          moduleController = m_TargetModuleController;
          break;
        case ModuleEffect.Affector.User:
          goToUse = ces.m_User;
          moduleController = ces.m_UserModuleController;
          break;
      }

      if (goToUse == null) {
        return;
      }

      // The aim-adjust rotation is applied to forward and flattened to the horizontal plane. Only
      // its yaw replaces the object's yaw; the object's pitch and roll are kept. With no
      // controller, the object's own rotation is used unchanged.
      Quaternion goToUseRotation = goToUse.transform.rotation;
      if (moduleController != null) {
        Vector3 averageAimVector = moduleController.GetAimAdjust() * Vector3.forward;
        averageAimVector.y = 0;
        Vector3 euler = goToUseRotation.eulerAngles;
        euler.y = averageAimVector.normalized.AlignToDir().eulerAngles.y;
        goToUseRotation = Quaternion.Euler(euler);
      }

      VisualEffect result = VisualEffect.Play(prefab, goToUse.transform.position, goToUseRotation, 0, null, ces.m_Source);
      if (result) {
        // The prefab's scale is multiplied by the radius. For example, a radius of 5 turns a
        // (1,1,1) scale into (5,5,5).
        result.transform.localScale *= ces.m_Effect.m_RadiusForVFX;
        // Assigning transform.parent keeps the world position, so the effect stays where it
        // spawned and then follows goToUse.
        result.transform.parent = goToUse.transform;

        VFX_ArcScaleControl arcScaleControl = result.GetComponentInChildren<VFX_ArcScaleControl>();
        if (arcScaleControl) {
          // A cone-shaped effect gets half of the cone angle as its half-arc; for example, 90
          // becomes 45. Its outer length is the area's height or range, and RecalculateArc applies
          // both values.
          arcScaleControl.halfArcAngle = ces.m_Effect.m_AreaCategoryData.m_ConeAngle * .5f;
          arcScaleControl.outerLength = ces.m_Effect.m_AreaCategoryData.m_HeightOrRange;
          arcScaleControl.RecalculateArc();
        }
        // The entry keeps the arc control, which is what lets UpdateRadiusVFXRotation re-aim it
        // later.
        AddForDurationVFX(ces, result, ModuleController.PlayedOn.Bot, visible, true, arcScaleControl);
      }
    } else {
      if (!ModuleManager.GetModule(ces.m_ModuleGuid).AssetsAreLoaded(AssetGroups.Client)) {
        AddForDurationVFX(ces, null, ModuleController.PlayedOn.Bot, visible, true);
      }
    }
  }

  /// <summary>
  /// Re-applies the aim-based yaw to a radius entry that has both an effect and an arc control.
  /// Plain radius effects without an arc control keep their spawn rotation.
  /// </summary>
  void UpdateRadiusVFXRotation(ForDurationVFX vfx) {
    if (vfx.m_RadiusVFX && vfx.m_VFX != null && vfx.m_ArcScaleControl != null) {
      GameObject goToUse = null;
      ModuleController moduleController = null;
      //goToUse
      switch (vfx.m_EffectState.m_Effect.m_Affector) {
        // This mirrors the selection in AddRadiusVFX. Target and Attacker are read from this
        // controller's current fields, so they follow any later change to them.
        case ModuleEffect.Affector.Area:
          goToUse = vfx.m_EffectState.m_Area;
          moduleController = vfx.m_EffectState.m_SourceModuleController;
          break;
        case ModuleEffect.Affector.Attacker:
          goToUse = m_Attacker;
          moduleController = m_AttackerModuleController;
          break;
        case ModuleEffect.Affector.Source:
          goToUse = vfx.m_EffectState.m_Source;
          moduleController = vfx.m_EffectState.m_SourceModuleController;
          break;
        case ModuleEffect.Affector.Target:
          goToUse = m_Target;
          moduleController = m_TargetModuleController;
          break;
        case ModuleEffect.Affector.User:
          goToUse = vfx.m_EffectState.m_User;
          moduleController = vfx.m_EffectState.m_UserModuleController;
          break;
      }

      if (goToUse == null) {
        return;
      }

      Quaternion goToUseRotation = goToUse.transform.rotation;
      // The rotation is only written when a controller exists, so without one the effect keeps
      // whatever rotation it already has.
      if (moduleController != null) {
        Vector3 averageAimVector = moduleController.GetAimAdjust() * Vector3.forward;
        averageAimVector.y = 0;
        Vector3 euler = goToUseRotation.eulerAngles;
        euler.y = averageAimVector.normalized.AlignToDir().eulerAngles.y;
        goToUseRotation = Quaternion.Euler(euler);
        vfx.m_VFX.transform.rotation = goToUseRotation;
      }
    }
  }

  /// <summary>
  /// Wraps a played effect, or null, in a ForDurationVFX entry and appends it to
  /// m_ForDurationVFXList. There is no duplicate check, so one state can hold an entry per
  /// played-on slot plus a radius entry.
  /// </summary>
  void AddForDurationVFX(ModuleEffectState ces, VisualEffect vfx, ModuleController.PlayedOn playedOn, bool visible, bool radiusVFX = false, VFX_ArcScaleControl arcScaleControl = null) {
    ModuleController.ForDurationVFX forDurationVFX = new ModuleController.ForDurationVFX();
    forDurationVFX.m_EffectState = ces;
    forDurationVFX.m_VFX = vfx;
    forDurationVFX.m_PlayedOn = playedOn;
    forDurationVFX.m_Visible = visible;
    forDurationVFX.m_RadiusVFX = radiusVFX;
    forDurationVFX.m_ArcScaleControl = arcScaleControl;
    // A null or inactive effect marks the entry as pending module assets. Only an active effect
    // can be hidden right away; a pending entry just carries m_Visible.
    if (!VisualEffect.IsActive(vfx)) {
      forDurationVFX.m_PendingModuleAssets = true;
    } else {
      forDurationVFX.m_PendingModuleAssets = false;
      if (!visible) {
        vfx.SetRenderState(false);
      }
    }
    if (DebugDetailed()) {
      if (NetworkView.Get(gameObject) != null) {
        Logger.Info(GameLog.MODULES, "ModuleControllerClient AddForDurationVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      } else {

        Logger.Info(GameLog.MODULES, "ModuleControllerClient AddForDurationVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      }

      Logger.Info(GameLog.MODULES, "vfx: " + vfx + " playedOn: " + playedOn);
    }
    m_ForDurationVFXList.Add(forDurationVFX);
  }

  /// <summary>
  /// Records an entry with no effect object for the left-weapon slot, marked as not pending, so the
  /// state is tracked without anything being played here.
  /// </summary>
  void AddForDurationWeaponHoldingVFX(ModuleEffectState ces, bool visible) {
    ModuleController.ForDurationVFX forDurationVFX = new ModuleController.ForDurationVFX();
    forDurationVFX.m_EffectState = ces;
    forDurationVFX.m_VFX = null;
    forDurationVFX.m_PlayedOn = ModuleController.PlayedOn.WeaponLeft;
    forDurationVFX.m_PendingModuleAssets = false;
    forDurationVFX.m_Visible = visible;
    forDurationVFX.m_RadiusVFX = false;
    forDurationVFX.m_ArcScaleControl = null;
    if (DebugDetailed()) {
      if (NetworkView.Get(gameObject) != null) {
        Logger.Info(GameLog.MODULES, "ModuleControllerClient AddForDurationWeaponHoldingVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      } else {

        Logger.Info(GameLog.MODULES, "ModuleControllerClient AddForDurationWeaponHoldingVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      }
    }
    m_ForDurationVFXList.Add(forDurationVFX);
  }

  /// <summary>
  /// Removes the entries for ces whose radius flag equals radiusVFXOnly. With the default false,
  /// only ordinary effects go; with true, only radius effects go. One call never removes both
  /// kinds.
  /// </summary>
  void RemoveForDurationVFX(ModuleEffectState ces, bool radiusVFXOnly = false) {
    if (DebugDetailed()) {
      if (NetworkView.Get(gameObject) != null) {
        Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveForDurationVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      } else {

        Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveForDurationVFX: " + (WelreLia.Ability_Effects)ces.m_ModuleGuid + "(0x" + ces.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + ces.m_InternalGroupIndex + " m_InternalIndex: " + ces.m_InternalIndex);
      }
    }
    // The loop walks backwards so that RemoveAt does not shift an unvisited entry into the index
    // just checked.
    for (int i = m_ForDurationVFXList.Count - 1; i >= 0; i--) {
      // The object casts force a reference comparison, so only entries created for this exact
      // state instance match.
      if ((object)m_ForDurationVFXList[i].m_EffectState == (object)ces) {
        if (m_ForDurationVFXList[i].m_RadiusVFX == radiusVFXOnly) {
          // Only active effects are stopped. Null or unloaded ones are simply dropped from the
          // list.
          if (VisualEffect.IsActive(m_ForDurationVFXList[i].m_VFX)) {
            m_ForDurationVFXList[i].m_VFX.Stop(true, false);
          }
          m_ForDurationVFXList.RemoveAt(i);
        }
      }
    }
  }

  /// <summary>
  /// Reports whether a non-radius entry for ces exists, and refreshes its severity on the way. Only
  /// the first matching entry is examined.
  /// </summary>
  bool DoesForDurationVFXAlreadyExist(ModuleEffectState ces) {
    for (int i = 0; i < m_ForDurationVFXList.Count; i++) {
      if ((object)m_ForDurationVFXList[i].m_EffectState == (object)ces && !m_ForDurationVFXList[i].m_RadiusVFX) {
        // The timeline-severity case is the only one that inspects the effect. For other effects,
        // any matching entry counts, even an inactive one.
        if (ces.m_Effect.m_VFXCategoryData.m_UseSeverityToModifyTimeline) {
          if (VisualEffect.IsActive(m_ForDurationVFXList[i].m_VFX)) {
            m_ForDurationVFXList[i].m_VFX.OverrideRange(ces.m_Severity);
          } else { //It got unloaded while waiting for assets.
            // An inactive entry that was not waiting for assets is removed and false is returned,
            // so the effect can be created again. A pending entry still counts as existing.
            if (!m_ForDurationVFXList[i].m_PendingModuleAssets) {
              m_ForDurationVFXList.RemoveAt(i);
              return false;
            }
          }
        }
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Builds the lasting effects for ces and records each one that was created. Passing
  /// removeIfAlreadyExists first clears the state's non-radius entries, while its radius entry is
  /// left alone.
  /// </summary>
  void CreateForDurationVFX(ModuleEffectState ces, GameObject bot, bool visible, bool removeIfAlreadyExists = false) {
    if (removeIfAlreadyExists) {
      RemoveForDurationVFX(ces);
    }
    bool atWorldPointOnly = ces.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly;
    string bodyAttachPoint = ces.m_Effect.m_VFXCategoryData.m_AttachPoint;
    // The behaviour picks the builder: Tether uses SetupBeam, Orient uses SetupOrient, and Default
    // or any other value uses PlayVFX on bot. ApplyTo gives one effect for BotOnly, two for
    // WeaponsOnly (left, then right) and three for BotAndWeapons. Each slot that fails is skipped
    // without affecting the others.
    switch (ces.m_Effect.m_VFXCategoryData.m_Behaviours) {
      case ModuleEffect.VFXCategory.VFXBehaviours.Tether:
        switch (ces.m_Effect.m_VFXCategoryData.m_ApplyTo) {
          case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
            // vfx is declared in the first case label, but C# scopes it to the whole switch block,
            // so the later cases assign to it without declaring it again.
            VisualEffect vfx = SetupBeam(ces, ModuleController.PlayedOn.Bot);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.Bot, visible);
            }
            break;
          case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
            vfx = SetupBeam(ces, ModuleController.PlayedOn.WeaponLeft);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponLeft, visible);
            }
            vfx = SetupBeam(ces, ModuleController.PlayedOn.WeaponRight);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponRight, visible);
            }
            break;
          case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
            vfx = SetupBeam(ces, ModuleController.PlayedOn.Bot);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.Bot, visible);
            }

            vfx = SetupBeam(ces, ModuleController.PlayedOn.WeaponLeft);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponLeft, visible);
            }
            vfx = SetupBeam(ces, ModuleController.PlayedOn.WeaponRight);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponRight, visible);
            }
            break;
          // An unknown ApplyTo logs an error and creates nothing for the state.
          default:
            Logger.Error(GameLog.MODULES, "ModuleController ProcessEffectWork m_ApplyTo is invalid: " + ces.m_Effect.m_VFXCategoryData.m_ApplyTo);
            break;
        }
        break;

      case ModuleEffect.VFXCategory.VFXBehaviours.Orient:
        switch (ces.m_Effect.m_VFXCategoryData.m_ApplyTo) {
          case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
            VisualEffect vfx = SetupOrient(ces, ModuleController.PlayedOn.Bot);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.Bot, visible);
            }
            break;
          case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
            vfx = SetupOrient(ces, ModuleController.PlayedOn.WeaponLeft);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponLeft, visible);
            }
            vfx = SetupOrient(ces, ModuleController.PlayedOn.WeaponRight);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponRight, visible);
            }
            break;
          case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
            vfx = SetupOrient(ces, ModuleController.PlayedOn.Bot);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.Bot, visible);
            }
            vfx = SetupOrient(ces, ModuleController.PlayedOn.WeaponLeft);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponLeft, visible);
            }
            vfx = SetupOrient(ces, ModuleController.PlayedOn.WeaponRight);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponRight, visible);
            }
            break;
          default:
            Logger.Error(GameLog.MODULES, "ModuleController ProcessEffectWork m_ApplyTo is invalid: " + ces.m_Effect.m_VFXCategoryData.m_ApplyTo);
            break;
        }
        break;
      // Unrecognised behaviour values share the Default path, so they are played through PlayVFX
      // rather than rejected.
      case ModuleEffect.VFXCategory.VFXBehaviours.Default:
      default:
        switch (ces.m_Effect.m_VFXCategoryData.m_ApplyTo) {
          case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
            // PlayVFX gets the bot, the body attach point and the world-point-only flag read
            // above, along with the slot being built.
            VisualEffect vfx = PlayVFX(ces, bot, bodyAttachPoint, atWorldPointOnly, ModuleController.PlayedOn.Bot);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.Bot, visible);
            }
            break;
          case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
            vfx = PlayVFX(ces, bot, bodyAttachPoint, atWorldPointOnly, ModuleController.PlayedOn.WeaponLeft);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponLeft, visible);
            }
            vfx = PlayVFX(ces, bot, bodyAttachPoint, atWorldPointOnly, ModuleController.PlayedOn.WeaponRight);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponRight, visible);
            }
            break;
          case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
            vfx = PlayVFX(ces, bot, bodyAttachPoint, atWorldPointOnly, ModuleController.PlayedOn.Bot);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.Bot, visible);
            }
            vfx = PlayVFX(ces, bot, bodyAttachPoint, atWorldPointOnly, ModuleController.PlayedOn.WeaponLeft);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponLeft, visible);
            }
            vfx = PlayVFX(ces, bot, bodyAttachPoint, atWorldPointOnly, ModuleController.PlayedOn.WeaponRight);
            if (vfx) {
              AddForDurationVFX(ces, vfx, ModuleController.PlayedOn.WeaponRight, visible);
            }
            break;
          default:
            Logger.Error(GameLog.MODULES, "ModuleController ProcessEffectWork m_ApplyTo is invalid: " + ces.m_Effect.m_VFXCategoryData.m_ApplyTo);
            break;
        }
        break;
    }
  }
}
