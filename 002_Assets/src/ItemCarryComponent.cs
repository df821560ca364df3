/*
 * Tracks which networked object this player carries and mirrors that into the item's HUD locator
 * objective: 1 while carried, 0 once cleared. Each frame the owner can press the held-item action,
 * which sends an InteractDropItem RPC to the server while something is carried.
 */
using UnityEngine;
using uLink;
using WelreLia;

public class ItemCarryComponent : uLink.MonoBehaviour {

	public GameObject ItemCarryJoint;
	private GameObject ItemCarried;
	public float m_CarryHeight = 3.0f;

	public bool IsCarryingAnItem() {
		return (ItemCarried != null);
	}
	
	[RPC]
	void SetCarriedItem(uLink.NetworkViewID carryId) {
		// The unassigned view id means nothing is carried. The previous item's objective is reset
		// before the reference is cleared, because the objective uid is read from that item.
		if (carryId == uLink.NetworkViewID.unassigned) {
			if (ItemCarried) {
				int objectiveUid = ItemCarried.GetComponent<CarryableItem>().HUDLocatorObjective;
				if(objectiveUid.IsUidValid())
				{
					Objectives.SetObjective(objectiveUid, 0);
				}
			}
			ItemCarried = null;
		}
		else {
			uLink.NetworkView newCarryItem = uLink.NetworkView.Find(carryId);
			ItemCarried = newCarryItem.gameObject;

			int objectiveUid = ItemCarried.GetComponent<CarryableItem> ().HUDLocatorObjective;
			if (objectiveUid.IsUidValid ()) 
			{
				Objectives.SetObjective (objectiveUid, 1);
			}
		};
	}

    void Update()
    {
		if (InputManager.IsActionPressed(InputToAction.ActionIndex.HeldItemInteraction, InputToAction.Context.InGame)) {
			DropItem();
		}
    }

    void DropItem()
    {
        if (ItemCarried != null && networkView.isOwner)
        {
			uLink.NetworkView.Get(this).RPC("InteractDropItem", uLink.RPCMode.Server, new object[0]);
        }
    }
}
