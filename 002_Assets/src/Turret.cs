/*
 * Aims and fires a networked turret: serialization reads the target, the active and
 * finished-activating flags and the patrol angle, and each LateUpdate turns the gun, then calls
 * _Update, which fires tracers on a random timer. The gun tracks a target within m_Distance and
 * holds its last aim for a grace period after losing one. Otherwise it patrols by sweeping local
 * yaw between plus and minus m_patrolAngle, or faces a rest point ahead. OnFire launches the
 * projectile, optional cone tracers, muzzle flash, sound and animation. SetTurretActive toggles
 * state, and on the server an energon turret shuts down when its time runs out.
 */
using System.Collections;
using UnityEngine;
using Fabric;

public class Turret : uLink.MonoBehaviour
{
    [AudioEventField("", false)]
    public string m_KillStingMusic;
    [AudioEventField("", false)]
    public string m_KillStingVO;
    [AudioEventField("", false)]
    public string m_KillStingFX;
		
    public GameObject   m_GunObj;
    public GameObject   m_GunObjEnd;
    public GameObject   m_Target;
    public GameObject   m_WeaponProjectile;

    /// <summary>
    /// Gates both the energon countdown and target tracking in LateUpdate; set from the stream, or
    /// true in Awake when starting active.
    /// </summary>
    bool m_finishedActivating = false;
    bool m_isActive = false;
    /// <summary>
    /// Seconds of active time left; -1 until Awake or SetTurretActive fills it from
    /// m_timeToBeActive.
    /// </summary>
    float m_timeLeft = -1f;
    uLink.NetworkViewID  targetID = uLink.NetworkViewID.unassigned;
    /// <summary>
    /// Time.time when a held target was dropped, 0 while one is held; LateUpdate keeps the last aim
    /// until m_timeAfterTargetLost seconds after it.
    /// </summary>
    float m_timeTargetLost = 0f;
    /// <summary>
    /// Its magnitude exceeds any m_Distance, so assigning it to dstDir forces LateUpdate into the
    /// patrol or rest branch.
    /// </summary>
    Vector3 m_maxVector = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    /// <summary>
    /// World-space vector from the gun to its aim point, written by LateUpdate and read by _Update
    /// as the firing direction.
    /// </summary>
    Vector3 dstDir = Vector3.zero;
    public float        m_TurretSpeed = 4;
    public float        m_FireRate = 1.0f;
    public float        m_Distance = 20;
    public float        m_ProjectileSpeed = 40;
    public float        m_inactiveLookAtDistance = 10;
    public bool         m_startActive = true;
    public bool         m_requiresEnergon = true;
    public float        m_timeToBeActive = 30;
    public float        m_timeAfterTargetLost = 30;
    public float        m_patrolAngle = 55f;
    public float        m_patrolSpeed = 1f;
    public float        m_patrolErrorDistance = 2f;
    public float m_TracerMinRate = 0.05f;
    public float m_TracerMaxRate = 0.25f;
    float m_TracerTimer = 0;
    public int m_ConeMaxTracersPerShot = 5;
    public float m_ConeAngle;

    [talneria.ObjectiveId]
    public int              m_moduleGuid;

    [AudioEventField("", false)]
    public string           m_rotatingSoundEffect = "Object/FactionTurret/[ActiveFaction]_Rotating";
    [AudioEventField("", false)]
    public string           m_firingSoundEffect = "Object/FactionTurret/[ActiveFaction]_Firing";
    [AudioEventField("", false)]
    public string           m_activatingSoundEffect = "Object/FactionTurret/[ActiveFaction]_Activate";
    [AudioEventField("", false)]
    public string           m_deactivatingSoundEffect = "Object/FactionTurret/[ActiveFaction]_Deactivate";
    [AudioEventField("", false)]
    public string           m_targetSoundEffect = "Object/[ActiveFaction]_Turret/Target";

    public TurretType m_turretType = TurretType.BUILDING_TURRET;

    MultiPointRaycast   m_MultiPointRaycast;
    bool firingSoundEffectStarted = false;

    void _Update()
    {
        // No target or inactive: the firing sound stops and nothing fires this frame.
        if (m_Target == null || !m_isActive)
        {
            StopFiringSoundEffect();
            return;
        }

        // Tracers need to have their end point in the right place before we
        // can send the RPC that creates them.. so we need to do this every
        // update.

        bool UpdateProjectileEndPoint = false;
        Projectile p = m_WeaponProjectile.GetComponent<Projectile>();
        if (p != null)
        {
            if (p.m_Type == Projectile.Type.Tracer)
            {
                UpdateProjectileEndPoint = true;
            }
        }

        // This loop fires only tracer projectiles; other types are never fired from here.
        if (UpdateProjectileEndPoint)
        {
            m_TracerTimer -= Time.deltaTime;
            // With the defaults of 0.05 and 0.25, a tracer fires every 0.05 to 0.25 seconds while
            // a target is held.
            if (m_TracerTimer <= 0)
            {
                Vector3 gunObjEndPosition = m_GunObjEnd.transform.position;
                Vector3 dirN = dstDir.normalized;
                OnFire(gunObjEndPosition, dirN);
            }
        }
    }

    [RPC]
    void OnFire(Vector3 weaponPos, Vector3 dirToFire)
    {
        m_TracerTimer = Random.Range(m_TracerMinRate, m_TracerMaxRate);

        ModuleData Module = ModuleManager.GetModule(m_moduleGuid);

        Projectile p = m_WeaponProjectile.GetComponent<Projectile>();
        if (p != null)
        {
            if (p.m_Type == Projectile.Type.Tracer)
            {
                GameObject projectileVFXPrefab = null;
                GameObject impactVFXPrefab = null;
                if (Module)
                {
                    projectileVFXPrefab = Module.m_ProjectileVFXPrefab;
                    impactVFXPrefab = Module.m_ImpactVFXPrefab;
                }

                Vector3 endPos = weaponPos;
                // The ray end: with m_Distance 20, the point 20 units along the normalized
                // direction.
                endPos += (dirToFire.normalized * m_Distance);
                float Distance = m_Distance;

                RaycastHit hit;
                bool result = PhysicsExtension.RaycastIgnoreFaction(weaponPos, endPos, FactionProvider.GetFaction(gameObject), out hit);
                if (result)
                {
                    // Measured to the hit collider's transform origin, not the hit point, less
                    // 0.5; an origin 12.5 units away gives 12. Only values between 0 and
                    // m_Distance shorten the tracer.
                    float DistToHit = (hit.collider.transform.position - weaponPos).magnitude - 0.5f;
                    if (DistToHit < Distance && DistToHit > 0)
                    {
                        Distance = DistToHit;
                    }
                }

                Projectile.Launch(gameObject, m_WeaponProjectile, weaponPos, Vector3Extensions.AlignToDir(dirToFire),
                                    Distance, m_Target, m_moduleGuid, false, result, projectileVFXPrefab,
                                    null, impactVFXPrefab, null, null, null, null);

                // Extra cone tracers need a nonzero angle and a maximum above 1.
                if (m_ConeAngle != 0 && m_ConeMaxTracersPerShot > 1)
                {
                    int nTracersToCreate = 1;
                    // With a maximum of 2 exactly one extra tracer is made; from 3 up,
                    // Random.Range's exclusive upper bound gives 1 to the maximum, for example 1
                    // to 5 for 5.
                    if (m_ConeMaxTracersPerShot >= 3)
                    {
                        nTracersToCreate = Random.Range(1, m_ConeMaxTracersPerShot + 1);
                    }

                    // Spreads the extra tracers over half the fire interval: fire rate 1 with 4
                    // tracers gives 0.125 seconds between each.
                    float delay = m_FireRate / (float) nTracersToCreate * 0.5f;
                    StartCoroutine(CreateTracers(nTracersToCreate, delay, weaponPos, Vector3Extensions.AlignToDir(dirToFire).eulerAngles, projectileVFXPrefab));
                }
            }
            else
            {
                Projectile.Launch(gameObject, -1, m_WeaponProjectile, weaponPos, Vector3Extensions.AlignToDir(dirToFire), m_moduleGuid, false,
                                0, 0.0f, 1.0f, 1.0f, false, null, null, false);
            }
        }
        else
        {
            Projectile.Launch(gameObject, -1, m_WeaponProjectile, weaponPos, Vector3Extensions.AlignToDir(dirToFire), m_moduleGuid, false,
                                0, 0.0f, 1.0f, 1.0f, false, null, null, false);
        }

        if (Module && Module.m_MuzzleFlashVFXPrefab)
        {
            GameObject muzzleFlashBone = GameObjectExtensions.FindChildGameObjectByName(gameObject, "BulletSpawnPoint");
            VisualEffect.Play(Module.m_MuzzleFlashVFXPrefab, muzzleFlashBone, null, 0);
        }

        // Posts the play event only once, until StopFiringSoundEffect clears the flag.
        if (!firingSoundEffectStarted && !m_firingSoundEffect.IsNullOrWhiteSpace())
        {
            firingSoundEffectStarted = true;
            AudioManager.PostEvent(m_firingSoundEffect, ActionType.PlaySound, this.gameObject);
        }

        // Sends PlayAnimation to every component on this object and its children; missing
        // receivers are ignored.
        BroadcastMessage("PlayAnimation", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Fires one cone tracer after delay, then restarts itself with one fewer, so n tracers come
    /// delay seconds apart; dirToFire holds Euler angles here, not a direction.
    /// </summary>
    IEnumerator CreateTracers(int nTracersToCreate, float delay, Vector3 startPos, Vector3 dirToFire, GameObject projectileVFXPrefab)
    {
        yield return new WaitForSeconds(delay);
        // create tracer
        float spread = m_ConeAngle * 0.5f;
        // With m_ConeAngle 10, this adds -5 to 5 degrees to pitch and yaw; roll stays unchanged.
        Vector3 newDir = dirToFire + new Vector3(Random.Range(-spread, spread), Random.Range(-spread, spread), 0);
        Quaternion rot = new Quaternion();
        rot.eulerAngles = newDir;
        Projectile.LaunchTracerNoTarget(gameObject, m_WeaponProjectile, startPos, rot,
                                        m_Distance, m_moduleGuid, false, false, projectileVFXPrefab,
                                        null, null, null, null, null, null, null);

        nTracersToCreate -= 1;
        if (nTracersToCreate > 0)
        {
            StartCoroutine(CreateTracers(nTracersToCreate, delay, startPos, dirToFire, projectileVFXPrefab));
        }
    }

    /// <summary>
    /// Reads target ID, active flag, finished-activating flag and patrol angle in that order, which
    /// must match the writer.
    /// </summary>
    void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We only expect to receive updates on the client..
            Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Shouldn't be writing on the client!");
        }
        else
        {
            targetID = stream.Read<uLink.NetworkViewID>();
            // The loss time is stamped only when a target was actually held, so repeated empty IDs
            // don't push the grace period back.
            if (targetID == uLink.NetworkViewID.unassigned)
            {
                // no target, so set the time so we start looking harder...
				if (m_Target != null)
				{
                	m_timeTargetLost = Time.time;
				}
				m_Target = null;
			}
			else
			{
                // An ID that resolves to no local view is handled like no target.
                uLink.NetworkView nV = uLink.NetworkView.Find(targetID);
                if (nV)
				{
                    if (m_Target != nV.gameObject && !m_targetSoundEffect.IsNullOrWhiteSpace())
					{
                        AudioManager.PostEvent(m_targetSoundEffect, this.gameObject);
					}

                    m_Target = nV.gameObject;
					m_timeTargetLost = 0;
				}
				else
				{
					if (m_Target != null)
					{
						m_timeTargetLost = Time.time;
					}
					m_Target = null;
				}
			}

			bool isActive = stream.Read<bool>();
			m_finishedActivating = stream.Read<bool>();

            if (isActive != m_isActive)
            {
                SetTurretActive(isActive);
                if (isActive)
				{
                    if (!m_activatingSoundEffect.IsNullOrWhiteSpace())
                    {
                        AudioManager.PostEvent(m_activatingSoundEffect, ActionType.PlaySound, this.gameObject);
                    }
                }
                else
                {
                    if (!m_deactivatingSoundEffect.IsNullOrWhiteSpace())
                    {
                        AudioManager.PostEvent(m_deactivatingSoundEffect, ActionType.PlaySound, this.gameObject);
                    }
                }
            }
            m_patrolAngle = stream.Read<float>();
        }
    }

    void StartFiringSoundEffect()
    {
        if (firingSoundEffectStarted)
        {
            return;
        }
        firingSoundEffectStarted = true;
        AudioManager.PostEvent(m_firingSoundEffect, ActionType.PlaySound, this.gameObject);
    }

    void StopFiringSoundEffect()
    {
        if (!firingSoundEffectStarted)
        {
            return;
        }
        firingSoundEffectStarted = false;
        AudioManager.PostEvent(m_firingSoundEffect, ActionType.StopSound, this.gameObject);
    }

    void _OnDestroy()
    {
        StopFiringSoundEffect();
    }

    /// <summary>
    /// A turret that starts active counts as already activated and begins with a full
    /// m_timeToBeActive lifetime.
    /// </summary>
    void Awake()
    {
        m_isActive = m_startActive;
		if (m_isActive)
		{
			m_finishedActivating = true;
			m_timeLeft = m_timeToBeActive;
		}
		
        m_MultiPointRaycast = GetComponent<MultiPointRaycast>();
        if (m_MultiPointRaycast == null)
        {
            m_MultiPointRaycast = this.gameObject.AddComponent<MultiPointRaycast>();
        }
        GameModeManager.OnGameModeManagerStateChanged += GameModeManagerStateChanged;
    }

    void GameModeManagerStateChanged(GameModeManagerState state)
    {
        // Game over deactivates the turret; SetTurretActive only warns if it is already off.
        if (state == GameModeManagerState.GameOver)
        {
            SetTurretActive(false);
        }
    }

    public void SetActiveTarget(GameObject target)
    {
        m_timeTargetLost = 0;
        m_Target = target;
    }

    public void ClearTarget()
    {
        if (m_Target != null)
        {
			m_timeTargetLost = Time.time;
		}
		
        m_Target = null;
    }

    void OnDrawGizmosSelected()
    {
    }

    public void OnDisabled( HealthAdjustInfo player )
    {
        SetTurretActive( false );
    } 

    public void OnEnabled( HealthAdjustInfo player )
    {
        SetTurretActive( true );
    } 
    public void SetTurretActive(bool isActive)
    {
        // Repeated values are ignored with a warning, so activation side effects run only on a
        // real change.
        if (m_isActive == isActive)
        {
            Logging.Logger.Warning(GameLog.GAME_COMPONENTS, gameObject + " already has active set to: " + isActive);
            return;
        }
        m_isActive = isActive;
        if (m_isActive)
        {
            m_timeLeft = m_timeToBeActive;
            if ( uLink.Network.isClient )
            {
                // SendMessage reaches only components on this GameObject, not children, and only
                // on clients; no receiver is required.
                SendMessage("DisallowInteract", SendMessageOptions.DontRequireReceiver);
                SendMessage("SetObjectsActive", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
			 if (uLink.Network.isClient)
			{
                SendMessage("AllowInteract", SendMessageOptions.DontRequireReceiver);
                SendMessage("SetObjectsInactive", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public bool IsActive()
    {
        return m_isActive;
    }

    /// <summary>
    /// Maps both angles into -180..180, takes the difference and clamps it to 89 degrees per step.
    /// For instance, current 350 becomes -10, and target 120 gives a difference of 130, clamped to
    /// 89, so the result is 79.
    /// </summary>
    float GetRollingValue(float current, float target)
    {
        current = current > 180 ? current - 360 : current;
        target = target > 180 ? target - 360 : target;
        float Angle = target - current;
        float newInAngle = Angle % 360;
        float lim = 89;
        newInAngle = Mathf.Clamp(newInAngle, -lim, lim);
        return current + newInAngle;
    }

    void LateUpdate()
    {
        // Keeps the serialized patrol angle within -180..180; 200 becomes 180.
        if (Mathf.Abs(m_patrolAngle) > 180)
        {
            m_patrolAngle = m_patrolAngle > 0 ? 180 : -180;
        }
        GameModeManager GameModeManager = GameModeManager.Get();
        if (GameModeManager == null)
        {
            return;
        }

        // The lifetime only drains once activation has finished; every peer counts down, but only
        // the server switches the turret off, and clients follow the serialized flag.
        if (m_requiresEnergon && m_finishedActivating)
        {
            m_timeLeft -= Time.deltaTime;
            if (m_timeLeft < 0 && uLink.Network.isServer)
            {
                SetTurretActive(false);
            }
        }

        if (m_finishedActivating)
        {
            if (m_Target)
            {
                Vector3 targetCentre = FindTarget.GetTargetCentre(m_Target);
                dstDir = targetCentre - m_GunObj.transform.position;
            }
            else if (Time.time > m_timeTargetLost + m_timeAfterTargetLost)
            {
                dstDir = m_maxVector;
            }
        }
        else
        {
            dstDir = m_maxVector;
        }

        // Also taken for a target farther than m_Distance, which the turret then ignores; dstDir
        // becomes the vector to a rest point m_inactiveLookAtDistance ahead.
        if (dstDir.magnitude > m_Distance)
        {
            dstDir = transform.position + transform.forward * m_inactiveLookAtDistance - m_GunObj.transform.position;
            float angle = Vector3.Angle(dstDir, Vector3.forward);

            bool isRaidable = GameModeManager.GameMode != null ? GameModeManager.GameMode.isRaidable : false;
            // In raidable modes, patrolling happens only while a raid is active; otherwise the gun
            // turns to the rest point.
            bool canBePatrolled = !isRaidable || (isRaidable && GameModeManager.RaidManager.IsRaidActive());

            if (m_finishedActivating && canBePatrolled)
            {
                angle = m_patrolAngle;
                Vector3 euler = m_GunObj.transform.localRotation.eulerAngles;

                // GetRollingValue limits each target yaw to 89 degrees from the current one, and
                // Lerp eases toward it at deltaTime times m_patrolSpeed.
                Quaternion lookRotation = Quaternion.Euler(0, GetRollingValue(euler.y, angle), 0);

                Quaternion smoothedLook = Quaternion.Lerp(m_GunObj.transform.localRotation, lookRotation, Time.deltaTime * m_patrolSpeed);
                m_GunObj.transform.localRotation = smoothedLook;

                // If we're within some distance of our patrol angle then turn it around
                if (Mathf.Abs(euler.y - (angle + 360f) % 360f) < m_patrolErrorDistance)
                {
                    if (!m_rotatingSoundEffect.IsNullOrWhiteSpace())
                    {
                        AudioManager.PostEvent(m_rotatingSoundEffect, this.gameObject);
                    }
                    m_patrolAngle = -m_patrolAngle;
                }
            }
            else
            {
                Quaternion lookRotation = Quaternion.LookRotation(dstDir);
                Quaternion smoothedLook = Quaternion.Slerp(m_GunObj.transform.rotation, lookRotation, Time.deltaTime * m_TurretSpeed);
                m_GunObj.transform.rotation = smoothedLook;
            }
        }
        else
        {
            // Target within range: slerp the gun's world rotation toward it at m_TurretSpeed.
            Quaternion lookRotation = Quaternion.LookRotation(dstDir);
            Quaternion smoothedLook = Quaternion.Slerp(m_GunObj.transform.rotation, lookRotation, Time.deltaTime * m_TurretSpeed);
            m_GunObj.transform.rotation = smoothedLook;
        }

        // Runs after aiming so firing uses this frame's dstDir.
        _Update();
    }

    public void OnDisable()
    {
        GameModeManager.OnGameModeManagerStateChanged -= GameModeManagerStateChanged;

        _OnDestroy();
    }
}
