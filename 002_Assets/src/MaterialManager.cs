/*
 * Keeps the renderer materials of a bot's transform hierarchy in a cache and layers timed,
 * prioritised overrides on them: whole-material replacements, shader swaps and two-tone tint
 * colours, plus a base tint and a glow colour. Callers register each override under a unique
 * identifier through the Add and Remove methods, which set a change flag. Every Update ticks the
 * blink and expiry timers of all three lists and recomputes only the layers that changed.
 * Recalculation runs materials, then shaders, then tints and glow, because each later step reads
 * the shader or priority left by the earlier one. Weapon restriction data filters overrides
 * against the current weapon, which Refresh reads from WeaponControl.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logging;

public class MaterialManager : MonoBehaviour
{
  /// <summary>
  /// Shader property names written by the material, tint and glow steps; the same names are read
  /// when AddMaterialsToCache seeds the default colours.
  /// </summary>
  public const string m_toneOneParamName = "_TwoToneColorA";
  public const string m_toneTwoParamName = "_TwoToneColorB";
  public const string m_glowParamName = "_GlowColor";
  /// <summary>
  /// Setting this true makes the next Update run Refresh once, after which it is cleared.
  /// </summary>
  public bool m_Refresh;
  /// <summary>
  /// Magenta marks these colours as unset: AddMaterialsToCache replaces them with colours read from
  /// a matching cached material only while they are still magenta.
  /// </summary>
  public Color m_TwoToneColourA = Color.magenta;
  public Color m_TwoToneColourB = Color.magenta;
  public Color m_GlowColour = Color.magenta;
  
  /// <summary>
  /// Entries are value-type structs, so every change is made on a local copy and written back by
  /// index.
  /// </summary>
  private List<CachedMaterial> m_MaterialCache = new List<CachedMaterial>();
  
  /// <summary>
  /// Each override list is applied in list order, so at equal priority a later entry overwrites an
  /// earlier one on the same material.
  /// </summary>
  private List<OverrideMaterial> m_MaterialOverrides = new List<OverrideMaterial>();
  private List<OverrideShader> m_ShaderOverrides = new List<OverrideShader>();
  private List<OverrideTint> m_TintOverrides = new List<OverrideTint>();
  
  /// <summary>
  /// Materials whose current shader name is exactly one of these receive the base two-tone colours
  /// in CalculateTints.
  /// </summary>
  private string[] m_shadersToOverride = { "Custom/ReflectiveSpecularMat2",
                                           "Transformers/Game/Transformers_Bot_Color_Pick"};

  /// <summary>
  /// Materials whose current shader has exactly this name receive m_GlowColour in CalculateGlow.
  /// </summary>
  private string m_glowShaderToOverride = "Transformers/Game/Transformers_Bot_Color_Pick";

  /// <summary>
  /// Set when an override is added or removed at once, so the next Update recalculates even if no
  /// timer fired; each Calculate method clears its own flag.
  /// </summary>
  private bool m_MaterialChange;
  private bool m_ShaderChange;
  private bool m_TintChange;

  private WeaponControl m_WeaponControl;
  /// <summary>
  /// Set through SetIsInHangar; when true, Start skips the WeaponControl lookup and
  /// CalculateCurrentWeaponData returns early, so restrictions compare against the defaults set in
  /// Start.
  /// </summary>
  private bool m_IsInHangar;
  /// <summary>
  /// The current weapon as seen by CheckRestrictionData; it stays at index -1, null tag and type
  /// All until Refresh fills it from WeaponControl.
  /// </summary>
  private ModuleEffect.VFXCategory.WeaponData m_CurrentWeaponData = new ModuleEffect.VFXCategory.WeaponData();
  
  /// <summary>
  /// On overrides, All is a wildcard that matches every cached material; AddMaterialsToCache
  /// rejects it as the type of a cached material.
  /// </summary>
  public enum Type
  {
    Bot,
    TransformVehicle,
    PhysicsVehicle,
    Weapon,
    VehicleWeapon,    
    All
  }
  
  /// <summary>
  /// Per-slot state: the live material edited in place, a copy of how it was loaded, the shader
  /// that shader-only rebuilds fall back to, and the priority currently winning on each of the
  /// three layers.
  /// </summary>
  private struct CachedMaterial
  {
    public Material m_Original;
    public Material m_Material; 
    /// <summary>
    /// Holds the original shader, or the shader of the last material override applied;
    /// CalculateShaders(true) restores this, so shader overrides sit on top of material overrides.
    /// </summary>
    public Shader m_BaseShader;

    public MaterialManager.Type m_Type;

    /// <summary>
    /// ResetMaterials and CalculateTints zero these, so overrides with priority 0 or more can apply
    /// and negative priorities never do.
    /// </summary>
    public int m_CurrentMaterialPriority;
    public int m_CurrentShaderPriority;    
    public int m_CurrentTintPriority;    

    public bool m_HasToneOneParamNameProperty;
  }
  
  /// <summary>
  /// m_EndTime 0 means no expiry; m_TransitionEndTime 0 means no blinking, otherwise m_Active flips
  /// every m_Frequency seconds until that time and inactive entries are skipped when calculating.
  /// </summary>
  private struct OverrideMaterial
  {
    public Material m_OverrideMaterial;
    public Material m_ToReplace;
    
    public string m_Identifier;

    public float m_EndTime;

    public MaterialManager.Type m_Type;
    public int m_Priority;

    public float m_TransitionEndTime;
    public float m_Frequency;
    public float m_TransitionTick;
    public bool m_Active;

    /// <summary>
    /// When true only the shader and the listed properties are taken from m_OverrideMaterial;
    /// otherwise every property is copied.
    /// </summary>
    public bool m_MaintainMaterialProperties;
    public ModuleEffect.VFXCategory.MaterialProperty[] m_NewMaterialProperties;

    public ModuleEffect.VFXCategory.WeaponData m_RestrictionData;

    public bool m_HasToneOneParamNameProperty;
  }

  /// <summary>
  /// Same timing and priority fields as OverrideMaterial; m_ToReplace and m_ToReplaceShader, when
  /// set, narrow matches by material name and by current shader name.
  /// </summary>
  private struct OverrideShader
  {
    public Shader m_OverrideShader;
    public Material m_ToReplace;
    public Shader m_ToReplaceShader;

    public string m_Identifier;

    public float m_EndTime;

    public MaterialManager.Type m_Type;
    public int m_Priority;

    public float m_TransitionEndTime;
    public float m_Frequency;
    public float m_TransitionTick;
    public bool m_Active;

    public ModuleEffect.VFXCategory.WeaponData m_RestrictionData;
  }
  
  /// <summary>
  /// Colours written to the two-tone properties of matching materials, with the same timing and
  /// priority rules as the other overrides.
  /// </summary>
  private struct OverrideTint
  {
    public Color m_TwoToneColourA;
    public Color m_TwoToneColourB;
    public Material m_ToReplace;
    
    public string m_Identifier;

    public float m_EndTime;

    public MaterialManager.Type m_Type;
    public int m_Priority;

    public float m_TransitionEndTime;
    public float m_Frequency;
    public float m_TransitionTick;
    public bool m_Active;

    public ModuleEffect.VFXCategory.WeaponData m_RestrictionData;
  }

  /// <summary>
  /// Must be called before Start to change the WeaponControl lookup; later calls only change
  /// whether CalculateCurrentWeaponData returns early.
  /// </summary>
  public void SetIsInHangar(bool a)
  {
    m_IsInHangar = a;
  }

  private void Start()
  {
    if (!m_IsInHangar)
    {
      m_WeaponControl = GetComponent<WeaponControl>();
      // A missing WeaponControl is logged only for the object tagged Player; other objects keep a
      // null reference and never update weapon data.
      if (m_WeaponControl == null && CompareTag("Player"))
      {
        Logger.Error(GameLog.MANAGERS, "MaterialManager Start failed to find WeaponControl");
      }
    }
    // With these defaults any restriction naming a specific weapon type fails, because the current
    // type All cannot equal it.
    m_CurrentWeaponData.m_WeaponIndex = -1;
    m_CurrentWeaponData.m_WeaponTag = null;
    m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.All;
  }
  
  public void Update()
  {
    if (m_Refresh)
    {
      Refresh();
      m_Refresh = false;
    }

    // All three ticks run every frame before any branch, so blink and expiry timers advance even
    // when another layer triggers the recalculation.
    bool materialUpdated = UpdateMaterials();
    bool shaderUpdated = UpdateShaders();
    bool tintUpdated = UpdateTints();

    // A material change resets every material, so shaders, tints and glow must be rebuilt on top;
    // the shader branch uses CalculateShaders(true) to return to m_BaseShader without undoing
    // material overrides, and tints follow because their base colours depend on shader names. Each
    // Calculate clears its own flag, so the first matching branch also covers the others.
    if (materialUpdated || m_MaterialChange)
    {
      CalculateMaterials();
      CalculateShaders();
      CalculateTints();
      CalculateGlow();
    }
    else if (shaderUpdated || m_ShaderChange)
    {
      CalculateShaders(true);
      CalculateTints();
    }
    else if (tintUpdated || m_TintChange)
    {
      CalculateTints();
    }
  }

  /// <summary>
  /// Walks every descendant of bot depth first by recursion, adding one cache entry per material
  /// slot of each renderer; the renderer on bot itself is not visited. Calling it twice on the same
  /// hierarchy adds duplicate entries.
  /// </summary>
  public void AddMaterialsToCache(Transform bot, Type type)
  {
    if (type == Type.All)
    {
      Logger.Error(GameLog.GAME_COMPONENTS, "MaterialManager AddMaterialsToCache type is all, this is invalid when adding.");
      return;
    }

    foreach(Transform bodyPart in bot)
    {      
      if (bodyPart.renderer != null)
      {
        // renderer.materials returns this renderer's own material instances, so edits made through
        // m_Material affect only this object.
        Material[] materials = bodyPart.renderer.materials;
        foreach (Material mat in materials)
        {
          CachedMaterial cachedMaterial = new CachedMaterial();
          // The copy keeps the as-loaded shader and properties. ResetMaterials restores from it
          // after overrides have changed the live material.
          cachedMaterial.m_Original = new Material(mat);
          cachedMaterial.m_Material = mat;
          cachedMaterial.m_BaseShader = mat.shader;
          cachedMaterial.m_Type = type;
          cachedMaterial.m_CurrentMaterialPriority = 0;
          cachedMaterial.m_CurrentShaderPriority = 0;
          cachedMaterial.m_CurrentTintPriority = 0;
          // Cached once here; CalculateMaterials uses it to decide whether to write the base
          // two-tone colours again after a shader swap.
          cachedMaterial.m_HasToneOneParamNameProperty = cachedMaterial.m_Material.HasProperty(MaterialManager.m_toneOneParamName);

          m_MaterialCache.Add(cachedMaterial);
        }
      }
      AddMaterialsToCache(bodyPart, type);
    }

    // This seeding also runs at the end of every recursive call, so it can fire at any depth once
    // a matching material is cached. The return exits only the current call and skips its glow
    // seeding; for a nested call, the enclosing call reaches the glow block afterwards because the
    // tint colours are no longer magenta.
    if (m_TwoToneColourA == Color.magenta &&
        m_TwoToneColourB == Color.magenta)
    {
      for (int i = 0; i < m_MaterialCache.Count; ++i)
      {
        if (m_MaterialCache[i].m_Material.shader)
        {
          // Shader names are compared exactly, and the first match in cache order supplies both
          // colours.
          if (Array.FindIndex(m_shadersToOverride, x => x == m_MaterialCache[i].m_Material.shader.name) >= 0)
          {
            m_TwoToneColourA = m_MaterialCache[i].m_Material.GetColor(MaterialManager.m_toneOneParamName);
            m_TwoToneColourB = m_MaterialCache[i].m_Material.GetColor(MaterialManager.m_toneTwoParamName);
            return;
          }
        }
      }
    }

    if (m_GlowColour == Color.magenta)
    {
      for (int i = 0; i < m_MaterialCache.Count; ++i)
      {
        if (m_MaterialCache[i].m_Material.shader)
        {
          if (m_MaterialCache[i].m_Material.shader.name == m_glowShaderToOverride)
          {
            m_GlowColour = m_MaterialCache[i].m_Material.GetColor(MaterialManager.m_glowParamName);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Drops Weapon entries without restoring their materials, iterating backwards so RemoveAt never
  /// shifts an unvisited entry; VehicleWeapon entries stay.
  /// </summary>
  public void ClearWeaponMaterials()
  {
    for (int i = m_MaterialCache.Count - 1; i >= 0; --i)
    {
      if (m_MaterialCache[i].m_Type == Type.Weapon)
      {
        m_MaterialCache.RemoveAt(i);
      }
    } 
  }

  /// <summary>
  /// Tint overrides are reapplied too, since CalculateTints writes the base colours first and the
  /// overrides afterwards.
  /// </summary>
  public void SetBaseTint(Color a_colorA, Color a_colorB)
  {
    m_TwoToneColourA = a_colorA;
    m_TwoToneColourB = a_colorB;    
    CalculateTints();
  }

  /// <summary>
  /// Applied at once to every material currently using the glow shader.
  /// </summary>
  public void SetGlowColour(Color a_color)
  {
    m_GlowColour = a_color;    
    CalculateGlow();
  }
  
  /// <summary>
  /// Translates the WeaponControl's current weapon into the categories used by restriction data.
  /// Only Refresh calls it, so overrides recalculated in Update are filtered against the weapon
  /// seen at the last Refresh.
  /// </summary>
  private void CalculateCurrentWeaponData()
  {
    if (m_IsInHangar || m_WeaponControl == null)
    {
      return;
    }

    if (m_WeaponControl.m_CurrentWeaponData == null)
    {
      m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.All;
      m_CurrentWeaponData.m_WeaponTag = null;
      m_CurrentWeaponData.m_WeaponIndex = -1;
      return;
    }

    // Weapon types not named in the switch keep All, which fails every restriction that names a
    // specific weapon type.
    m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.All;
    m_CurrentWeaponData.m_WeaponTag = m_WeaponControl.m_CurrentWeaponData.m_Tag;       
    m_CurrentWeaponData.m_WeaponIndex = m_WeaponControl.m_CurrentWeaponIndex;

    switch (m_WeaponControl.m_CurrentWeaponData.m_WeaponType)
    {
      case WeaponType.Melee:
      case WeaponType.Saw:
      case WeaponType.DualWieldMelee:    
          m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.Melee;
        break;
      case WeaponType.Beam:
      case WeaponType.SniperRifle:      
          m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.Ranged;
        break;
      // Projectiles count as Ranged unless the prefab's Projectile component has the Parabolic
      // type, which makes them Indirect; a missing prefab or component leaves Ranged.
      case WeaponType.Projectile:        
          m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.Ranged;

          GameObject projectilePrefab = m_WeaponControl.m_CurrentWeaponData.m_ProjectilePrefab;
          if (projectilePrefab != null)
          {
           Projectile projectile = projectilePrefab.GetComponent<Projectile>();
           if (projectile != null &&
               projectile.m_Type == Projectile.Type.Parabolic)
           {
             m_CurrentWeaponData.m_WeaponType = ModuleEffect.WeaponType.Indirect;
           }
         }
          
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Decides whether an override may apply to the current weapon; it does not look at the material,
  /// so within one pass it gives the same answer for every cache entry. Type All or Current always
  /// passes and ignores the index. Any other specific type needs an index match and an equal
  /// current type, while Tagged needs a current tag that is not IsNullOrWhiteSpace, equals the
  /// restriction's tag, and an index match.
  /// </summary>
  private bool CheckRestrictionData(ModuleEffect.VFXCategory.WeaponData a_RestrictionData)
  {
    bool sameIndex = false;
    if (a_RestrictionData.m_WeaponIndex == -1)
    {
      //nothing to do here -1 means the index comparison is useless skip the check
      sameIndex = true;
    }
    else if (a_RestrictionData.m_WeaponIndex == m_CurrentWeaponData.m_WeaponIndex)
    {
      sameIndex = true;
    }

    // Example: restriction {index -1, Melee} with current {index 2, Melee} passes, while
    // restriction {index 1, Ranged} with current {index 2, Ranged} fails on the index.
    if (a_RestrictionData.m_WeaponType != ModuleEffect.WeaponType.All &&
        a_RestrictionData.m_WeaponType != ModuleEffect.WeaponType.Current &&
        a_RestrictionData.m_WeaponType != ModuleEffect.WeaponType.Tagged)
    {
      if (!sameIndex ||
          m_CurrentWeaponData.m_WeaponType != a_RestrictionData.m_WeaponType)
      {
        return false;
      }
    }
    else if (a_RestrictionData.m_WeaponType == ModuleEffect.WeaponType.Tagged)
    {         
      if (m_CurrentWeaponData.m_WeaponTag.IsNullOrWhiteSpace() ||
          m_CurrentWeaponData.m_WeaponTag != a_RestrictionData.m_WeaponTag ||
          !sameIndex)
      {
        return false;
      }      
    }

    return true;
  }

  /// <summary>
  /// A full rebuild in dependency order that reads the current weapon first, so every restriction
  /// check in this pass uses it.
  /// </summary>
  public void Refresh()
  {
    CalculateCurrentWeaponData();
    CalculateMaterials();
    CalculateShaders();
    CalculateTints();
    CalculateGlow();
  }

  /// <summary>
  /// Restores each live material's shader and properties from its loaded copy and zeros all three
  /// priorities, so CalculateMaterials always starts from the original state.
  /// </summary>
  private void ResetMaterials()
  {
    for (int i = 0; i < m_MaterialCache.Count; ++i)
    {
      CachedMaterial cachedMaterial = m_MaterialCache[i];
      cachedMaterial.m_Material.shader = cachedMaterial.m_Original.shader;
      cachedMaterial.m_Material.CopyPropertiesFromMaterial(cachedMaterial.m_Original);
      // m_BaseShader returns to the original, so later shader-only rebuilds no longer restore the
      // shader of a removed material override.
      cachedMaterial.m_BaseShader = cachedMaterial.m_Original.shader;
      cachedMaterial.m_CurrentMaterialPriority = 0;
      cachedMaterial.m_CurrentShaderPriority = 0;
      cachedMaterial.m_CurrentTintPriority = 0;
      m_MaterialCache[i] = cachedMaterial;
    }
  }

  /// <summary>
  /// Registers a material override that starts active. A duplicate identifier is logged at info
  /// level and ignored, keeping the existing entry, and a null replacement material is rejected. A
  /// duration of 0 or less keeps the override until RemoveMaterialOverride, while a positive
  /// transition duration makes it blink for that long before settling active.
  /// </summary>
  public void AddMaterialOverride(string a_Identifier, Type a_Type, ModuleEffect.VFXCategory.OverrideData a_OverrideData, ModuleEffect.VFXCategory.WeaponData a_RestrictionData, float a_Duration = 0)
  {
    int index = FindMaterialOverride(a_Identifier);
    if(index != -1)
    {
      Logger.Info(GameLog.GAME_COMPONENTS, "MaterialManager AddMaterialOverride Error: identifier: " + a_Identifier + " already exists, cannot override.");        
      return;
    }
    
    if (a_OverrideData.m_ReplacementMaterial == null)
    {
      Logger.Error(GameLog.GAME_COMPONENTS, "MaterialManager AddMaterialOverride Error: replacement onto " + gameObject.name + " with identifier " + a_Identifier + " has null material.  Override type = " + a_Type.ToString());     
      return;
    }

    OverrideMaterial overrideMaterial;
    overrideMaterial.m_Identifier = a_Identifier;
    overrideMaterial.m_Type = a_Type;
    overrideMaterial.m_Priority = a_OverrideData.m_Priority;
    overrideMaterial.m_OverrideMaterial = a_OverrideData.m_ReplacementMaterial;
    // A null m_MaterialToReplace matches every material of the right type; otherwise matching
    // compares names, not references.
    overrideMaterial.m_ToReplace = a_OverrideData.m_MaterialToReplace;

    if (a_Duration > 0)
    {      
      overrideMaterial.m_EndTime = Time.time + a_Duration;
    }
    else
    {
      overrideMaterial.m_EndTime = 0;
    }

    overrideMaterial.m_Frequency = a_OverrideData.m_Frequency;
    if (a_OverrideData.m_TransitionDuration > 0)
    {
      overrideMaterial.m_TransitionEndTime = Time.time + a_OverrideData.m_TransitionDuration;
      // The first toggle comes after one period and turns the new override off. Example: a 1 s
      // transition at frequency 0.25 s toggles at about 0.25, 0.5 and 0.75 s, then at 1 s
      // UpdateMaterials sets it active for good.
      overrideMaterial.m_TransitionTick = a_OverrideData.m_Frequency;
    }
    else
    {
      overrideMaterial.m_TransitionEndTime = 0;
      overrideMaterial.m_TransitionTick = 0;
    }
    overrideMaterial.m_Active = true;

    overrideMaterial.m_MaintainMaterialProperties = a_OverrideData.m_MaintainMaterialParameters;
    overrideMaterial.m_NewMaterialProperties = a_OverrideData.m_NewMaterialParameters;  
    
    overrideMaterial.m_RestrictionData = a_RestrictionData;
    
    overrideMaterial.m_HasToneOneParamNameProperty = overrideMaterial.m_OverrideMaterial.HasProperty(m_toneOneParamName);
    
    m_MaterialOverrides.Add(overrideMaterial);
    // The next Update sees this flag and rebuilds every layer.
    m_MaterialChange = true;
  }

  /// <summary>
  /// With a_Duration 0 the override is dropped at once. Otherwise it is kept and blinks every
  /// a_Frequency seconds until Time.time + a_Duration; the transition and end times are equal, so
  /// UpdateMaterials ends the blink and removes the entry in the same pass. A negative duration
  /// gives an end time already past, so the next Update removes it. Unknown identifiers are
  /// ignored.
  /// </summary>
  public void RemoveMaterialOverride(string a_Identifier, float a_Duration = 0, float a_Frequency = 0)
  {
    int index = FindMaterialOverride(a_Identifier);
    if(index != -1)
    {
      if (a_Duration != 0)
      {
        OverrideMaterial m = m_MaterialOverrides[index];
        m.m_EndTime = Time.time + a_Duration;
        m.m_TransitionEndTime = m.m_EndTime;
        m.m_Frequency = a_Frequency;
        m.m_TransitionTick = a_Frequency;
        m_MaterialOverrides[index] = m;
      }
      else
      {
        m_MaterialOverrides.RemoveAt(index);
        m_MaterialChange = true;
      }
    }
  }
  
  /// <summary>
  /// A linear search that returns the first matching index, or -1 when none matches; Add refuses
  /// duplicates, so identifiers stay unique.
  /// </summary>
  public int FindMaterialOverride(string a_Identifier)
  {
    int index = -1;
    for (int i = 0; i < m_MaterialOverrides.Count; ++i)
    {
      if (m_MaterialOverrides[i].m_Identifier == a_Identifier)
      {
        return i;
      }
    }
    return index;
  }

  /// <summary>
  /// Advances blink timers and expires timed overrides, returning true when a toggle, the end of a
  /// blink or a removal changed what CalculateMaterials would produce.
  /// </summary>
  public bool UpdateMaterials()
  {
    bool updated = false;

    float currentTime = Time.time;
    //loop through the list backwards, allows us to remove items from the list
    for (int i = m_MaterialOverrides.Count - 1; i >= 0; --i)
    {
      if (m_MaterialOverrides[i].m_TransitionEndTime != 0)
      {        
        OverrideMaterial m = m_MaterialOverrides[i];
        if (currentTime >= m.m_TransitionEndTime)
        {
          m.m_Active = true;
          m.m_TransitionEndTime = 0;
          updated = true;
        }
        else
        {
          //substract the delta time
          m.m_TransitionTick -= Time.deltaTime;

          //if the tick value has elapsed, reset & toggle the active state        
          if (m.m_TransitionTick <= 0)
          {
            // A frequency of 0 resets the tick to 0, so the override toggles on every frame until
            // the transition ends.
            m.m_Active = !m.m_Active;
            m.m_TransitionTick = m.m_Frequency;
            updated = true;
          }        
        }
        m_MaterialOverrides[i] = m;
      }

      // Reads from the list again because the entry may have been rewritten just above.
      if (m_MaterialOverrides[i].m_EndTime != 0)
      {
        if (currentTime >= m_MaterialOverrides[i].m_EndTime)
        {
          updated = true;
          m_MaterialOverrides.RemoveAt(i);
        }
      }     
    }
    return updated;
  }

  /// <summary>
  /// Rebuilds from the originals, then lets each active override claim every cached material it
  /// matches by type, name and weapon restriction, provided its priority is at least the material's
  /// current one. Example: overrides A (priority 5) then B (priority 3) on one material leave A,
  /// and B then A also leaves A.
  /// </summary>
  public void CalculateMaterials()
  {    
    ResetMaterials();

    for (int o = 0; o < m_MaterialOverrides.Count; ++o)
    {
      OverrideMaterial overrideMaterial = m_MaterialOverrides[o];
      if (!overrideMaterial.m_Active)
      {        
        continue;
      }

      for (int m = 0; m < m_MaterialCache.Count; ++m)
      {
        if (overrideMaterial.m_Priority < m_MaterialCache[m].m_CurrentMaterialPriority)
        {
          continue; 
        }
                      
        if (overrideMaterial.m_Type != Type.All &&
            overrideMaterial.m_Type != m_MaterialCache[m].m_Type)
        {          
          continue;
        }

        if (overrideMaterial.m_ToReplace != null &&
            overrideMaterial.m_ToReplace.name != m_MaterialCache[m].m_Material.name)
        {
          continue;
        }

        if (!CheckRestrictionData(overrideMaterial.m_RestrictionData))
        {
          continue;
        }
                     
        //once we get here we have a match            
        CachedMaterial cachedMaterial = m_MaterialCache[m];
        if (overrideMaterial.m_MaintainMaterialProperties)
        {
          // Swapping only the shader keeps the material's own properties; when both shaders have
          // the two-tone property, the current base colours are written again.
          if (cachedMaterial.m_HasToneOneParamNameProperty && overrideMaterial.m_HasToneOneParamNameProperty)
          {
            cachedMaterial.m_Material.shader = overrideMaterial.m_OverrideMaterial.shader;
            cachedMaterial.m_Material.SetColor(m_toneOneParamName, m_TwoToneColourA);
            cachedMaterial.m_Material.SetColor(m_toneTwoParamName, m_TwoToneColourB);
          }
          else
          {
            cachedMaterial.m_Material.shader = overrideMaterial.m_OverrideMaterial.shader;
          }

          // Each listed property is copied from the override material by its type, with Range read
          // and written as a float; any other type is skipped.
          if (overrideMaterial.m_NewMaterialProperties != null)
          {
            for (int p = 0; p < overrideMaterial.m_NewMaterialProperties.Length; ++p)
            {            
              ModuleEffect.VFXCategory.MaterialProperty materialProperty = overrideMaterial.m_NewMaterialProperties[p];              
              switch (materialProperty.m_Type)
              {
                case ModuleEffect.VFXCategory.MaterialPropertyType.Color:
                  cachedMaterial.m_Material.SetColor(materialProperty.m_Name, overrideMaterial.m_OverrideMaterial.GetColor(materialProperty.m_Name));
                break;
                case ModuleEffect.VFXCategory.MaterialPropertyType.Float:
                  cachedMaterial.m_Material.SetFloat(materialProperty.m_Name, overrideMaterial.m_OverrideMaterial.GetFloat(materialProperty.m_Name));
                break;
                case ModuleEffect.VFXCategory.MaterialPropertyType.Range:
                  cachedMaterial.m_Material.SetFloat(materialProperty.m_Name, overrideMaterial.m_OverrideMaterial.GetFloat(materialProperty.m_Name));
                break;
                case ModuleEffect.VFXCategory.MaterialPropertyType.TexEnv:
                  cachedMaterial.m_Material.SetTexture(materialProperty.m_Name, overrideMaterial.m_OverrideMaterial.GetTexture(materialProperty.m_Name));
                break;
                case ModuleEffect.VFXCategory.MaterialPropertyType.Vector:
                  cachedMaterial.m_Material.SetVector(materialProperty.m_Name, overrideMaterial.m_OverrideMaterial.GetVector(materialProperty.m_Name));
                break;
              }
            }
          }
        }
        else
        {
          // Without maintained properties the slot takes both the shader and every property of the
          // override material.
          cachedMaterial.m_Material.shader = overrideMaterial.m_OverrideMaterial.shader;
          cachedMaterial.m_Material.CopyPropertiesFromMaterial(overrideMaterial.m_OverrideMaterial);
        }
        // Recording the new shader as base lets CalculateShaders(true) fall back to it, and
        // setting the shader priority too means a shader override needs at least this priority to
        // replace it.
        cachedMaterial.m_BaseShader = cachedMaterial.m_Material.shader;
        cachedMaterial.m_CurrentMaterialPriority = overrideMaterial.m_Priority;
        cachedMaterial.m_CurrentShaderPriority = overrideMaterial.m_Priority;
        m_MaterialCache[m] = cachedMaterial;
      }
    }

    m_MaterialChange = false;
  }

  /// <summary>
  /// Registers a shader swap with the same duplicate, duration and blink rules as
  /// AddMaterialOverride, but priority and timing arrive directly as arguments. A null new shader
  /// is rejected. The optional a_ToReplace and a_ToReplaceShader narrow matching by material name
  /// and by current shader name.
  /// </summary>
  public void AddShaderOverride(string a_Identifier, Type a_Type, int a_Priority, ModuleEffect.VFXCategory.WeaponData a_RestrictionData, Shader a_NewShader, Material a_ToReplace = null, Shader a_ToReplaceShader = null, float a_Duration = 0, float a_TransitionDuration = 0, float a_Frequency = 0)
  {
    int index = FindShaderOverride(a_Identifier);
    if(index != -1)
    {
      Logger.Error(GameLog.GAME_COMPONENTS, "MaterialManager AddShaderOverride Error: identifier: " + a_Identifier + " already exists, cannot override.");        
      return;
    }

    if (a_NewShader == null)
    {
      Logger.Error(GameLog.GAME_COMPONENTS, "MaterialManager AddShaderOverride Error: replacement is null, this won't work.");      
      return;
    }
    
    OverrideShader overrideMaterial;
    overrideMaterial.m_Identifier = a_Identifier;
    overrideMaterial.m_Type = a_Type;
    overrideMaterial.m_Priority = a_Priority;
    overrideMaterial.m_OverrideShader = a_NewShader;
    overrideMaterial.m_ToReplace = a_ToReplace;
    overrideMaterial.m_ToReplaceShader = a_ToReplaceShader;

    if (a_Duration > 0)
    {      
      overrideMaterial.m_EndTime = Time.time + a_Duration;
    }
    else
    {
      overrideMaterial.m_EndTime = 0;
    }

    overrideMaterial.m_Frequency = a_Frequency;
    if (a_TransitionDuration > 0)
    {
      overrideMaterial.m_TransitionEndTime = Time.time + a_TransitionDuration;
      overrideMaterial.m_TransitionTick = a_Frequency;
    }
    else
    {
      overrideMaterial.m_TransitionEndTime = 0;
      overrideMaterial.m_TransitionTick = 0;
    }
    overrideMaterial.m_Active = true;

    overrideMaterial.m_RestrictionData = a_RestrictionData;

    m_ShaderOverrides.Add(overrideMaterial);
    m_ShaderChange = true;
  }

  /// <summary>
  /// Follows the same removal rules as RemoveMaterialOverride, acting on the shader list.
  /// </summary>
  public void RemoveShaderOverride(string a_Identifier, float a_Duration = 0, float a_Frequency = 0)
  {
    int index = FindShaderOverride(a_Identifier);
    if(index != -1)
    {
      if (a_Duration != 0)
      {
        OverrideShader m = m_ShaderOverrides[index];
        m.m_EndTime = Time.time + a_Duration;
        m.m_TransitionEndTime = m.m_EndTime;
        m.m_Frequency = a_Frequency;
        m.m_TransitionTick = a_Frequency;
        m_ShaderOverrides[index] = m;
      }
      else
      {
        m_ShaderOverrides.RemoveAt(index);
        m_ShaderChange = true;
      }
    }
  }
  public int FindShaderOverride(string a_Identifier)
  {
    int index = -1;
    for (int i = 0; i < m_ShaderOverrides.Count; ++i)
    {
      if (m_ShaderOverrides[i].m_Identifier == a_Identifier)
      {
        return i;
      }
    }
    return index;
  }

  /// <summary>
  /// Uses the same blink and expiry logic as UpdateMaterials, applied to shader overrides.
  /// </summary>
  public bool UpdateShaders()
  {
    bool updated = false;

    float currentTime = Time.time;
    //loop through the list backwards, allows us to remove items from the list
    for (int i = m_ShaderOverrides.Count - 1; i >= 0; --i)
    {
      if (m_ShaderOverrides[i].m_TransitionEndTime != 0)
      {        
        OverrideShader m = m_ShaderOverrides[i];
        if (currentTime >= m.m_TransitionEndTime)
        {
          m.m_Active = true;
          m.m_TransitionEndTime = 0;
          updated = true;
        }
        else
        {
          //substract the delta time
          m.m_TransitionTick -= Time.deltaTime;
          
          //if the tick value has elapsed, reset & toggle the active state        
          if (m.m_TransitionTick <= 0)
          {
            m.m_Active = !m.m_Active;
            m.m_TransitionTick = m.m_Frequency;
            updated = true;
          }        
        }
        m_ShaderOverrides[i] = m;
      }

      if (m_ShaderOverrides[i].m_EndTime != 0)
      {
        if (currentTime >= m_ShaderOverrides[i].m_EndTime)
        {
          updated = true;
          m_ShaderOverrides.RemoveAt(i);
        }
      }     
    }
    return updated;
  }

  /// <summary>
  /// With a_resetShaderOnlyPriorities, each material first returns to m_BaseShader and takes its
  /// material override's priority as its shader priority, so a shader-only rebuild keeps material
  /// overrides. Without it, the method relies on CalculateMaterials having just reset shaders and
  /// priorities.
  /// </summary>
  public void CalculateShaders(bool a_resetShaderOnlyPriorities = false)
  {    
    if (a_resetShaderOnlyPriorities == true)
    {        
      for (int m = 0; m < m_MaterialCache.Count; ++m)
      {
        CachedMaterial cachedMaterial = m_MaterialCache[m];
        cachedMaterial.m_Material.shader = cachedMaterial.m_BaseShader;      
        cachedMaterial.m_CurrentShaderPriority = cachedMaterial.m_CurrentMaterialPriority;
        m_MaterialCache[m] = cachedMaterial;
      }
    }

    for (int o = 0; o < m_ShaderOverrides.Count; ++o)
    {
      if (!m_ShaderOverrides[o].m_Active)
      {        
        continue;
      }

      for (int m = 0; m < m_MaterialCache.Count; ++m)
      {
        if (m_ShaderOverrides[o].m_Priority < m_MaterialCache[m].m_CurrentShaderPriority)
        {
          continue; 
        }
        
        if (m_ShaderOverrides[o].m_Type != Type.All &&
            m_ShaderOverrides[o].m_Type != m_MaterialCache[m].m_Type)
        {
          continue;
        }

        if (m_ShaderOverrides[o].m_ToReplace != null &&
            m_ShaderOverrides[o].m_ToReplace.name != m_MaterialCache[m].m_Material.name)
        {
          continue;
        }

        // The current shader is compared as it stands at this point in the loop, so an earlier
        // shader override in the same pass can make or break this match.
        if (m_ShaderOverrides[o].m_ToReplaceShader != null &&
            m_ShaderOverrides[o].m_ToReplaceShader.name != m_MaterialCache[m].m_Material.shader.name)
        {
          continue;
        }

        if (!CheckRestrictionData(m_ShaderOverrides[o].m_RestrictionData))
        {
          continue;
        }
        
        //once we get here we have a match          
        CachedMaterial cachedMaterial = m_MaterialCache[m];                
        cachedMaterial.m_Material.shader = m_ShaderOverrides[o].m_OverrideShader;
        cachedMaterial.m_CurrentShaderPriority = m_ShaderOverrides[o].m_Priority;
        m_MaterialCache[m] = cachedMaterial;
      }
    }

    m_ShaderChange = false;
  }


  /// <summary>
  /// Registers two-tone colours with the same duplicate, duration and blink rules as the other
  /// overrides.
  /// </summary>
  public void AddTintOverride(string a_Identifier, Type a_Type, int a_Priority, Color a_TwoToneColourA, Color a_TwoToneColourB, ModuleEffect.VFXCategory.WeaponData a_RestrictionData, Material a_ToReplace = null, float a_Duration = 0, float a_TransitionDuration = 0, float a_Frequency = 0)
  {
    int index = FindTintOverride(a_Identifier);
    if(index != -1)
    {
      Logger.Error(GameLog.GAME_COMPONENTS, "MaterialManager AddTintOverride Error: identifier: " + a_Identifier + " already exists, cannot override.");        
      return;
    }
    
    OverrideTint overrideMaterial;
    overrideMaterial.m_Identifier = a_Identifier;
    overrideMaterial.m_Type = a_Type;
    overrideMaterial.m_Priority = a_Priority;
    overrideMaterial.m_TwoToneColourA = a_TwoToneColourA;
    overrideMaterial.m_TwoToneColourB = a_TwoToneColourB;
    overrideMaterial.m_ToReplace = a_ToReplace;
    if (a_Duration > 0)
    {      
      overrideMaterial.m_EndTime = Time.time + a_Duration;
    }
    else
    {
      overrideMaterial.m_EndTime = 0;
    }

    overrideMaterial.m_Frequency = a_Frequency;
    if (a_TransitionDuration > 0)
    {
      overrideMaterial.m_TransitionEndTime = Time.time + a_TransitionDuration;
      overrideMaterial.m_TransitionTick = a_Frequency;
    }
    else
    {
      overrideMaterial.m_TransitionEndTime = 0;
      overrideMaterial.m_TransitionTick = 0;
    }
    overrideMaterial.m_Active = true;

    overrideMaterial.m_RestrictionData = a_RestrictionData;
    
    m_TintOverrides.Add(overrideMaterial);
    m_TintChange = true; 
  }

  /// <summary>
  /// Follows the same removal rules as RemoveMaterialOverride, acting on the tint list.
  /// </summary>
  public void RemoveTintOverride(string a_Identifier, float a_Duration = 0, float a_Frequency = 0)
  {
    int index = FindTintOverride(a_Identifier);
    if (index != -1)
    {
      if (a_Duration != 0)
      {
        OverrideTint m = m_TintOverrides[index];
        m.m_EndTime = Time.time + a_Duration;
        m.m_TransitionEndTime = m.m_EndTime;
        m.m_Frequency = a_Frequency;
        m.m_TransitionTick = a_Frequency;
        m_TintOverrides[index] = m;
      }
      else
      {
        m_TintOverrides.RemoveAt(index);
        m_TintChange = true;
      }
    }
  }

  public int FindTintOverride(string a_Identifier)
  {
    int index = -1;
    for (int i = 0; i < m_TintOverrides.Count; ++i)
    {
      if (m_TintOverrides[i].m_Identifier == a_Identifier)
      {
        return i;
      }
    }
    return index;
  }

  /// <summary>
  /// Uses the same blink and expiry logic as UpdateMaterials, applied to tint overrides.
  /// </summary>
  public bool UpdateTints()
  {
    bool updated = false;

    float currentTime = Time.time;
    //loop through the list backwards, allows us to remove items from the list
    for (int i = m_TintOverrides.Count - 1; i >= 0; --i)
    {
      if (m_TintOverrides[i].m_TransitionEndTime != 0)
      {        
        OverrideTint m = m_TintOverrides[i];
        if (currentTime >= m.m_TransitionEndTime)
        {
          m.m_Active = true;
          m.m_TransitionEndTime = 0;
          updated = true;
        }
        else
        {
          //substract the delta time
          m.m_TransitionTick -= Time.deltaTime;
          
          //if the tick value has elapsed, reset & toggle the active state        
          if (m.m_TransitionTick <= 0)
          {
            m.m_Active = !m.m_Active;
            m.m_TransitionTick = m.m_Frequency;
            updated = true;
          }        
        }
        m_TintOverrides[i] = m;
      }

      if (m_TintOverrides[i].m_EndTime != 0)
      {
        if (currentTime >= m_TintOverrides[i].m_EndTime)
        {
          updated = true;
          m_TintOverrides.RemoveAt(i);
        }
      }     
    }
    return updated;
  }

  /// <summary>
  /// Resets tint priorities, writes the base colours into each material whose current shader is in
  /// m_shadersToOverride, then applies active tint overrides by priority. Overrides write the
  /// two-tone properties on any matched material, whatever its shader. A material whose shader is
  /// not in the list keeps the colours last written to it until ResetMaterials restores it.
  /// </summary>
  public void CalculateTints()
  {    
    for (int m = 0; m < m_MaterialCache.Count; ++m)
    {
      CachedMaterial cachedMaterial = m_MaterialCache[m];
      cachedMaterial.m_CurrentTintPriority = 0;
      m_MaterialCache[m] = cachedMaterial;

      // UnityEngine.Object converts to bool, so a missing or destroyed shader is skipped.
      if (m_MaterialCache[m].m_Material.shader)
      {
        if (Array.FindIndex(m_shadersToOverride, x => x  == m_MaterialCache[m].m_Material.shader.name) >= 0)
        {          
          m_MaterialCache[m].m_Material.SetColor(MaterialManager.m_toneOneParamName, m_TwoToneColourA);
          m_MaterialCache[m].m_Material.SetColor(MaterialManager.m_toneTwoParamName, m_TwoToneColourB);
        }
      }
    }

    for (int o = 0; o < m_TintOverrides.Count; ++o)
    {
      if (!m_TintOverrides[o].m_Active)
      {        
        continue;
      }

      for (int m = 0; m < m_MaterialCache.Count; ++m)
      {        
        if (m_TintOverrides[o].m_Priority < m_MaterialCache[m].m_CurrentTintPriority)
        {
          continue; 
        }
        
        if (m_TintOverrides[o].m_Type != Type.All &&
            m_TintOverrides[o].m_Type != m_MaterialCache[m].m_Type)
        {          
          continue;
        }        

        if (m_TintOverrides[o].m_ToReplace != null &&
            m_TintOverrides[o].m_ToReplace.name != m_MaterialCache[m].m_Material.name)
        {          
          continue;
        }

        if (!CheckRestrictionData(m_TintOverrides[o].m_RestrictionData))
        {
          continue;
        }
  
        CachedMaterial cachedMaterial = m_MaterialCache[m];
        m_MaterialCache[m].m_Material.SetColor(MaterialManager.m_toneOneParamName, m_TintOverrides[o].m_TwoToneColourA);
        m_MaterialCache[m].m_Material.SetColor(MaterialManager.m_toneTwoParamName, m_TintOverrides[o].m_TwoToneColourB);
        cachedMaterial.m_CurrentTintPriority = m_TintOverrides[o].m_Priority;
        m_MaterialCache[m] = cachedMaterial;
      }
    }
    m_TintChange = false;
  }

  /// <summary>
  /// Debug output that lists each cached material of the given type with its main texture name and
  /// current two-tone colours.
  /// </summary>
  public void DumpTints(Type a_Type)
  {
    Logger.Info(GameLog.GAME_COMPONENTS, "DumpTints type: " + a_Type.ToString());
    for (int i = 0; i < m_MaterialCache.Count; ++i)
    {
      if (m_MaterialCache[i].m_Type == a_Type)
      {
        Logger.Info(GameLog.GAME_COMPONENTS, "i: " + i.ToString() + " type: " + m_MaterialCache[i].m_Type.ToString() + " material name: " + m_MaterialCache[i].m_Material.name+ " texture name: " + m_MaterialCache[i].m_Material.mainTexture.name);               
        Logger.Info(GameLog.GAME_COMPONENTS, "i: " + i.ToString() + " colours A: " + m_MaterialCache[i].m_Material.GetColor(MaterialManager.m_toneOneParamName).ToString() + " B: " + m_MaterialCache[i].m_Material.GetColor(MaterialManager.m_toneTwoParamName).ToString());
      }
    }
  }


  /// <summary>
  /// Writes the glow colour into each material whose current shader is the glow shader. In this
  /// class it runs from SetGlowColour, Refresh and the material branch of Update, so a shader-only
  /// change does not reapply it.
  /// </summary>
  public void CalculateGlow()
  {    
    for (int m = 0; m < m_MaterialCache.Count; ++m)
    {
      CachedMaterial cachedMaterial = m_MaterialCache[m];
      cachedMaterial.m_CurrentTintPriority = 0;
      m_MaterialCache[m] = cachedMaterial;

      if (m_MaterialCache[m].m_Material.shader)
      {
        if (m_MaterialCache[m].m_Material.shader.name == m_glowShaderToOverride)
        {          
          m_MaterialCache[m].m_Material.SetColor(MaterialManager.m_glowParamName, m_GlowColour);
        }
      }
    }
  }
}
