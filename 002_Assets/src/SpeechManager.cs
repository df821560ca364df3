/*
 * Keeps one speech queue per SpeechQueueId so each audience hears one line at a time. A queue's
 * front entry is the speech playing. Update ticks every queue: once the front's component is
 * inactive it is popped, entries past expiry are dropped, and the next is started.
 * SpeechAudioComponent enqueues through QueueSpeech or ForceToTopOfQueue and reads
 * GetPlayingPriority to decide.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class SpeechManager : RegistrySingleton<SpeechManager>
{
	public enum SpeechQueueId
	{
		DEFAULT = 0,
		LOCAL_PLAYER = 1,
		FRIENDLY = 2,
		ENEMY = 3
	}

	private SpeechQueue[] speechQueues;

	private void Awake()
	{
		// Queues are indexed by (int)SpeechQueueId, so the enum values must stay 0..n-1 with no
		// gaps.
		int queueCount = System.Enum.GetNames( typeof( SpeechQueueId ) ).Length;
		speechQueues = new SpeechQueue[queueCount];
		for ( int queueIndex = 0; queueIndex < queueCount; ++queueIndex )
		{
			speechQueues[queueIndex] = new SpeechQueue();
		}
	}

	private void Update()
	{
		foreach ( SpeechQueue speechQueue in speechQueues )
		{
			speechQueue.Update();
		}
	}

	public void QueueSpeech( SpeechAudioComponent speechToPotentiallyQueue, SpeechQueueId queueId )
	{
		speechQueues[ ( int )queueId ].QueueSpeech( speechToPotentiallyQueue );
	}

	public void ForceToTopOfQueue( SpeechAudioComponent speechToQueue, SpeechQueueId queueId )
	{
		speechQueues[( int )queueId].ForceToTopOfQueue( speechToQueue );
	}

	public SpeechAudioComponent.SpeechPriority GetPlayingPriority( SpeechQueueId queueId )
	{
		return speechQueues[( int )queueId].GetPlayingPriority();
	}

	private class SpeechQueue
	{
		public void QueueSpeech( SpeechAudioComponent speechToPotentiallyQueue )
		{
			// Destroyed components compare equal to null in Unity and are pruned before the count
			// checks below.
			RemoveNullEntries();

			queuedSpeech.AddLast( new SpeechQueueEntry( speechToPotentiallyQueue ) );
			speechToPotentiallyQueue.OnQueued();

			// First in the queue, play immediately
			if ( queuedSpeech.Count == 1 )
			{
				var component = queuedSpeech.First.Value.component;
				currentPlayingPriority = component.priority;
				component.StartQueued();
			}
			else if ( queuedSpeech.Count >= 3 )
			{
				Debug.LogWarning( "Long queue for speech: " + speechToPotentiallyQueue + " queue length = " + queuedSpeech.Count );
			}
		}

		public void ForceToTopOfQueue( SpeechAudioComponent speechToQueue )
		{
			RemoveNullEntries();

			// The new entry goes right behind the playing one, which is stopped; the next tick
			// pops the stopped entry and starts the new one.
			if ( queuedSpeech.Count > 0 )
			{
				// Insert directly after first queue entry
				queuedSpeech.AddAfter( queuedSpeech.First, new SpeechQueueEntry( speechToQueue ) );
				speechToQueue.OnQueued();

				// Stop current speech
				queuedSpeech.First.Value.component.Stop( null );
			}
			else
			{
				QueueSpeech( speechToQueue );
			}
		}

		public SpeechAudioComponent.SpeechPriority GetPlayingPriority()
		{
			return currentPlayingPriority;
		}

		private void TickQueue()
		{
			RemoveNullEntries();

			// Pop expired and stopped speech off the queue and then tell the next one in the queue to start.
			if ( ( queuedSpeech.Count > 0 )
				&& !queuedSpeech.First.Value.component.IsComponentActive() )
			{
				queuedSpeech.RemoveFirst();
				// Entries with a positive expiry already in the past are stopped and skipped; an
				// expiry of 0 never expires.
				while( ( queuedSpeech.Count > 0 )
					&& ( queuedSpeech.First.Value.expiryTime > 0 ) && ( queuedSpeech.First.Value.expiryTime < Time.realtimeSinceStartup ) )
				{
					queuedSpeech.First.Value.component.Stop( null );
					queuedSpeech.RemoveFirst();
				}

				RemoveNullEntries();
				if ( queuedSpeech.Count > 0 )
				{
					var component = queuedSpeech.First.Value.component;
					component.StartQueued();
					currentPlayingPriority = component.priority;
				}
				else
				{
					currentPlayingPriority = SpeechAudioComponent.SpeechPriority.NOT_PLAYING;
				}
			}
		}

		public void Update()
		{
			TickQueue();
		}

		private void RemoveNullEntries()
		{
			// Next is read before Remove, because removing detaches the node and clears its links.
			for ( var entryNode = queuedSpeech.First; entryNode != null; )
			{
				var nextNode = entryNode.Next;

				if ( ( entryNode.Value == null )
					|| ( entryNode.Value.component == null ) )
				{
					queuedSpeech.Remove( entryNode );
				}

				entryNode = nextNode;
			}
		}

		private class SpeechQueueEntry
		{
			public SpeechQueueEntry( SpeechAudioComponent component )
			{
				this.component = component;
				// Absolute deadline in realtimeSinceStartup: expiryTime 5 queued at 100 s expires
				// at 105 s; 0 means no expiry.
				expiryTime = component.expiryTime > 0 ? component.expiryTime + Time.realtimeSinceStartup : 0;
			}

			public SpeechAudioComponent component { get; private set; }
			public float expiryTime { get; private set; }
		}

		private LinkedList<SpeechQueueEntry> queuedSpeech = new LinkedList<SpeechQueueEntry>();
		/// <summary>
		/// Starts at LOW rather than NOT_PLAYING; it becomes NOT_PLAYING only once a tick empties
		/// the queue.
		/// </summary>
		private SpeechAudioComponent.SpeechPriority currentPlayingPriority = SpeechAudioComponent.SpeechPriority.LOW;
	}
}
