/*
 * Picks hit-reaction animations and impact effects from inspector tables keyed by weapon type and
 * damage. BuffetAnimData entries are filtered by weapon, damage ceiling and the special, stun and
 * immobilise flags. PlayAnimation then draws one of the chosen entry's animations by weight and
 * plays it on the animator. WeaponDamageBasedVfx walks the entries that list the weapon and takes
 * the first damage band containing the damage, else an entry-level or default timeline.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class BuffetAnimData
{
	#region Editor
		
	/// <summary>
	/// An empty Weapon list makes this entry apply to any weapon.
	/// </summary>
	public WeaponType[] Weapon = new WeaponType[] {};
	/// <summary>
	/// Exclusive ceiling: damage must be strictly below it for the entry to qualify.
	/// </summary>
	public float MaxDamage = 100.0f;
	
	public bool ForSpecialWeapon = false;
	public bool ForStun = false;
	public bool ForImmobalize = false;
	
	public WeightAnim[] WeightAnims = new WeightAnim[] {};

	[System.Serializable]
	public class WeightAnim
	{
		public WelreLia.Animation BuffetAnim;
		public int Weight = 1;
	}
	
	#endregion
	
	// get random anim
	public static bool PlayWeaponDamageAnim(BasicAnimator animator, BuffetAnimData[] buffetAnimDatas, 
	                                        WeaponType weapon, float damage, bool special, ref WelreLia.Animation buffetAnim)
	{
		// Among matching entries the lowest MaxDamage wins. With ceilings 50 and 100, a hit of 40
		// uses the 50 entry and a hit of 70 uses the 100 entry. With no match, false is returned
		// and buffetAnim is left unchanged.
		BuffetAnimData data = buffetAnimDatas
			.Where(x => (x.Weapon.Length == 0 || x.Weapon.Count(w => w == weapon) > 0) &&
			       		damage < x.MaxDamage &&
			       		x.ForSpecialWeapon == special &&
			       		x.ForImmobalize == false &&
			       		x.ForStun == false)
			.OrderBy(h => h.MaxDamage)
			.FirstOrDefault();
	
		return PlayAnimation(animator, data, ref buffetAnim);
	}
	
	public static bool PlayStunAnim(BasicAnimator animator, BuffetAnimData[] buffetAnimDatas)
	{
		// Weapon and damage are ignored; the first flagged entry in array order is used, and the
		// played animation is kept only in a local.
		BuffetAnimData data = buffetAnimDatas
			.Where(e => e.ForStun == true)
			.FirstOrDefault();
		
		WelreLia.Animation anim = WelreLia.Animation.Empty;
		return PlayAnimation(animator, data, ref anim);
	}
	
	public static bool PlayImmobalizeAnim(BasicAnimator animator, BuffetAnimData[] buffetAnimDatas)
	{
		BuffetAnimData data = buffetAnimDatas
				.Where(e => e.ForImmobalize == true)
				.FirstOrDefault();
		
		WelreLia.Animation anim = WelreLia.Animation.Empty;
		return PlayAnimation(animator, data, ref anim);
	}
	
	public static bool PlayAnimation(BasicAnimator animator, BuffetAnimData data, ref WelreLia.Animation playedAnim)
	{
		if (data == null)
		{
			return false;
		}
		
		// Weights are summed so that a roll from 1 to the total falls in exactly one animation's
		// cumulative range.
		int totalWeight = 0;
		foreach(WeightAnim weight in data.WeightAnims)
		{
			totalWeight += weight.Weight;
		}
		
		// No anims or no positive weight means nothing can be picked.
		if (totalWeight <= 0)
		{
			return false;
		}
		
		// The integer Random.Range excludes its upper bound, hence the +1. With weights 1 and 3
		// the roll is 1 to 4: a 1 picks the first animation and 2 to 4 pick the second.
		int rand = Random.Range(1, totalWeight + 1);
		
		int rightIndex = -1;
		totalWeight = 0;
		for( rightIndex = 0; rightIndex < data.WeightAnims.Length; ++rightIndex)
		{
			totalWeight += data.WeightAnims[rightIndex].Weight;
			if (rand <= totalWeight)
			{ break; } 
		}
		
		// rightIndex is the index of the chosen anim.
		playedAnim = data.WeightAnims[rightIndex].BuffetAnim;
		animator.PlayAnimation(playedAnim);
		return true;
	}
}

[System.Serializable]
public class WeaponDamageBasedVfx
{
	#region Editor
	
	public WeaponDamageVfx[] WeaponDamageVfxs = new WeaponDamageVfx[] {};
	public GameObject DefaultVfxTimeline;
	
	[System.Serializable]
	public class WeaponDamageVfx
	{
		/// <summary>
		/// Unlike BuffetAnimData, an empty list here matches no weapon, because PlayVfx needs the
		/// weapon to appear in it.
		/// </summary>
		public WeaponType[] Weapon = new WeaponType[] {};
		public DamageVfx[] Damage = new DamageVfx[] {};
		public GameObject VfxTimeline;
	}
	
	[System.Serializable]
	public class DamageVfx
	{
		public float MinDamage;
		public float MaxDamage;
		public GameObject VfxTimeline;
	}
	
	#endregion
	
	public void PlayVfx(WeaponType weapon, float damage, GameObject owner)
	{
		// Later matching entries overwrite the timeline with their own VfxTimeline until a damage
		// band matches and stops the loop.
		GameObject vfxTimeline = DefaultVfxTimeline;
		IEnumerable<WeaponDamageVfx> weaponDamageVfxs = WeaponDamageVfxs.Where(
			x => x.Weapon.Count(w => w == weapon) > 0);
		
		foreach (WeaponDamageVfx weaponDamage in weaponDamageVfxs)
		{
			if (weaponDamage.VfxTimeline != null)
			{
				vfxTimeline = weaponDamage.VfxTimeline;
			}
			
			// Bands are open at MinDamage and closed at MaxDamage. With bands 0–50 and 50–100, a
			// hit of 50 uses the first band and 50.1 the second; overlapping bands resolve to the
			// lowest MinDamage.
			DamageVfx damageVfx = weaponDamage.Damage.Where(x => damage > x.MinDamage && damage <= x.MaxDamage)
				.OrderBy(g => g.MinDamage)
				.FirstOrDefault();
			
            // NOTE: we need only first suitable damage vfx. 
			if (damageVfx != null && damageVfx.VfxTimeline != null)
			{
				vfxTimeline = damageVfx.VfxTimeline;
				break;
			}
		}
	
		// With no default, no entry timeline and no matching band, nothing plays.
		if (vfxTimeline != null)
		{
			VisualEffect.Play(vfxTimeline, owner);
		}
	}
}
