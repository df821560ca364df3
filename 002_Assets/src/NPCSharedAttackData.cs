/*
 * Shared asset holding a module uid, fire settings and per-stage attack animation, timing, cone
 * and effect data. Users register and unregister through ModuleManager counts keyed by uidModule.
 */
using System;
using UnityEngine;
using WelreLia;

public class NpcSharedAttackData : ScriptableObject
{
    [Serializable]
	public class Stages
	{
		public AnimationData	animStart;
		public AnimationData	animLoop;
		public AnimationData	animExit;		
		
		public float			animDuration;			
		public float			animHitTime;

		public float			ConeAngle;
        public int              ConeMaxTracersPerShot = 1;
        public float            DamageInterval = -1.0f;

		public GameObject		prefab;
		public string			attachPoint;
		public string			impactSound;
	}

	[UidSection.Uid]
	public int uidModule;

    //Move from weapon data
    public WeaponData.FireType FireType;
    public bool MainTargetOnlyModule;
    public float AimTiltAngle = 0.0f;

	public Stages[] stages;

    public void IncrementAssetsUserCount() {
        ModuleManager.IncrementModuleDataInstantiateCount(uidModule);
    }

    public void DecrementAssetsUserCount() {
        // The decrement is skipped when no ModuleManager instance is registered. Each increment
        // needs one matching decrement for the count to return to where it started.
        if (RegistrySingleton<ModuleManager>.instance != null)
        {
            ModuleManager.DecrementModuleDataInstantiateCount(uidModule);
        }
    }
}
