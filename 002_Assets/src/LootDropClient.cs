/*
 * Runs a client-side loot pickup that is ejected by physics and settles; once a live local player
 * qualifies, it flies to them and reports the item to Owner. LifeTime counts down every frame, and
 * the object is destroyed at zero only while autodestroy is true. AttemptCollect clears
 * autodestroy, so a pickup that is in flight cannot expire. The spawner must set Owner, Item and
 * LifeTime, since collection reads them.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class LootDropClient : MonoBehaviour
{
	private void Start()
	{
		// Elapsed time is later measured as initialLifetime minus LifeTime.
		this.initialLifetime = this.LifeTime;
		base.GetComponent<SphereCollider>().radius = this.pickupRadius;
		base.rigidbody.drag = this.ejectDrag;
	}

	private void Update()
	{
		if (this.Collector != null)
		{
			// The flight waits until 0.5 seconds after spawn; with a LifeTime of 30 it starts once
			// LifeTime drops below 29.5.
			if (this.initialLifetime - this.LifeTime > this.immediatePickupDelay)
			{
				if (!this.collectAnimRunning)
				{
					this.StartCollectAnim();
				}
				Vector3 target = this.Collector.transform.position + this.collectTargetOffset;
				// Speed rises by 10 per second, reaching the 50 cap after 5 seconds.
				this.collectSpeed = Mathf.MoveTowards(this.collectSpeed, this.collectSpeedMax, Time.deltaTime * this.collectSpeedAccel);
				Vector3 position = Vector3.MoveTowards(base.rigidbody.position, target, Time.deltaTime * this.collectSpeed);
				base.rigidbody.MovePosition(position);
				// The target is one unit above the collector; RequireReceiver logs an error if
				// nothing in Owner's hierarchy handles the message.
				if (Vector3.Distance(position, target) < 0.5f)
				{
					this.Owner.BroadcastMessage("OnLootDropCollected", this.Item, SendMessageOptions.RequireReceiver);
					// With autodestroy on and LifeTime at zero, the check below destroys the
					// object in this same frame.
					this.autodestroy = true;
					this.LifeTime = 0f;
					if (!StringExtensions.IsNullOrWhiteSpace(this.pickupAudio))
					{
						AudioManager.PostEvent(this.pickupAudio, base.gameObject, null);
					}
				}
			}
		}
		else if (!base.rigidbody.isKinematic)
		{
			// The drop settles when its rigidbody sleeps or after 4 seconds; solid colliders are
			// then disabled, leaving the trigger for pickup.
			if (base.rigidbody.IsSleeping() || this.LifeTime < this.initialLifetime - 4f)
			{
				base.rigidbody.isKinematic = true;
				foreach (Collider collider in base.GetComponentsInChildren<Collider>())
				{
					if (!collider.isTrigger)
					{
						collider.enabled = false;
					}
				}
			}
			else if (base.rigidbody.velocity.y < 0f)
			{
				base.rigidbody.drag = 0f;
			}
		}
		this.LifeTime -= Time.deltaTime;
		// While autodestroy is off, LifeTime can go below zero without destroying the object.
		if (this.LifeTime <= 0f && this.autodestroy)
		{
			if (this.pickupVfxPrefab)
			{
				UnityEngine.Object.Instantiate(this.pickupVfxPrefab, base.transform.position, Quaternion.identity);
			}
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
	}

	public void OnTriggerEnter(Collider a)
	{
		this.TriggerCheck(a);
	}

	private void TriggerCheck(Collider a)
	{
		if (this.Collector != null)
		{
			return;
		}
		GameObject gameObject = a.gameObject;
		// Only the local player, tagged "Player", can start a pickup.
		if (gameObject && gameObject.tag == "Player" && ReferenceExtensions.IsLocalPlayer(gameObject))
		{
			this.AttemptCollect(gameObject);
		}
	}

	public void AttemptCollect(GameObject a)
	{
		if (this.Collector != null)
		{
			return;
		}
		HealthComponent healthComponent = a.GetComponent<HealthComponent>();
		if (healthComponent == null)
		{
			// Falls back to parents for a collider on a child object.
			healthComponent = GameObjectExtensions.GetComponentInParents<HealthComponent>(a, true);
		}
		if (healthComponent != null && healthComponent.IsAlive)
		{
			bool flag = true;
			if (this.Item.itemType == LootItem.ItemType.Energon)
			{
				EnergonStoreComponent energonStoreComponent = a.GetComponent<EnergonStoreComponent>();
				if (energonStoreComponent == null)
				{
					energonStoreComponent = GameObjectExtensions.GetComponentInParents<EnergonStoreComponent>(a, true);
				}
				// When the energon store is full the drop is left alone; since OnTriggerEnter
				// fires only on entry, the player must leave and come back.
				if (energonStoreComponent && energonStoreComponent.IsEnergonStoreFull())
				{
					flag = false;
				}
			}
			if (flag)
			{
				this.Collector = a;
				this.autodestroy = false;
			}
		}
	}

	public void DestroyNow()
	{
		// The object is destroyed on the next Update, even during a collect flight.
		this.autodestroy = true;
		this.LifeTime = 0f;
	}

	private void StartCollectAnim()
	{
		// Making it kinematic with no collisions stops physics from fighting MovePosition.
		base.gameObject.rigidbody.isKinematic = true;
		base.gameObject.rigidbody.detectCollisions = false;
		base.gameObject.rigidbody.drag = 0f;
		this.collectSpeed = 0f;
		this.collectAnimRunning = true;
	}

	public GameObject Collector { get; private set; }

	public GameObject Owner { private get; set; }

	public LootItem Item { private get; set; }

	public float LifeTime { private get; set; }

	public GameObject pickupVfxPrefab;

	public string pickupAudio;

	/// <summary>
	/// NonSerialized means values set in the inspector are ignored and these defaults always apply.
	/// </summary>
	[System.NonSerialized]
	public float pickupRadius = 8f;

	[System.NonSerialized]
	public float ejectDrag = 2.5f;

	[System.NonSerialized]
	public float collectSpeedMax = 50f;

	[System.NonSerialized]
	public float collectSpeedAccel = 10f;

	private float immediatePickupDelay = 0.5f;

	private bool autodestroy = true;

	private bool collectAnimRunning;

	private float collectSpeed;

	private Vector3 collectTargetOffset = new Vector3(0f, 1f, 0f);

	private float initialLifetime;
}
