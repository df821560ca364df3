/*
 * Fabric audio component that sends play requests through SpeechManager's per-audience queues.
 * PlayInternal filters by local or remote ownership, picks a queue from ownership and faction, and
 * uses the queue mode and priorities to drop, interrupt, queue or play at once. The pending
 * instance and its fades are stored until SpeechManager calls OnQueued and later StartQueued.
 * StartQueued plays the instance and points the owner's TalkAnimator at its AudioSource.
 */
using UnityEngine;
using AudioSourceWrapper = AudioComponentInstance;

using System.Collections;

[RequireComponent( typeof( Fabric.EventListener ) )]
[AddComponentMenu( "Fabric/Components/SpeechAudioComponent" )]
public class SpeechAudioComponent : Fabric.FabricComponent
{
	public enum SpeechPlayMode
	{
		ALWAYS,
		LOCAL_ONLY,
		REMOTE_ONLY,
	}

	public enum SpeechQueueMode
	{
		// Queue to be played, do not play till everything queued before has expired
		QueueNormally,
		// Interrupt any playing messages of lower priority and then queue
		InterruptQueueIfHigherPriority,
		// Play immediately if higher priority than what is currently playing, otherwise drop
		DiscardIfQueueHigherPriority,
		// Play immediately when triggered, regardless of what is currently playing
		IgnoreQueue,
	}

	override protected void OnInitialise( bool isInspectorCalled = false )
	{
		base.OnInitialise( isInspectorCalled );
	}

	public SpeechPlayMode play = SpeechPlayMode.ALWAYS;
	public SpeechQueueMode queue = SpeechQueueMode.QueueNormally;
	public SpeechPriority priority = SpeechPriority.NORMAL;
	public float expiryTime = 0f;

	internal override void PlayInternal( ComponentInstance zcomponentInstance_, float playFadeInTime, float calcCurve, bool fromNetworkRpc )
	{
		// An object counts as local when a PlayerControlClient is found from its parent game
		// object upward; with no parent game object it counts as remote.
		bool isLocalObject = zcomponentInstance_._parentGameObject != null && zcomponentInstance_._parentGameObject.GetComponentInParents<PlayerControlClient>( true ) != null;

		if ( play == SpeechPlayMode.LOCAL_ONLY && !isLocalObject )
			return;

		if ( play == SpeechPlayMode.REMOTE_ONLY && isLocalObject )
			return;

		if ( queue == SpeechQueueMode.IgnoreQueue )
		{
			StoreQueued( zcomponentInstance_ );
			// Plays at once with the component's own fade fields, not the passed-in ones, but
			// still records the instance.
			base.PlayInternal( zcomponentInstance_, _fadeInTime, _fadeInCurve, fromNetworkRpc );
		}
		else
		{
			SpeechManager.SpeechQueueId queueId = DetermineQueueId( isLocalObject, zcomponentInstance_._parentGameObject );
			// Priorities compare by numeric value; when the playing priority is not above this
			// one, Discard mode falls through to normal queueing below.
			if ( queue == SpeechQueueMode.DiscardIfQueueHigherPriority && RegistrySingleton<SpeechManager>.instance.GetPlayingPriority( queueId ) > priority )
			{
				return;
			}

			// Interrupts only when strictly higher; equal or lower priority also falls through to
			// normal queueing.
			if ( queue == SpeechQueueMode.InterruptQueueIfHigherPriority && RegistrySingleton<SpeechManager>.instance.GetPlayingPriority( queueId ) < priority )
			{
				StoreQueued( zcomponentInstance_ );
				RegistrySingleton<SpeechManager>.instance.ForceToTopOfQueue( this, queueId );
			}
			else
			{
				// With the default expiryTime of 0 this always queues; a negative expiry queues
				// only when the queue reports NOT_PLAYING, and otherwise the request is dropped.
				if ( ( expiryTime >= 0 ) || ( RegistrySingleton<SpeechManager>.instance.GetPlayingPriority( queueId ) == SpeechPriority.NOT_PLAYING ) )
				{
					StoreQueued( zcomponentInstance_ );
					RegistrySingleton<SpeechManager>.instance.QueueSpeech( this, queueId );
				}
			}
		}
	}

	// Stored variables until the play call has made it up the queue
	private float queuedFadeInTime;
	private float queuedFadeInCurve;
	private ComponentInstance queuedZComponentInstance;

	/// <summary>
	/// A component holds one pending instance, so a newer request marks the older one Stopped;
	/// every queue entry for this component later starts whichever instance was stored last.
	/// </summary>
	private void StoreQueued( ComponentInstance zcomponentInstance_ )
	{
		if ( queuedZComponentInstance != null )
		{
			queuedZComponentInstance._componentStatus = Fabric.ComponentStatus.Stopped;
		}

		queuedFadeInTime = _fadeInTime;
		queuedFadeInCurve = _fadeInCurve;

		queuedZComponentInstance = zcomponentInstance_;
	}

	/// <summary>
	/// SpeechManager calls this right after adding an entry, which may be well before StartQueued
	/// runs.
	/// </summary>
	public void OnQueued()
	{
		SetComponentActive( true );

		queuedZComponentInstance._componentStatus = Fabric.ComponentStatus.Playing;
	}

	internal override void StopInternal( ComponentInstance zcomponentInstance_, bool isAnimationState, float playFadeOutTime, float calcCurve, double stopAtDspTime = 0 )
	{
		// Passes 0 in place of the caller's stopAtDspTime.
		base.StopInternal( zcomponentInstance_, isAnimationState, playFadeOutTime, calcCurve, 0 );
	}

	public void StartQueued()
	{
		// Runs when this component's entry reaches the front of its queue, using the fades
		// captured at request time.
		base.PlayInternal( queuedZComponentInstance, queuedFadeInTime, queuedFadeInCurve, false );
		AudioSource playingAudioSource = FindAudioSource( queuedZComponentInstance );

		if ( !playingAudioSource )
		{
			Debug.LogError( "No audio source component found from " + this );
			return;
		}

		// Also drive the talk animation
		if ( _parentComponent != null )
		{
			GameObject parentObject = queuedZComponentInstance._parentGameObject;
			if ( parentObject )
			{
				TalkAnimator talkAnimator = parentObject.GetComponentInChildren<TalkAnimator>();
				if ( talkAnimator )
				{
					talkAnimator.target = playingAudioSource;
				}
			}
			else
			{
				Debug.LogError( "SpeechAudioComponent:StopInternal No parentObject of queuedZComponentInstance found, cannot play speech" );
			}
		}
	}

	private AudioSource FindAudioSource( ComponentInstance zcomponentInstance_ )
	{
		// Depth-first: returns this instance's AudioSource if it is a wrapper holding one,
		// otherwise the first one found among non-null children in order, otherwise null.
		if ( zcomponentInstance_ is AudioSourceWrapper )
		{
			AudioSource audioSource = ( ( AudioSourceWrapper )zcomponentInstance_ )._audioSource;
			if ( audioSource != null )
			{
				return audioSource;
			}
		}

		foreach ( ComponentInstance childInstance in zcomponentInstance_.childInstances )
		{
			if ( childInstance == null )
				continue;

			AudioSource as_ = FindAudioSource( childInstance );
			if ( as_ != null )
			{
				return as_;
			}
		}

		return null;
	}

	private static SpeechManager.SpeechQueueId DetermineQueueId( bool isLocalObject, GameObject objectReference )
	{
		// Local objects go to LOCAL_PLAYER; other objects go to FRIENDLY or ENEMY when both
		// factions are known; DEFAULT covers a null object or an unknown faction.
		SpeechManager.SpeechQueueId queueId = SpeechManager.SpeechQueueId.DEFAULT;
		if ( isLocalObject )
		{
			queueId = SpeechManager.SpeechQueueId.LOCAL_PLAYER;
		}
		else if ( objectReference != null )
		{
			var playerFaction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction( true );
			var objectFaction = FactionProvider.GetFaction( objectReference );

			if ( playerFaction != Faction.UNKNOWN && objectFaction != Faction.UNKNOWN )
			{
				queueId = ( objectFaction == playerFaction ) ? SpeechManager.SpeechQueueId.FRIENDLY : SpeechManager.SpeechQueueId.ENEMY;
			}
		}

		return queueId;
	}

	public enum SpeechPriority
	{
		NOT_PLAYING = 0,// Not playing anything
		LOW = 1,		// Can be queued up over
		NORMAL = 2,		// If this gets queued it will not be cut off for anything NORMAL or LOW
		HIGH = 3,		// High, only cut off by something higher
	}
}
