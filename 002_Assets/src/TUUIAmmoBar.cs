/*
 * Drives an ammo bar for auto-reloading weapons, with one container per supported clip size and
 * one section per round. Each frame, Update calls UpdateAmmoBar, which reads the weapon's clip
 * size and the rounds left. It picks a layout from the clip size, publishes an active flag and a
 * fill for each section to UIDataStore, and animates a reload fill on that layout's fill sprite.
 * State kept between frames (previous layout, previous round count, tween flag and reload start
 * time) decides when the colour tween plays and when the reload fill restarts.
 */
using UnityEngine;

public class TUUIAmmoBar : TUUIWeaponChargeBarBase
{
    /// <summary>
    /// Only clip sizes 1, 2, 3, 5 and 8 have a layout; any other size maps to None, and every
    /// switch below ignores None.
    /// </summary>
    enum AmmoBarState
    {
        None,
        One,
        Two,
        Three,
        Five,
        Eight
    }

    public float m_ReloadFillAlpha;

    // Required game objects
    public GameObject m_Ammo1Container;
    public GameObject m_Ammo2Container;
    public GameObject m_Ammo3Container;
    public GameObject m_Ammo5Container;
    public GameObject m_Ammo8Container;

    public UISprite m_Ammo1FillBar;
    public UISprite m_Ammo2FillBar;
    public UISprite m_Ammo3FillBar;
    public UISprite m_Ammo5FillBar;
    public UISprite m_Ammo8FillBar;

    public TweenColor[] m_Ammo1ColorTweens;
    public TweenColor[] m_Ammo2ColorTweens;
    public TweenColor[] m_Ammo3ColorTweens;
    public TweenColor[] m_Ammo5ColorTweens;
    public TweenColor[] m_Ammo8ColorTweens;

    /// <summary>
    /// True only while the round count stays the same below a full clip, which is when the reload
    /// fill climbs.
    /// </summary>
    bool m_IsRunningReloadAnim;
    float m_ReloadFill;
    /// <summary>
    /// Stamped on every frame the reload fill is not running, so elapsed time counts from the last
    /// change in the round count.
    /// </summary>
    float m_StartReloadTime;

    /// <summary>
    /// Starts as None, the enum default, so the first frame with a supported clip size switches
    /// containers.
    /// </summary>
    AmmoBarState m_PrevAmmoBarState;
    int m_PrevAmmoRemaining;

    /// <summary>
    /// Keeps the colour tween to one play per return to a full clip.
    /// </summary>
    bool m_HasRunColourTween;

    /// <summary>
    /// Example: a clip size of 4 returns None, so no container is switched and no section is
    /// published.
    /// </summary>
    AmmoBarState ReturnAmmoBarState( int a )
    {
        switch ( a )
        {
            case 1 : return AmmoBarState.One;
            case 2 : return AmmoBarState.Two;
            case 3 : return AmmoBarState.Three;
            case 5 : return AmmoBarState.Five;
            case 8 : return AmmoBarState.Eight;
            default : return AmmoBarState.None;
        }
    }

    /// <summary>
    /// Enables exactly one container and disables the other four; None leaves all five as they
    /// were.
    /// </summary>
    void ActivateAmmoBarState( AmmoBarState a )
    {
        switch ( a )
        {
        case AmmoBarState.One:
            m_Ammo1Container.SetActive(true);
            m_Ammo2Container.SetActive(false);
            m_Ammo3Container.SetActive(false);
            m_Ammo5Container.SetActive(false);
            m_Ammo8Container.SetActive(false);
            break;
        case AmmoBarState.Two:
            m_Ammo1Container.SetActive(false);
            m_Ammo2Container.SetActive(true);
            m_Ammo3Container.SetActive(false);
            m_Ammo5Container.SetActive(false);
            m_Ammo8Container.SetActive(false);
            break;
        case AmmoBarState.Three:
            m_Ammo1Container.SetActive(false);
            m_Ammo2Container.SetActive(false);
            m_Ammo3Container.SetActive(true);
            m_Ammo5Container.SetActive(false);
            m_Ammo8Container.SetActive(false);
            break;
        case AmmoBarState.Five:
            m_Ammo1Container.SetActive(false);
            m_Ammo2Container.SetActive(false);
            m_Ammo3Container.SetActive(false);
            m_Ammo5Container.SetActive(true);
            m_Ammo8Container.SetActive(false);
            break;
        case AmmoBarState.Eight:
            m_Ammo1Container.SetActive(false);
            m_Ammo2Container.SetActive(false);
            m_Ammo3Container.SetActive(false);
            m_Ammo5Container.SetActive(false);
            m_Ammo8Container.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// Section b is published under a key built from the layout, e.g. Five with b = 3 gives
    /// "AmmoBar.Ammo5_3.Active", while One uses "AmmoBar.Ammo" + b. The fill is forced to 1 only
    /// when activating; deactivating leaves the stored fill unchanged.
    /// </summary>
    void ActivateAmmoBarSection( AmmoBarState a, int b, bool c )
    {
        switch ( a )
        {
        case AmmoBarState.One:
            UIDataStore.instance.SetValue<bool>("AmmoBar.Ammo" + b + ".Active", c);
            if(c)
                UIDataStore.instance.SetValue<float>("AmmoBar.Ammo" + b + ".Fill", 1.0f);
            break;
        case AmmoBarState.Two:
            UIDataStore.instance.SetValue<bool>("AmmoBar.Ammo2_" + b + ".Active", c);
            if(c)
                UIDataStore.instance.SetValue<float>("AmmoBar.Ammo2_" + b + ".Fill", 1.0f);
            break;
        case AmmoBarState.Three:
            UIDataStore.instance.SetValue<bool>("AmmoBar.Ammo3_" + b + ".Active", c);
            if(c)
                UIDataStore.instance.SetValue<float>("AmmoBar.Ammo3_" + b + ".Fill", 1.0f);
            break;
        case AmmoBarState.Five:
            UIDataStore.instance.SetValue<bool>("AmmoBar.Ammo5_" + b + ".Active", c);
            if(c)
                UIDataStore.instance.SetValue<float>("AmmoBar.Ammo5_" + b + ".Fill", 1.0f);
            break;
        case AmmoBarState.Eight:
            UIDataStore.instance.SetValue<bool>("AmmoBar.Ammo8_" + b + ".Active", c);
            if(c)
                UIDataStore.instance.SetValue<float>("AmmoBar.Ammo8_" + b + ".Fill", 1.0f);
            break;
        }
    }


    /// <summary>
    /// Restarts each of the layout's colour tweens from its beginning and plays it forward; None
    /// returns before touching any tween.
    /// </summary>
    void PlayColourTween(AmmoBarState a)
    {
        TweenColor[] tweens;
        switch ( a )
        {
            case AmmoBarState.One : tweens = m_Ammo1ColorTweens; break;
            case AmmoBarState.Two : tweens = m_Ammo2ColorTweens; break;
            case AmmoBarState.Three : tweens = m_Ammo3ColorTweens; break;
            case AmmoBarState.Five : tweens = m_Ammo5ColorTweens; break;
            case AmmoBarState.Eight : tweens = m_Ammo8ColorTweens; break;
            default: return;
        }

        for ( int i = 0; i < tweens.Length; ++i )
        {
            tweens[i].ResetToBeginning();
            tweens[i].Play(true);
        }
    }

    /// <summary>
    /// The running fill starts at half and reaches 1 when the elapsed time equals a. For example,
    /// with a = 2 and 1 second elapsed, 0.5 + (1 / 2) * 0.5 = 0.75. Only the active layout's sprite
    /// gets the running value.
    /// </summary>
    void HandleReloadFillAnimation( AmmoBarState barState, float a )
    {
        if ( m_IsRunningReloadAnim )
        {
            m_ReloadFill = 0.5f + ((Time.time - m_StartReloadTime) / a) * 0.5f;
            switch ( barState )
            {
                case AmmoBarState.One : m_Ammo1FillBar.fillAmount = m_ReloadFill; break;
                case AmmoBarState.Two : m_Ammo2FillBar.fillAmount = m_ReloadFill; break;
                case AmmoBarState.Three : m_Ammo3FillBar.fillAmount = m_ReloadFill; break;
                case AmmoBarState.Five : m_Ammo5FillBar.fillAmount = m_ReloadFill; break;
                case AmmoBarState.Eight : m_Ammo8FillBar.fillAmount = m_ReloadFill; break;
                default: return;
            }
        }
        else
        {
            // When not running, the caller has already set m_ReloadFill to 0, so all five bars are
            // emptied and the timer is rearmed to now.
            m_Ammo1FillBar.fillAmount = m_ReloadFill;    
            m_Ammo2FillBar.fillAmount = m_ReloadFill;    
            m_Ammo3FillBar.fillAmount = m_ReloadFill;  
            m_Ammo5FillBar.fillAmount = m_ReloadFill;  
            m_Ammo8FillBar.fillAmount = m_ReloadFill;        
            m_StartReloadTime = Time.time;        
        }
    }

    void UpdateAmmoBar()
    {
        WeaponControlClient weapon = m_PlayerCombatComponent.weaponControlClient;
        WeaponData weaponData = weapon.m_CurrentWeaponData;
        // Without weapon data nothing is updated, so the bar keeps its last published state.
        if ( !weaponData)
            return;

        if ( weaponData.m_FireType != WeaponData.FireType.AutoReload )
            return;

        int clipSize = weaponData.m_ClipSize;
        int ammoInClip = weapon.AmmoInClip;
        // The reload duration is scaled by the weapon's combat effect rate modifier before it is
        // used for the fill.
        float reloadTime = weaponData.m_ReloadTime * weapon.GetComabtEffectRateModifier();

        AmmoBarState barState = ReturnAmmoBarState(clipSize);
        // On a layout change, the previous count is set to the full clip so the comparison below
        // treats any partial clip as a change and restarts the fill.
        if (m_PrevAmmoBarState != barState)
        {
            ActivateAmmoBarState(barState);
            m_PrevAmmoRemaining = clipSize;
        }

        # region handle animation flags
        // The colour tween plays on the first frame at a full clip and is re-armed once the count
        // drops below the clip size.
        if (ammoInClip == clipSize && !m_HasRunColourTween)
        {
            PlayColourTween(barState);
            m_HasRunColourTween = true;
        }
        else if ( ammoInClip < clipSize  )
        {
            m_HasRunColourTween = false;
        }

        // Example with a clip of 5 after firing from 5 to 4: on the first frame the previous count
        // 5 differs from 4, so the fill resets and the timer rearms. On the next frame 4 equals 4,
        // so the fill starts climbing from 0.5.
        if(ammoInClip == clipSize)
        {
            m_ReloadFill = 0.0f;
            m_IsRunningReloadAnim = false;
        }
        else if ( m_PrevAmmoRemaining != ammoInClip )
        {
            m_ReloadFill = 0.0f;
            m_IsRunningReloadAnim = false;    
        }
        else
        {
            m_IsRunningReloadAnim = true;
        }
        #endregion

        m_PrevAmmoRemaining = ammoInClip;

        // While rounds remain, the fire-rate interval is added to the time the fill spans.
        if (weapon.AmmoInClip > 0)
            reloadTime += weaponData.m_FireRate;

        HandleReloadFillAnimation(barState, reloadTime);

        // Sections are numbered from clipSize down to 1, and the first ammoInClip of them are
        // active. For example, a clip of 5 with 3 rounds activates sections 5, 4 and 3 and
        // deactivates 2 and 1.
        for ( int i = 0; i < clipSize; ++i )
        {
            if( i < ammoInClip )
            {
                ActivateAmmoBarSection(barState, clipSize - i, true);
            }
            else
            {
                ActivateAmmoBarSection(barState, clipSize - i, false);
            }
        }

        // Stored last, so the next frame compares against this frame's layout.
        m_PrevAmmoBarState = barState;
    }

    protected override void Update()
    {
        // The base update runs before the ammo bar is refreshed.
        base.Update();
        UpdateAmmoBar();
    }
}
