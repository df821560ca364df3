/*
 * Turns combat events into floating NGUI hit marks. The public *Received methods queue HitmarkData
 * entries. Update takes one entry per frame and turns it into a regular, heal or text mark.
 * Critical hits and killing blows are spawned at once instead. Before each queued mark appears,
 * ProgressExistingRegularHits moves every earlier mark to its next tween stage, so marks change in
 * steps as new ones arrive, and the fourth stage ends by calling DestroyHitmark. Start must run
 * first: it creates the negative-status child that CustomReceived and Update use, finds the owning
 * player controls and fills the stage tween data from the inspector values.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUUIHitmarkEmitter : MonoBehaviour
{
    /// <summary>
    /// Prefabs instantiated as children of this emitter. The regular, heal and text prefabs need a
    /// TUUIHitmark with TweenAlpha and TweenPosition components in tween groups 0 to 3. The
    /// critical prefab needs a TUUIHitmarkCritical.
    /// </summary>
    public GameObject hitmarkPrefab;
    public GameObject hitmarkCriticalPrefab;
    public GameObject healmarkPrefab;
    public GameObject textmarkPrefab;
    public GameObject hitmarkDeathPrefab;

    /// <summary>
    /// Instantiated once in Start; its TUUIHitmarkNegativeStatus shows the named statuses sent to
    /// CustomReceived.
    /// </summary>
    public GameObject hitmarkStatusPrefab;

    /// <summary>
    /// Regular and text marks use the default pair and critical hits the critical pair, switching
    /// to the sub-optimal colour when IsSubOptimal returns true; healColor is applied only to
    /// critical heals.
    /// </summary>
    public Color defaultColor;
    public Color subOptimalDefaultColor;
    public Color criticalColor;
    public Color subOptimalCriticalColor;
    public Color healColor;

    /// <summary>
    /// defaultScale sizes regular and text marks and is also the scale-tween target of
    /// non-sub-optimal critical hits; the sub-optimal scales replace it when IsSubOptimal returns
    /// true.
    /// </summary>
    public float defaultScale;
    public float subOptimalScale;
    public float subOptimalCriticalScale;

    /// <summary>
    /// Sprite names returned by GetDamageTypeSprite; a null or whitespace name hides the damage
    /// type sprite instead.
    /// </summary>
    public string healIconName;
    public string physicalIconName;
    public string plasmaIconName;
    public string electricalIconName;

    /// <summary>
    /// Local Y that UpdateHitmarkHeight moves the whole emitter to, picked by whether the owner
    /// reports IsRobot.
    /// </summary>
    public float RobotHitmarkYPos;
    public float VehicleHitmarkYPos;

    /// <summary>
    /// Must be assigned before Start, which looks up the owner's PlayerControlClient and
    /// PlayerControlProxy from it.
    /// </summary>
    public GameObject proxyOwner;

    /// <summary>
    /// Per-stage tween endpoints, copied into the four RegularHitmarkTweenData objects once in
    /// Start, so edits after Start have no effect. Stage 1 drives a new mark's group 0 tweens, and
    /// ProgressExistingRegularHits applies stages 2 to 4.
    /// </summary>
    public Vector3 stage1PositionFrom;
    public Vector3 stage1PositionTo;
    public float stage1AlphaFrom;
    public float stage1AlphaTo;
    public Vector3 stage2PositionFrom;
    public Vector3 stage2PositionTo;
    public float stage2AlphaFrom;
    public float stage2AlphaTo;
    public Vector3 stage3PositionFrom;
    public Vector3 stage3PositionTo;
    public float stage3AlphaFrom;
    public float stage3AlphaTo;
    public Vector3 stage4PositionFrom;
    public Vector3 stage4PositionTo;
    public float stage4AlphaFrom;
    public float stage4AlphaTo;

    /// <summary>
    /// The status object created in Start; unrelated to the local variables named hitmark in other
    /// methods.
    /// </summary>
    GameObject hitmark;
    TUUIHitmarkNegativeStatus negativeStatusComponent;

    PlayerControlClient playerControlClient;
    PlayerControlProxy playerControlProxy;

    /// <summary>
    /// FIFO queue of pending regular, heal and text marks; Update spawns at most one per frame.
    /// </summary>
    List<HitmarkData> hitmarkData = new List<HitmarkData>();

    /// <summary>
    /// Duration of every stage tween of regular, heal and text marks.
    /// </summary>
    public float tickTime;

    /// <summary>
    /// Last point returned by GetRandomPosition, so the next critical mark is placed away from it.
    /// </summary>
    public Vector2 lastPos = Vector2.zero;

    /// <summary>
    /// Filled from the inspector stage fields in Start.
    /// </summary>
    RegularHitmarkTweenData stage1TweenData = new RegularHitmarkTweenData();
    RegularHitmarkTweenData stage2TweenData = new RegularHitmarkTweenData();
    RegularHitmarkTweenData stage3TweenData = new RegularHitmarkTweenData();
    RegularHitmarkTweenData stage4TweenData = new RegularHitmarkTweenData();

    /// <summary>
    /// Status names whose removal CustomReceived deferred; Update sends them to the status
    /// component.
    /// </summary>
    List<string> pendingClearNegativeStatus = new List<string>();

    /// <summary>
    /// Marks created through InstantiateHitmarkFromPrefab and walked by
    /// ProgressExistingRegularHits. Critical marks are not added, and nothing in this class removes
    /// entries.
    /// </summary>
    public List<TUUIHitmark> hitmarksAdded = new List<TUUIHitmark>();

    /// <summary>
    /// Formats the modifier as a signed percentage rounded to whole numbers: 0.8 gives " [-20%]"
    /// and 1.25 gives " [+25%]". Exactly 1 gives an empty string, so no bracket is shown.
    /// </summary>
    string GetWeaponModStr(float weaponModifier)
    {
        if (weaponModifier == 1)
        {
            return string.Empty;
        }
        
        string weaponModStr = string.Empty;
        if (weaponModifier < 1.0f)
        {
            weaponModStr = " [-" + (((1 - weaponModifier) * 100).ToString("0")) + "%]";
        }
        else
        {
            weaponModStr = " [+" + (((weaponModifier - 1) * 100).ToString("0")) + "%]";
        }
    
        return weaponModStr;
    }
    
    /// <summary>
    /// Decides by which part of the damage was larger. When shield exceeds health, Physical is
    /// sub-optimal; otherwise, ties included, Plasma is. Other damage types are never sub-optimal
    /// and play no sound. The matching impact sound plays unless the lowHealth argument is true;
    /// every caller passes its localPlayer flag here, so hits on the local player stay silent.
    /// Example: shield 30, health 10 and Physical return true and play Physical_ImpactNegative.
    /// </summary>
    bool IsSubOptimal(ModuleEffect.DamageType damageType, float shield, float health, bool lowHealth = false)
    {
        bool subOptimal = false; 
        if (shield > health)
        {
            if (damageType == ModuleEffect.DamageType.Plasma)
            {
                if (!lowHealth)
                {
                    AudioManager.PostEvent("GUI/CombatHud/Plasma_ImpactPositive", Fabric.ActionType.PlaySound, gameObject);
                }
            }
            else if (damageType == ModuleEffect.DamageType.Physical)
            {
                subOptimal = true;
                if (!lowHealth)
                {
                    AudioManager.PostEvent("GUI/CombatHud/Physical_ImpactNegative", Fabric.ActionType.PlaySound, gameObject);
                }
            }
        }
        else
        {
            if (damageType == ModuleEffect.DamageType.Physical)
            {
                if (!lowHealth)
                {
                    AudioManager.PostEvent("GUI/CombatHud/Physical_ImpactPositive", Fabric.ActionType.PlaySound, gameObject);
                }
            }
            else if (damageType == ModuleEffect.DamageType.Plasma)
            {
                subOptimal = true;
                if (!lowHealth)
                {
                    AudioManager.PostEvent("GUI/CombatHud/Plasma_ImpactNegative", Fabric.ActionType.PlaySound, gameObject);
                }
            } 
        }
        return subOptimal;
    }

    /// <summary>
    /// Maps the damage type to an inspector icon name and returns an empty string for unlisted
    /// types such as All. Only Electrical plays a sound here, again muted when the flag (the
    /// caller's localPlayer) is true.
    /// </summary>
    string GetDamageTypeSprite(ModuleEffect.DamageType damageType, bool lowHealth = false)
    {
        string damageTypeIconName = string.Empty;

        switch (damageType)
        {
            case ModuleEffect.DamageType.Electrical:
            {
                if (!lowHealth)
                {
                    AudioManager.PostEvent("GUI/CombatHud/Electrical_ImpactPositive", Fabric.ActionType.PlaySound, gameObject);
                }
                damageTypeIconName = electricalIconName;
            }
            break;
            case ModuleEffect.DamageType.Physical:
            {
                damageTypeIconName = physicalIconName;
            }
            break;
            case ModuleEffect.DamageType.Plasma:
            {
                damageTypeIconName = plasmaIconName;
            }
            break;
            case ModuleEffect.DamageType.Healing:
            {
                damageTypeIconName = healIconName;
            }
            break;
        }

        return damageTypeIconName;
    }

    /// <summary>
    /// Draws integer points, with the max bounds exclusive, until one lies farther than blockRadius
    /// from lastPos, keeping the farthest failed draw. After eleven draws the loop ends and uses
    /// that farthest draw. The result becomes the new lastPos. With the critical call's box (x 75
    /// to 174, y 80 to 99) and radius 200, no two points in the box are more than about 102 apart,
    /// so once lastPos lies in the box every call takes the eleven-draw fallback.
    /// </summary>
    Vector2 GetRandomPosition(int minX, int maxX, int minY, int maxY, int blockRadius)
    {
        Vector2 newPos = Vector2.zero;
        bool notFoundValidPos = false;
        int retries = 0;
        float mostDistance = 0;
        Vector2 mostDistancePos = Vector2.zero;
        while (!notFoundValidPos)
        {
            int randomX = UnityEngine.Random.Range(minX, maxX);
            int randomY = UnityEngine.Random.Range(minY, maxY);
            newPos = new Vector2(randomX, randomY);

            float distance = Vector2.Distance(newPos, lastPos);
            if (distance > blockRadius)
            {
                notFoundValidPos = true;
            }
            else if (distance > mostDistance)
            {
                mostDistance = distance;
                mostDistancePos = newPos;
            }

            retries++;
            if (retries > 10)
            {
                notFoundValidPos = true;
                newPos = mostDistancePos;
            }
        }

        lastPos = newPos;

        return newPos;
    }

    /// <summary>
    /// Returns the first T on the mark whose tweenGroup equals group, or null; the group number is
    /// what tells a mark's stages apart.
    /// </summary>
    T GetGroupedTween<T>(TUUIHitmark hitComponent, int group) where T: UITweener
    {
        T[] tweenComponents = hitComponent.GetComponents<T>();
        foreach (T tweenComponent in tweenComponents)
        {
            if(tweenComponent.tweenGroup == group)
            {
                return tweenComponent;
            }
        }

        return null;
    }

    /// <summary>
    /// Advances every listed mark one stage by replaying its next tween group with the next stage's
    /// data: stage 0 goes to group 1 with stage 2 data, stage 1 to group 2 with stage 3 data, and
    /// stage 2 to group 3 with stage 4 data. This runs before each queued mark is spawned, so a
    /// mark's stage counts the marks spawned after it, and the third one to follow it starts its
    /// final stage.
    /// </summary>
    void ProgressExistingRegularHits()
    {
        for (int i = 0; i < hitmarksAdded.Count; i++)
        {
            TUUIHitmark hitmark = hitmarksAdded[i];
            RegularHitmarkTweenData tweenData = new RegularHitmarkTweenData();

            TweenAlpha alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 0);
            TweenPosition positionTween = GetGroupedTween<TweenPosition>(hitmark, 0);

            switch (hitmark.currentStage)
            {
                case 0:
                {
                    alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 1);
                    positionTween = GetGroupedTween<TweenPosition>(hitmark, 1);
                    tweenData = stage2TweenData;
                }
                break;
                case 1:
                {
                    alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 2);
                    positionTween = GetGroupedTween<TweenPosition>(hitmark, 2);
                    tweenData = stage3TweenData;
                }
                break;
                case 2:
                {
                    alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 3);
                    positionTween = GetGroupedTween<TweenPosition>(hitmark, 3);
                    tweenData = stage4TweenData;

                    // The final fade ends by calling DestroyHitmark on the mark itself.
                    alphaTween.eventReceiver = hitmark.gameObject;
                    alphaTween.callWhenFinished = "DestroyHitmark";
                }
                break;
                default:
                    // Marks past stage 3 are skipped; later marks in the list still advance.
                    continue;
            }

            // A return rather than continue, so one mark missing a grouped tween stops
            // progression for every mark after it.
            if (alphaTween == null)
            {
                return;
            }

            if (tweenData == null)
            {
                return;
            }

            positionTween.from = tweenData.positionFrom;
            positionTween.to = tweenData.positionTo;
            positionTween.duration = tickTime;
            positionTween.Play(true);

            // A mark flagged removingSelf keeps moving, but its alpha tween is left as it is
            // rather than restarted.
            if (!hitmark.removingSelf)
            {
                alphaTween.from = tweenData.alphaFrom;
                alphaTween.to = tweenData.alphaTo;
                alphaTween.duration = tickTime;
                alphaTween.Play(true);
            }

            // Bumping the stage here is what makes the next call pick the following group.
            hitmark.currentStage++;
        }
    }

    /// <summary>
    /// Parents the prefab under the emitter through NGUITools.AddChild, registers it for stage
    /// progression, links it back to this emitter and sets its removalTime to 0.75 seconds from
    /// now. The prefab must carry a TUUIHitmark.
    /// </summary>
    TUUIHitmark InstantiateHitmarkFromPrefab(GameObject prefab)
    {
        GameObject hitmarkObj = NGUITools.AddChild(gameObject, prefab);
        TUUIHitmark hitmark = hitmarkObj.GetComponent<TUUIHitmark>();
        hitmarksAdded.Add(hitmark);
        hitmark.hitmarkEmitter = this;
        hitmark.removalTime = Time.time + 0.75f;
        
        return hitmark;
    }

    /// <summary>
    /// Spawns a queued non-critical hit after pushing older marks a stage. The label shows shield
    /// plus health rounded to a whole number: 12.4 + 30.3 gives "43". Colour and scale follow
    /// IsSubOptimal, the octagon shows for low health, and the mark's group 0 tweens play stage 1
    /// over tickTime.
    /// </summary>
    void HandleRegularHit(ModuleEffect.DamageType damageType, float shield, float health, bool lowHealth = false, float weaponModifier = 1.0f, bool killingBlow = false, bool localPlayer = false)
    {
        // When the emitter is inactive nothing spawns, and because Update dequeues regardless, the
        // entry is lost.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        ProgressExistingRegularHits();

        TUUIHitmark hitmark = InstantiateHitmarkFromPrefab(hitmarkPrefab);

        float totalDamage = shield + health;
        hitmark.hitLabel.text = totalDamage.ToString("0");

        hitmark.effectLabel.text = GetWeaponModStr(weaponModifier);

        bool subOptimal = IsSubOptimal(damageType, shield, health, localPlayer);
        hitmark.isSuboptimal = subOptimal;
        
        if (!subOptimal)
        {
            hitmark.hitLabel.color = defaultColor;
            hitmark.effectLabel.color = defaultColor;
            hitmark.damageTypeSprite.color = defaultColor;  
            hitmark.transform.localScale = new Vector2(defaultScale, defaultScale);
        }
        else
        {    
            hitmark.hitLabel.color = subOptimalDefaultColor;
            hitmark.effectLabel.color = subOptimalDefaultColor;
            hitmark.damageTypeSprite.color = subOptimalDefaultColor;
            hitmark.transform.localScale = new Vector2(subOptimalScale, subOptimalScale);
        }
    
        hitmark.octagonSprite.SetActive(lowHealth);

        string iconName = GetDamageTypeSprite(damageType, localPlayer);
        // An empty name from GetDamageTypeSprite disables the sprite instead of setting it.
        if(iconName.IsNullOrWhiteSpace())
        {
            hitmark.damageTypeSprite.enabled = false;
        }
        else
        {
            hitmark.damageTypeSprite.spriteName = iconName;
        }

        TweenAlpha alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 0);
        alphaTween.from = stage1TweenData.alphaFrom;
        alphaTween.to = stage1TweenData.alphaTo;
        alphaTween.duration = tickTime;
        alphaTween.Play(true);
    
        TweenPosition positionTween = GetGroupedTween<TweenPosition>(hitmark, 0);
        positionTween.from = stage1TweenData.positionFrom;
        positionTween.to = stage1TweenData.positionTo;
        positionTween.duration = tickTime;
        positionTween.Play(true);
    }

    /// <summary>
    /// Spawns a critical mark at once, outside the queue and outside hitmarksAdded, so it never
    /// takes part in stage progression. GetRandomPosition places it within x 75 to 174 and y 80 to
    /// 99, away from the previous critical. Healing uses healColor and skips IsSubOptimal, so it
    /// plays no impact sound and keeps the prefab's scale-tween target.
    /// </summary>
    void HandleCriticalHit(ModuleEffect.DamageType damageType, float shield, float health, bool lowHealth = false, float weaponModifier = 1.0f, bool killingBlow = false, bool localPlayer = false)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        GameObject hitmarkObj = NGUITools.AddChild(gameObject, hitmarkCriticalPrefab);
        TUUIHitmarkCritical hitmark = hitmarkObj.GetComponent<TUUIHitmarkCritical>();

        hitmarkObj.transform.localPosition = GetRandomPosition(75, 175, 80, 100, 200);

        if (damageType == ModuleEffect.DamageType.Healing)
        {
            hitmark.hitLabel.color = healColor;
            hitmark.effectLabel.color = healColor;
            hitmark.damageTypeSprite.color = healColor;
        }
        else
        {
            bool subOptimal = IsSubOptimal(damageType, shield, health, localPlayer);
            if (!subOptimal)
            {    
                hitmark.hitLabel.color = criticalColor;
                hitmark.effectLabel.color = criticalColor;
                hitmark.damageTypeSprite.color = criticalColor;  
                hitmark.scaleTween.to = new Vector2(defaultScale, defaultScale);
            }
            else
            {
                hitmark.hitLabel.color = subOptimalCriticalColor;
                hitmark.effectLabel.color = subOptimalCriticalColor;
                hitmark.damageTypeSprite.color = subOptimalCriticalColor;  
                hitmark.scaleTween.to = new Vector2(subOptimalCriticalScale, subOptimalCriticalScale);
            }
        }

        float totalDamage = shield + health;
        hitmark.hitLabel.text = totalDamage.ToString("0");

        hitmark.effectLabel.text = GetWeaponModStr(weaponModifier);

        hitmark.octagonSprite.SetActive(lowHealth);

        string iconName = GetDamageTypeSprite(damageType, localPlayer);
        if(iconName.IsNullOrWhiteSpace())
        {
            hitmark.damageTypeSprite.enabled = false;
        }
        else
        {
            hitmark.damageTypeSprite.spriteName = iconName;
        }

        // Fades in from 0 to 1 over the prefab's own duration rather than tickTime.
        hitmark.alphaTween.from = 0.0f;
        hitmark.alphaTween.to = 1.0f;
        hitmark.alphaTween.Play(true);

        hitmark.scaleTween.Play(true);
    }

    /// <summary>
    /// Spawns the death mark at once. It is registered in hitmarksAdded but gets no labels or stage
    /// 1 tweens here, and later queued marks advance it like any other.
    /// </summary>
    void HandleKillingBlow()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        InstantiateHitmarkFromPrefab(hitmarkDeathPrefab);
    }

    /// <summary>
    /// Works like a regular hit but without colour, scale, icon or sub-optimal logic, so those come
    /// from the heal prefab.
    /// </summary>
    void HandleHealMark(float healValue, float weaponModifier)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        ProgressExistingRegularHits();

        TUUIHitmark hitmark = InstantiateHitmarkFromPrefab(healmarkPrefab);
        hitmark.hitLabel.text = healValue.ToString("0");
        hitmark.effectLabel.text = GetWeaponModStr(weaponModifier);
                
        TweenAlpha alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 0);
        alphaTween.from = stage1TweenData.alphaFrom;
        alphaTween.to = stage1TweenData.alphaTo;
        alphaTween.duration = tickTime;
        alphaTween.Play(true);
    
        TweenPosition positionTween = GetGroupedTween<TweenPosition>(hitmark, 0);
        positionTween.from = stage1TweenData.positionFrom;
        positionTween.to = stage1TweenData.positionTo;
        positionTween.duration = tickTime;
        positionTween.Play(true);
    }

    /// <summary>
    /// Shows a text mark whose colour and scale still go through IsSubOptimal. With shield and
    /// health both 0, as for every text entry except redirects, IsSubOptimal takes its health
    /// branch.
    /// </summary>
    void HandleTextMark(string displayText, ModuleEffect.DamageType damageType = ModuleEffect.DamageType.All, float shield = 0.0f, float health = 0.0f, bool localPlayer = false)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        ProgressExistingRegularHits();

        TUUIHitmark hitmark = InstantiateHitmarkFromPrefab(textmarkPrefab);
        hitmark.hitLabel.text = displayText;

        bool subOptimal = IsSubOptimal(damageType, shield, health, localPlayer);
        hitmark.isSuboptimal = subOptimal;
        if (!subOptimal)
        {
            hitmark.hitLabel.color = defaultColor;
            hitmark.transform.localScale = new Vector2(defaultScale, defaultScale);
        }
        else
        {    
            hitmark.hitLabel.color = subOptimalDefaultColor;
            hitmark.transform.localScale = new Vector2(subOptimalScale, subOptimalScale);
        }

        TweenAlpha alphaTween = GetGroupedTween<TweenAlpha>(hitmark, 0);
        alphaTween.from = stage1TweenData.alphaFrom;
        alphaTween.to = stage1TweenData.alphaTo;
        alphaTween.duration = tickTime;
        alphaTween.Play(true);
    
        TweenPosition positionTween = GetGroupedTween<TweenPosition>(hitmark, 0);
        positionTween.from = stage1TweenData.positionFrom;
        positionTween.to = stage1TweenData.positionTo;
        positionTween.duration = tickTime;
        positionTween.Play(true);
    }

    /// <summary>
    /// Moves the emitter to the owner's height, spawns killing-blow and critical marks at once and
    /// queues ordinary hits for Update. A critical killing blow therefore produces both a death
    /// mark and a critical mark in the same call.
    /// </summary>
    public void HitReceived(ModuleEffect.DamageType damageType, float shield, float health, bool isCritical, bool lowHealth = false, float wepMod = 1.0f, bool killingBlow = false, bool localPlayer = false)
    {
        UpdateHitmarkHeight();

        if (killingBlow)
        {
            HandleKillingBlow(); 
        }

        if (isCritical)
        {
            HandleCriticalHit(damageType, shield, health, lowHealth, wepMod, killingBlow, localPlayer);
        }
        else
        {
            HitmarkData newData = new HitmarkData();
            newData.hitType = true;
            newData.damageType = damageType;
            newData.shield = shield;
            newData.health = health;
            newData.lowHealth = lowHealth;
            newData.weaponModifier = wepMod;
            newData.killingBlow = killingBlow;
            newData.localPlayer = localPlayer;
            hitmarkData.Add(newData);
        }
    }

    /// <summary>
    /// Critical heals are shown at once by HandleCriticalHit, with the heal passed as shield and 0
    /// as health, so the label reads the heal value; other heals are queued.
    /// </summary>
    public void HealReceived(float healValue, bool criticalHit, float weaponModifier, bool localPlayer = false)
    {
        if (!criticalHit)
        {
            HitmarkData newData = new HitmarkData();
            newData.healType = true;
            newData.weaponModifier = weaponModifier;
            newData.healValue = healValue;
            hitmarkData.Add(newData);
        }
        else
        {
            HandleCriticalHit(ModuleEffect.DamageType.Healing, healValue, 0.0f, false, weaponModifier);
        }
    }

    /// <summary>
    /// Text statuses are only queued; the localPlayer argument is not stored, so these entries keep
    /// default damage fields.
    /// </summary>
    public void MissReceived(bool localPlayer = false)
    {
        HitmarkData newData = new HitmarkData();
        newData.textType = true;
        newData.text = TextManager.Text(TextID.UIGameCombatStatusMiss);
        hitmarkData.Add(newData);
    }

    public void EvadeReceived(bool localPlayer = false)
    {
        HitmarkData newData = new HitmarkData();
        newData.textType = true;
        newData.text = TextManager.Text(TextID.UIGameCombatStatusEvade);
        hitmarkData.Add(newData);
    }

    /// <summary>
    /// The absorb sound plays when the status is queued, not when Update later shows the mark, and
    /// only for non-local players.
    /// </summary>
    public void AbsorbReceived(bool localPlayer = false)
    {
        HitmarkData newData = new HitmarkData();
        newData.textType = true;
        newData.text = TextManager.Text(TextID.UIGameCombatStatusAbsorbed);
        hitmarkData.Add(newData);
        if(!localPlayer)
        {
            AudioManager.PostEvent("GUI/CombatHud/TargetAbsorbed_Impact", Fabric.ActionType.PlaySound, gameObject);
        }
    }

    /// <summary>
    /// The clang needs both playClang and a non-local player.
    /// </summary>
    public void ImmuneReceived(bool playClang, bool localPlayer = false)
    {
        if (playClang && !localPlayer)
        {
            AudioManager.PostEvent("GUI/CombatHud/TargetImmune_Impact", Fabric.ActionType.PlaySound, gameObject);
        }

        HitmarkData newData = new HitmarkData();
        newData.textType = true;
        newData.text = TextManager.Text(TextID.UIGameCombatStatusImmune);
        hitmarkData.Add(newData);
    }

    /// <summary>
    /// Unlike the other text statuses, redirects keep damage type, shield and health, so
    /// HandleTextMark can colour them through IsSubOptimal.
    /// </summary>
    public void RedirectReceived(ModuleEffect.DamageType damageType, float shield, float health, bool localPlayer = false)
    {
        HitmarkData newData = new HitmarkData();
        newData.textType = true;
        newData.text = TextManager.Text(TextID.UIGameCombatStatusRedirect);
        newData.damageType = damageType;
        newData.shield = shield;
        newData.health = health;
        newData.localPlayer = localPlayer;
        hitmarkData.Add(newData);
    }

    public void ResistedReceived(bool localPlayer = false)
    {
        HitmarkData newData = new HitmarkData();
        newData.textType = true;
        newData.text = TextManager.Text(TextID.UIGameCombatStatusResist);
        hitmarkData.Add(newData);
    }

    /// <summary>
    /// New statuses go straight to the status component in upper case. Removals wait in
    /// pendingClearNegativeStatus and are upper-cased when Update sends them. Relies on Start
    /// having created negativeStatusComponent.
    /// </summary>
    public void CustomReceived(string statusName, bool active)
    {
        if (active)
        {
            negativeStatusComponent.AddHitmark(statusName.ToUpper());
        }
        else
        {
            pendingClearNegativeStatus.Add(statusName);
        }
    }

    /// <summary>
    /// Both owners are checked in turn, so when both exist the proxy's result, applied last, wins;
    /// Unity's object bool conversion skips missing or destroyed owners.
    /// </summary>
    void UpdateHitmarkHeight()
    {
        if (playerControlClient)
        {
            if(playerControlClient.IsRobot())
            {
                gameObject.transform.localPosition = new Vector2(0.0f, RobotHitmarkYPos);
            }
            else
            {
                gameObject.transform.localPosition = new Vector2(0.0f, VehicleHitmarkYPos);
            }
        }

        if (playerControlProxy)
        {
            if(playerControlProxy.IsRobot())
            {
                gameObject.transform.localPosition = new Vector2(0.0f, RobotHitmarkYPos);
            }
            else
            {
                gameObject.transform.localPosition = new Vector2(0.0f, VehicleHitmarkYPos);
            }
        }
    }

    /// <summary>
    /// Sets up the state every other method relies on, so nothing should call into the emitter
    /// before this runs.
    /// </summary>
    void Start()
    {
        hitmark = NGUITools.AddChild(gameObject, hitmarkStatusPrefab);
        negativeStatusComponent = hitmark.GetComponent<TUUIHitmarkNegativeStatus>();

        playerControlClient = proxyOwner.GetComponentInParents<PlayerControlClient>(true);
        playerControlProxy = proxyOwner.GetComponentInParents<PlayerControlProxy>(true);

        stage1TweenData.alphaFrom = stage1AlphaFrom;
        stage1TweenData.alphaTo = stage1AlphaTo;
        stage1TweenData.positionFrom = stage1PositionFrom;
        stage1TweenData.positionTo = stage1PositionTo;
        
        stage2TweenData.alphaFrom = stage2AlphaFrom;
        stage2TweenData.alphaTo = stage2AlphaTo;
        stage2TweenData.positionFrom = stage2PositionFrom;
        stage2TweenData.positionTo = stage2PositionTo;

        stage3TweenData.alphaFrom = stage3AlphaFrom;
        stage3TweenData.alphaTo = stage3AlphaTo;
        stage3TweenData.positionFrom = stage3PositionFrom;
        stage3TweenData.positionTo = stage3PositionTo;

        stage4TweenData.alphaFrom = stage4AlphaFrom;
        stage4TweenData.alphaTo = stage4AlphaTo;
        stage4TweenData.positionFrom = stage4PositionFrom;
        stage4TweenData.positionTo = stage4PositionTo;
    }

    /// <summary>
    /// Sends deferred status removals once the status object's parent is active, then spawns the
    /// oldest queued mark. Only one entry is handled per frame, so three hits in one frame appear
    /// over three frames, each pushing the earlier ones a stage.
    /// </summary>
    void Update()
    {
        bool hitmarksActive = negativeStatusComponent.transform.parent.gameObject.activeSelf;
        if (pendingClearNegativeStatus.Count > 0 && hitmarksActive)
        {
            foreach(string statusName in pendingClearNegativeStatus)
            {
                negativeStatusComponent.StartRemoveHitmark(statusName.ToUpper());
            }
            pendingClearNegativeStatus.Clear();
        }

        if (hitmarkData.Count > 0)
        {
            HitmarkData hitmark = hitmarkData[0];
        
            // The type flags are checked separately, but each public method sets only one of them.
            if(hitmark.textType)
            {
                HandleTextMark(hitmark.text, hitmark.damageType, hitmark.shield, hitmark.health, hitmark.localPlayer);
            }
            
            if(hitmark.hitType)
            {
                HandleRegularHit(hitmark.damageType, hitmark.shield, hitmark.health, hitmark.lowHealth, hitmark.weaponModifier, hitmark.killingBlow, hitmark.localPlayer);
            }

            if(hitmark.healType)
            {
                HandleHealMark(hitmark.healValue, hitmark.weaponModifier);
            }
        
            hitmarkData.Remove(hitmark);
        }
    }

    /// <summary>
    /// One stage's tween endpoints, shared by all marks in that stage.
    /// </summary>
    class RegularHitmarkTweenData
    {
        public Vector3 positionFrom;
        public Vector3 positionTo;
        public float alphaFrom;
        public float alphaTo;
    }

    /// <summary>
    /// A queued mark; the public methods set exactly one type flag, and unused fields keep their
    /// defaults.
    /// </summary>
    class HitmarkData
    {
        public bool hitType = false;
        public bool healType = false;
        public bool textType = false;

        public ModuleEffect.DamageType damageType;
        public float shield;
        public float health;
        public bool lowHealth;
        public float weaponModifier = 1.0f;
        public bool killingBlow;

        public float healValue;

        public bool localPlayer;

        public string text;
    }
}
