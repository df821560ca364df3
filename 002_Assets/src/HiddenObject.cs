/*
 * Controls how a hidden object reveals itself. Discovery turns on its radar marker and spawns a
 * scaled reveal effect, and hiding stops that effect. A ping shows the HUD icon and radar marker,
 * and a separate reveal-to-all state spawns or destroys another effect. Start caches the
 * RadarMarker and LocatorHUDComponent that the other methods use. Subclasses can override
 * activity, the scale used for effects, and the public reveal methods.
 */
using Logging;
using UnityEngine;
using Fabric;

public class HiddenObject : uLink.MonoBehaviour
{
	public GameObject revealedVfxPrefab;

	public GameObject revealedAllVfxPrefab;

	public string revealAudio;

	public bool alwaysVisibleToAll;

	/// <summary>
	/// Set only through SetVisibleToAll. IsVisible treats it as visible even when isVisible is
	/// false.
	/// </summary>
	private bool isVisibleToAll;

	private GameObject revealedVfx;

	private GameObject revealedAllVfxObject;

	/// <summary>
	/// Guards Discovered and Hide, so the reveal effect is spawned once per discovery and stopped
	/// once.
	/// </summary>
	private bool isVisible;
	public virtual bool IsActive()
	{
		return true;
	}

	private void Start()
	{
		this.radarMarker = (RadarMarker)base.GetComponent(typeof(RadarMarker));
		if (!this.radarMarker)
		{
			Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
			{
				"mining site has no RadarMarker component",
				this
			});
		}
		this.hudIcon = (LocatorHUDComponent)base.GetComponent(typeof(LocatorHUDComponent));
		if (this.hudIcon)
		{
			// The HUD icon starts hidden until Ping shows it.
			this.hudIcon.Hide();
		}
	}

	public void Discovered()
	{
		if (!this.isVisible)
		{
			this.radarMarker.enabled = true;
			this.isVisible = true;
			this.revealedVfx = (UnityEngine.Object.Instantiate(this.revealedVfxPrefab, base.transform.position, base.transform.rotation) as GameObject);
			// The same scale is applied to the effect transform and to each ParticleScaler; the
			// base class returns 1.
			float num = this.GetHiddenObjectScale();
			// Parenting first keeps the effect with the object, so the localScale set next is
			// relative to this transform.
			this.revealedVfx.transform.parent = base.transform;
			this.revealedVfx.transform.localScale = Vector3.one * num;
			this.revealedVfx.SetActive(true);
			ParticleScaler[] componentsInChildren = this.revealedVfx.GetComponentsInChildren<ParticleScaler>();
			foreach (ParticleScaler particleScaler in componentsInChildren)
			{
				particleScaler.particleScale = num;
			}
			// An empty event name skips the sound.
			if (this.revealAudio != string.Empty)
			{
				AudioManager.PostEvent(this.revealAudio, base.gameObject, null);
			}
		}
	}

	public void Hide()
	{
		if (this.isVisible)
		{
			this.radarMarker.enabled = false;
			if (this.hudIcon)
			{
				this.hudIcon.Hide();
			}
			this.isVisible = false;
			// The effect is not destroyed here. Its particles are stopped, DoContinue(false) is
			// called on it, and the reference is dropped, so the next Discovered spawns a new one.
			ParticleSystem[] componentsInChildren = this.revealedVfx.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				particleSystem.Stop();
			}
			this.revealedVfx.GetComponent<VFX_AnimationEventControl>().DoContinue(false);
			this.revealedVfx = null;
		}
	}

	public bool IsVisible()
	{
		return this.isVisible || this.isVisibleToAll;
	}

	public virtual void SetVisible(bool visible)
	{
		if (visible)
		{
			this.Discovered();
		}
		else
		{
			this.Hide();
		}
	}

	public virtual void Ping()
	{
		if (this.hudIcon)
		{
			this.hudIcon.Show();
		}
		// This checks only for null, so an empty name is still posted, unlike in Discovered.
		if (this.revealAudio != null)
		{
			AudioManager.PostEvent(this.revealAudio, base.gameObject, null);
		}
		// The marker stays on until HidePing or Hide turns it off.
		this.radarMarker.enabled = true;
	}

	public virtual void HidePing()
	{
		// While the object is discovered, the marker and HUD icon are left alone, so ending a ping
		// does not hide a discovered object.
		if (!this.isVisible)
		{
			if (this.hudIcon)
			{
				this.hudIcon.Hide();
			}
			this.radarMarker.enabled = false;
		}
	}

	public virtual void SetVisibleToAll(bool visibleToAll)
	{
		// Repeating the current value does nothing, so the effect is created at most once each
		// time the state switches on.
		if (visibleToAll == this.isVisibleToAll)
		{
			return;
		}
		this.isVisibleToAll = visibleToAll;
		if (this.isVisibleToAll)
		{
			if (this.revealedAllVfxPrefab)
			{
				this.revealedAllVfxObject = (UnityEngine.Object.Instantiate(this.revealedAllVfxPrefab, base.transform.position, base.transform.rotation) as GameObject);
				if (this.revealedAllVfxObject)
				{
					this.revealedAllVfxObject.transform.parent = base.transform;
					float num = this.GetHiddenObjectScale();
					this.revealedAllVfxObject.transform.localScale = Vector3.one * num;
					ParticleScaler[] componentsInChildren = this.revealedAllVfxObject.GetComponentsInChildren<ParticleScaler>();
					foreach (ParticleScaler particleScaler in componentsInChildren)
					{
						particleScaler.particleScale = num;
					}
					this.revealedAllVfxObject.SetActive(true);
					ParticleSystem particleSystem = this.revealedAllVfxObject.GetComponentInChildren<ParticleSystem>();
					if (particleSystem)
					{
						// The particle start size is half the object's x scale; for example,
						// localScale.x 6 gives size 3.
						particleSystem.startSize = base.transform.localScale.x / 2f;
					}
					else
					{
						Logger.ErrorFormat<GameLog>(GameLog.MINING, "Failed to find ParticleSystem in hidden object revealed-to-all VFX prefab. Prefab is {0}", new object[]
						{
							this.revealedAllVfxObject.name
						});
					}
				}
				else
				{
					Logger.Error<GameLog>(GameLog.MINING, new object[]
					{
						"Failed to instantiate hidden object revealed-to-all VFX"
					});
				}
			}
			else
			{
				Logger.Error<GameLog>(GameLog.MINING, new object[]
				{
					"Hidden object has no revealed-to-all VFX prefab defined"
				});
			}
		}
		else if (this.revealedAllVfxObject)
		{
			// Switching off destroys the effect outright, unlike Hide, which only stops particles.
			UnityEngine.Object.Destroy(this.revealedAllVfxObject);
			this.revealedAllVfxObject = null;
		}
	}

	public virtual float GetHiddenObjectScale()
	{
		return 1f;
	}

	/// <summary>
	/// The player argument is ignored, so visibility is the same for every player.
	/// </summary>
	public bool IsVisibleTo(uLink.NetworkPlayer player)
	{
		return this.IsVisible();
	}

	private LocatorHUDComponent hudIcon;

	private RadarMarker radarMarker;
}
