/*
 * Loads the module and upgrade data named by the module ids and attaches them as children at
 * Start. LaunchProjectile, an RPC, spawns the module's projectile prefab at the given position and
 * rotation. It then overrides the projectile's motion: v becomes the speed along the rotation's
 * forward axis and a becomes the parabolic fall factor.
 */
using UnityEngine;
using WelreLia;

public class ProjectileLauncher : uLink.MonoBehaviour
{
	[Ids]
	public int module;

	private GameObject projectile;

	[Ids]
	public int moduleupgrade;

	[Ids]
	public int launchObjective;

	public int launchValue;

	public float launchInterval;

	public float speed = 200f;

	public GameObject targetareaA;

	public GameObject targetareaB;

	public GameObject targetareaC;

	private GameObject target;

	public string targetTag;

	public bool debugLaunchNow;

	private void Start()
	{
		// A zero id means no module, and an id the manager can't resolve is skipped, so Start
		// attaches zero, one or two children.
		if (this.module != 0)
		{
			ModuleData module = ModuleManager.GetModule(this.module);
			if (module)
			{
				InstantiateUtils.InstantiateAsChild<ModuleData>(this, ref module);
			}
		}
		if (this.moduleupgrade != 0)
		{
			ModuleData module2 = ModuleManager.GetModule(this.moduleupgrade);
			if (module2)
			{
				InstantiateUtils.InstantiateAsChild<ModuleData>(this, ref module2);
			}
		}
	}

	[RPC]
	private void LaunchProjectile(Vector3 launchPosition, Quaternion launchRotation, float v, float a)
	{
		// This guard uses UidUtils.IsUidValid, not the nonzero test that Start uses.
		if (UidUtils.IsUidValid(this.module))
		{
			ModuleData module = ModuleManager.GetModule(this.module);
			GameObject gameObject = Projectile.Launch(base.gameObject, -1, module.m_ProjectilePrefab, launchPosition, launchRotation, this.module, false, 0, 0f, 1f, 1f, false, null, null, false);
			if (gameObject)
			{
				Projectile component = gameObject.GetComponent<Projectile>();
				if (component)
				{
					component.m_ParabolicFallFactor = a;
					component.m_UseVelocity = true;
					// The velocity is the launch rotation's forward direction scaled by v; for
					// example an identity rotation and v = 50 give (0, 0, 50).
					component.m_Velocity = launchRotation * Vector3.forward * v;
				}
			}
		}
	}
}
