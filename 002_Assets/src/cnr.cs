/*
 * Runs queued iterators on one below-normal-priority background thread, one request at a time,
 * picking the highest priority each time. It records progress and completion in volatile fields
 * that other threads can poll. QueueRequest starts the thread only when none is active. The thread
 * clears isActive under the same lock once the queue is empty, so a later request starts a fresh
 * thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class BundleThread
{
    public class Request
    {
        public volatile int priority;
        public volatile bool isDone;
        public volatile float progress;
        public volatile IEnumerator<float> iterator;
    }

    /// <summary>
    /// Read and written only under the requests lock, together with the list.
    /// </summary>
    private static bool isActive;
    private static LinkedList<Request> requests = new LinkedList<Request>();

    public static Request QueueRequest(
        int priority,
        IEnumerator<float> iterator)
    {
        var request = new Request {
            priority = priority,
            iterator = iterator,
        };
        lock (requests) {
            requests.AddLast(request);
            if (!isActive) {
                new Thread(RunAsThread) {
                    Name = "BundleThread",
                    Priority = ThreadPriority.BelowNormal,
                }.Start();
                isActive = true;
            }
        }
        return request;
    }

    private static void RunAsThread()
    {
        IEnumerator coroutine = Coroutine();
        try {
            // Drives the coroutine in a tight loop, so each yield returns straight back here.
            while (coroutine.MoveNext()) { }
        } finally {
            if (coroutine is System.IDisposable) {
                ((System.IDisposable)coroutine).Dispose();
            }
        }
    }

    private static IEnumerator Coroutine()
    {
        yield return null;
        var timeslicer = new TimeSlicer(0.1f);
        while (true) {
            Request chosenRequest;
            lock (requests) {
                var chosenEntry = requests.First;
                if (chosenEntry == null) {
                    isActive = false;
                    break;
                }
                var entry = chosenEntry.Next;
                while (entry != null) {
                    // The strict comparison keeps the earliest-queued request among equal
                    // priorities.
                    if (entry.Value.priority > chosenEntry.Value.priority) {
                        chosenEntry = entry;
                    }
                    entry = entry.Next;
                }
                chosenRequest = chosenEntry.Value;
                requests.Remove(chosenEntry);
            }
            while (true) {
                if (timeslicer.ShouldYield) {
                    yield return null;
                    timeslicer.Yielded();
                }
                // An exception ends only this request: it is logged, and the request is still
                // marked done with progress left at its last value.
                try {
                    if (!chosenRequest.iterator.MoveNext()) {
                        break;
                    }
                    chosenRequest.progress = chosenRequest.iterator.Current;
                } catch (System.Exception exception) {
                    Debug.LogException(exception);
                    break;
                }
            }
            if (chosenRequest.iterator is System.IDisposable) {
                try {
                    ((System.IDisposable)chosenRequest.iterator).Dispose();
                } catch (System.Exception exception) {
                    Debug.LogException(exception);
                }
            }
            // Set last, after disposal, so a poller that sees it finds the iterator finished.
            chosenRequest.isDone = true;
        }
    }
}
