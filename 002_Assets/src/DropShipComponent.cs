/*
 * Runs a networked drop ship through enter, idle and exit phases using its faction's animator.
 * uLink_OnNetworkInstantiate reads the spawn data, sets the faction, picks the animator from the
 * Autobot or Decepticon mesh and chooses the starting phase. Update then advances from Enter to
 * Idle when the enter animation ends, and from Idle to Exit once the Dismiss RPC has set
 * hasBeenDismissed. ChangeState performs each phase's entry work: animation, audio events and the
 * mining beam effect.
 */
using System.Collections.Generic;
using uLink;
using UnityEngine;

public class DropShipComponent : uLink.MonoBehaviour
{
	public class InitialData
	{
		/// <summary>
		/// Network time at which the ship started; SetInitialState compares it with
		/// uLink.Network.time.
		/// </summary>
		public double startTime;

		public Faction faction;

		public Vector3 targetPosition;
	}

	public GameObject miningBeamTimeline;

	public string miningBeamAttach;

	public GameObject miningBeamTarget;

	public string audioTakeOff;

	public string audioFlyAway;

	public string audioIdleLoop;

	private DropShipComponent.InitialData initialData;

	/// <summary>
	/// Stays Enter unless SetInitialState finds that the enter animation would already be over.
	/// </summary>
	private DropShipComponent.State initialState = DropShipComponent.State.Enter;

	private DropShipComponent.State state;

	private bool hasBeenDismissed;

	private BasicAnimator basicAnimator;

	private FactionMeshComponent factionMeshComponent;

	private VisualEffect miningBeamVFX;

	private void Update()
	{
		switch (this.state)
		{
		case DropShipComponent.State.Start:
			this.ChangeState(this.initialState);
			break;
		case DropShipComponent.State.Enter:
			if (!this.basicAnimator.IsPlaying(WelreLia.Animation.Enter))
			{
				this.ChangeState(DropShipComponent.State.Idle);
			}
			break;
		case DropShipComponent.State.Idle:
			if (this.miningBeamVFX && this.miningBeamTarget)
			{
				// The beam is re-aimed at the target's transform on every idle frame.
				this.miningBeamVFX.Target = this.miningBeamTarget.transform;
			}
			// Dismissal is only acted on in Idle, so a Dismiss received during Enter takes effect
			// once the enter animation has finished.
			if (this.hasBeenDismissed)
			{
				this.ChangeState(DropShipComponent.State.Exit);
			}
			break;
		}
	}

	private void ChangeState(DropShipComponent.State state)
	{
		this.state = state;
		switch (state)
		{
		case DropShipComponent.State.Enter:
			this.basicAnimator.PlayAnimation(WelreLia.Animation.Enter);
			if (!this.audioTakeOff.IsNullOrWhiteSpace())
			{
				AudioManager.PostEvent(this.audioTakeOff, base.gameObject);
			}
			if (!this.audioIdleLoop.IsNullOrWhiteSpace())
			{
				AudioManager.PostEvent(this.audioIdleLoop, base.gameObject);
			}
			break;
		case DropShipComponent.State.Idle:
		{
			this.basicAnimator.PlayAnimation(WelreLia.Animation.Idle);
			GameObject mesh = null;
			// Factions other than Autobot and Decepticon leave mesh null.
			if (this.initialData.faction == Faction.AUTOBOT)
			{
				mesh = this.factionMeshComponent.AutobotMesh;
			}
			else if (this.initialData.faction == Faction.DECEPTICON)
			{
				mesh = this.factionMeshComponent.DecepticonMesh;
			}
			if (this.miningBeamTarget)
			{
				GameObject attach = null;
				List<Transform> list = new List<Transform>();
				GameObjectExtensions.AddChildTransformsStartingWithToArray(mesh, this.miningBeamAttach, ref list);
				// The loop keeps the last transform collected, so when several children match the
				// miningBeamAttach prefix the final one is the attach point. When none match,
				// attach stays null.
				foreach (Transform transform in list)
				{
					attach = transform.gameObject;
				}
				this.miningBeamVFX = TimelineVisualEffect.Play(this.miningBeamTimeline, attach, null, TimelineVisualEffect.FreeByOptions.AlwaysFree, 1f, null);
				this.miningBeamTarget.transform.position = this.initialData.targetPosition;
			}
			break;
		}
		case DropShipComponent.State.Exit:
			this.basicAnimator.PlayAnimation(WelreLia.Animation.Exit);
			if (this.miningBeamVFX)
			{
				this.miningBeamVFX.Stop(true, false);
				this.miningBeamVFX = null;
			}
			if (!this.audioFlyAway.IsNullOrWhiteSpace())
			{
				AudioManager.PostEvent(this.audioFlyAway, base.gameObject);
			}
			break;
		}
	}

	private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
	{
		// The spawn data is read back as a DropShipComponent.InitialData, so the instantiating
		// side must write that type.
		this.initialData = info.networkView.initialData.Read<DropShipComponent.InitialData>(new object[0]);
		FactionComponent component = base.GetComponent<FactionComponent>();
		if (component)
		{
			component.faction = FactionUtils.GetGameplayFactionFromFaction(this.initialData.faction);
		}
		this.factionMeshComponent = base.GetComponentInChildren<FactionMeshComponent>();
		if (this.factionMeshComponent)
		{
			if (this.initialData.faction == Faction.AUTOBOT)
			{
				this.basicAnimator = this.factionMeshComponent.AutobotMesh.GetComponent<BasicAnimator>();
			}
			else if (this.initialData.faction == Faction.DECEPTICON)
			{
				this.basicAnimator = this.factionMeshComponent.DecepticonMesh.GetComponent<BasicAnimator>();
			}
		}
		this.SetInitialState();
	}

	private void SetInitialState()
	{
		this.basicAnimator.Initialise();
		// Time elapsed since the ship started, on the network clock. Example: startTime 10,
		// network time 15 and an enter animation length of 3 give 5 > 3, so a client instantiating
		// the ship that late starts in Idle.
		double num = uLink.Network.time - this.initialData.startTime;
		if (num > (double)this.basicAnimator.GetLength(WelreLia.Animation.Enter))
		{
			// Entering Idle posts no audio of its own, so the idle loop is posted here when Enter
			// is skipped.
			if (!this.audioIdleLoop.IsNullOrWhiteSpace())
			{
				AudioManager.PostEvent(this.audioIdleLoop, base.gameObject);
			}
			this.initialState = DropShipComponent.State.Idle;
		}
		this.ChangeState(this.initialState);
		this.basicAnimator.ForceSample();
	}

	[UnityEngine.RPC]
	private void Dismiss()
	{
		this.hasBeenDismissed = true;
	}

	private enum State
	{
		Start,
		Enter,
		Idle,
		Exit
	}
}
