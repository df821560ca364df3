/*
 * A hidden object standing for a mining site. Its state (active flag, remaining lifetime, probe
 * count) arrives by RPC and is read through getters. When OverrideVisible is set, visibility
 * follows the active flag rather than the requested status and also drives the
 * LocatorHUDComponent. It keeps a list of sphere colliders that mark probe exclusion areas, and it
 * draws a unit wire cube gizmo, green when active and red otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using WelreLia;

public class MiningSite : HiddenObject
{
    public const float REL_SPAWN_RADIUS = 0.6f;

    public float lifetime = 0; //probes probally shouldn't be in the mine when it runs out ...
    public bool infiniteYield = false;
    public bool autoActivate = false;
	[UidSection.Uid]
	public int probePlacedObjective;
	[UidSection.Uid]
	public int energonExtractedObjective;
	public float baseExtractRate;

	public int maxProbes;

    public bool destroyOnDeplete = false;
    public EnergonType energonType;
	
	bool isActive = false;

    float remainingLifetime;
    int numProbes;

    private List<SphereCollider> probeExclusionAreas = new List<SphereCollider>();

    public bool OverrideVisible = false;

    [RPC]
    private void SetMiningSiteActive(bool active)
    {
        isActive = active;
    }
	
    void OnDrawGizmos()
    { 
        // The matrix puts the unit cube in the site's local space, so the gizmo shows the object's
        // position, rotation and scale.
        Gizmos.matrix = this.transform.localToWorldMatrix;
        if(isActive){
            Gizmos.color = Color.green;
        }else{
            Gizmos.color = Color.red;
        }
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
    }
	
	[RPC]
	public override void SetVisible(bool status)
	{
        // With the override, status is ignored: an active site is shown and an inactive one is
        // hidden, HUD included.
        if (OverrideVisible) {
            if (isActive) {
                LocatorHUDComponent hud = this.GetComponent<LocatorHUDComponent>();;
                if (hud) {
                    hud.isVisible = true;
                }
                base.SetVisible(true);
            } else {
                LocatorHUDComponent hud = this.GetComponent<LocatorHUDComponent>();
                if (hud) {
                    hud.isVisible = false;
                }
                base.SetVisible(false);
            }
        }
        else {
            base.SetVisible(status);
        }
    }

	[RPC]
	public override void Ping()
	{
		base.Ping();
	}

	[RPC]
	public override void HidePing()
	{
		base.HidePing();
	}

	[RPC]
	public override void SetVisibleToAll(bool status)
	{
		base.SetVisibleToAll(status);
	}

    [RPC]
    private void SetRemainingYield(float remaining)
    {
        remainingLifetime = remaining;
    }

    public float GetRemainingLifetime()
    {
        return remainingLifetime;
    }

    [RPC]
    private void SetNumProbes(int probes)
    {
        numProbes = probes;
    }



    public override float GetHiddenObjectScale()
    {
        // Every site reports the same constant 0.6, whatever its size.
        return REL_SPAWN_RADIUS;
    }
	
	public override bool IsActive()
	{
		return isActive;
	}

    public int GetNumProbes() 
    {        
        return numProbes ;
    }

    public List<SphereCollider> GetProbeExclusionAreas()
    {
        return probeExclusionAreas;
    }
    public void AddProbeExclusionArea(SphereCollider area) {
        probeExclusionAreas.Add(area);    
    }

    public void AddProbeExclusionAreas(GameObject exclusionEntity)
    {
        // Passing true includes inactive children, so disabled colliders are registered too. The
        // list does not check for duplicates, so adding the same entity twice stores each collider
        // twice.
        SphereCollider[] colliders = exclusionEntity.GetComponentsInChildren<SphereCollider>(true);
        foreach (SphereCollider collider in colliders) {
            probeExclusionAreas.Add(collider);
        }
    }

    public void RemoveProbeExclusionArea(SphereCollider area) {
        probeExclusionAreas.Remove(area);    
    }

    public void RemoveProbeExclusionAreas(GameObject exclusionEntity)
    {
        // List.Remove drops only the first matching entry, so a collider added twice needs two
        // removals.
        SphereCollider[] colliders = exclusionEntity.GetComponentsInChildren<SphereCollider>(true);
        foreach (SphereCollider collider in colliders) {
            probeExclusionAreas.Remove(collider);
        }
    }
}
