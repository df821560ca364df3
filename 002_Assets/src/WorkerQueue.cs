/*
 * Runs queued actions in order on one dedicated thread. EnqueueTask adds under a lock and signals
 * an AutoResetEvent; the worker swaps the two queues under that lock and runs the batch outside
 * it, so enqueuing never waits on a task.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Logging;

public class WorkerQueue
{
	private readonly Thread worker;
	private volatile object terminateThread;
	private readonly EventWaitHandle wh=new AutoResetEvent(false);
	private Queue<Action> tasks = new Queue<Action>();
	private Queue<Action> tasksCopy = new Queue<Action>();
	private readonly object queuesLocker = new object();

	public WorkerQueue()
	{
		worker = new Thread(Work);
		worker.Start();
	}

	// Stops the worker thread and waits for it to join the calling thread
	public void Dispose()
	{
		terminateThread = new object();
		wh.Set();
		worker.Join();
		wh.Close();
	}

	public void EnqueueTask(Action action)
	{
		lock (queuesLocker)
		{
			tasks.Enqueue(action);
		}
		wh.Set();
	}

	private void Work()
	{
		// Dispose's flag is checked only here, so tasks still queued when it is seen are not run.
		while (terminateThread == null)
		{
			try
			{
				lock (queuesLocker)
				{
					var tmp = tasks;
					tasks = tasksCopy;
					tasksCopy = tmp;
				}

				// Tasks enqueued during this batch go to the other queue, and their Set leaves the
				// event signalled, so the WaitOne below returns at once and the next pass runs
				// them.
				while (tasksCopy.Count > 0)
				{
					try
					{
						var task = tasksCopy.Dequeue();
						task();
					}
					catch (Exception e)
					{
						Logger.ErrorFormat(GameEngineLog.GAME_ENGINE,
								"Exception caught in a worker thread: {0}", e);
					}
				}

				// Sleep the thread if there are no more tasks in this batch
				wh.WaitOne();
			}
			catch (Exception e)
			{
				Logger.ErrorFormat(GameEngineLog.GAME_ENGINE,
						"Exception caught in a worker thread in surprising place,"
						+ " some GameSave data can be lost: {0}", e);
			}
		}
	}
}
