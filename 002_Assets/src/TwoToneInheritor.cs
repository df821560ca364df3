/*
 * Copies the two-tone colours of the effect's source (or owner, when useSourceRatherThanOwner is
 * off) onto child renderer materials. The lookup goes TimelineChild, parent Timeline, that object,
 * then its WeaponVisualData's MaterialManager or its own. Any missing link returns early and is
 * retried next Update. After one success it stops until OnDisable rearms it for the next use.
 */
using UnityEngine;

public class TwoToneInheritor : MonoBehaviour {

    public bool useSourceRatherThanOwner = true;
	bool hasRun = false;

	void Update()
	{
		if (hasRun == true)
			return;

		TimelineChild tlc = GetComponent<TimelineChild>();
		if (!tlc)
			return;

		Timeline tl = tlc.parent;
		if (!tl)
			return;

		GameObject owner = tl.owner;
        if (useSourceRatherThanOwner)
            owner = tl.source;

		if (!owner)
			return;

		MaterialManager materialManager;

        WeaponVisualData weaponData = owner.GetComponent<WeaponVisualData>();
        if (weaponData)
            materialManager = weaponData.m_MaterialManager;
        else
		    materialManager = owner.GetComponent<MaterialManager>();

		if (!materialManager)
			return;

		Color ownerColourA = materialManager.m_TwoToneColourA;
		Color ownerColourB = materialManager.m_TwoToneColourB;

        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers)
		{
            if (renderer.material.HasProperty("_TwoToneColorA"))
            {
                renderer.material.SetColor("_TwoToneColorA", ownerColourA);
                renderer.material.SetColor("_TwoToneColorB", ownerColourB);
            }
		}


		hasRun = true;

	}

	void OnDisable()
	{
		hasRun = false;
	}
	
}
