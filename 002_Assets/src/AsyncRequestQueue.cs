/*
 * Tracks pending requests, each keyed by an increasing integer id and given a deadline, until they
 * are completed or expire. QueueRequest assigns the id, lets the caller build request data from
 * it, stamps a deadline from the current time and appends the request to a shared list.
 * CompleteRequest looks a request up by id or by predicate, completes it, runs an optional
 * callback and then drops it from the list. Deadlines take effect only when TimeoutRequests is
 * called, so the owner must call it periodically.
 */
using Logging;
using System;
using System.Collections.Generic;

public sealed class AsyncRequestQueue<T1, T2> : System.Collections.IEnumerable, IEnumerable<AsyncRequest<T1, T2>>
{
	/// <summary>
	/// Starts at 1 and grows by one per queued request. Ids are never reused, even after a request
	/// completes or times out.
	/// </summary>
	int nextRequestId = 1;
	List<AsyncRequest<T1, T2>> pendingRequests = new List<AsyncRequest<T1, T2>>();

    IEnumerator<AsyncRequest<T1, T2>> IEnumerable<AsyncRequest<T1, T2>>.GetEnumerator()
    {
        foreach (var request in pendingRequests)
        {
            yield return request;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return ((IEnumerable<AsyncRequest<T1, T2>>)this).GetEnumerator();
    }

	/// <summary>
	/// The creator callback gets the new id before the request exists, so the id can be embedded in
	/// the request data; if the callback is null the data stays default(T1). The timeout is in
	/// seconds: a 5 queued at 12:00:00 gives a deadline of 12:00:05.
	/// </summary>
	public AsyncRequest<T1, T2> QueueRequest(Func<int, T1> requestDataCreateAction, int timeout, Action<AsyncRequest<T1, T2>> timeoutAction)
	{
		int requestId = nextRequestId++;
		var requestData = default(T1);
		
		if (requestDataCreateAction != null)
		{
			requestData = requestDataCreateAction(requestId);
		}
		
		AsyncRequest<T1, T2> request = new AsyncRequest<T1, T2>(requestId, requestData, DateTime.Now.AddSeconds(timeout), timeoutAction);
		pendingRequests.Add(request);
		
		return request;
	}
	
	public AsyncRequest<T1, T2> FindRequest(int requestId)
	{
		return FindRequest(req => req.requestId == requestId);
	}
	
	public AsyncRequest<T1, T2> FindRequest(Predicate<AsyncRequest<T1, T2>> pred)
	{
		// List.Find returns the first match in insertion order, or null when nothing matches.
		return pendingRequests.Find(pred);
	}
	
	public void CompleteRequest(int requestId, T2 responseData)
	{
		CompleteRequest(requestId, responseData, null);
	}
	
	public void CompleteRequest(int requestId, T2 responseData, Action<T1, T2> requestComplete)
	{
		AsyncRequest<T1, T2> request = pendingRequests.Find(req => req.requestId == requestId);
		
		// An unknown id only logs a warning and returns, whereas the predicate overload below
		// throws.
		if (request == null)
		{
			Logger.WarningConcat(LibraryLog.ASYNC, new object[] { "Could not find request with id: ", requestId, " ResponseData: ", responseData.ToString() });
			return;
		}
		
		CompleteRequest(request, responseData, requestComplete);
	}
	
	public void CompleteRequest(Predicate<AsyncRequest<T1, T2>> search, T2 responseData)
	{
        AsyncRequest<T1, T2> request = pendingRequests.Find(search);
		
		if (request == null)
		{
			throw new Exception("Could not find request with predicate " + search);
		}
		
		CompleteRequest(request, responseData);
	}
	
	void CompleteRequest(AsyncRequest<T1, T2> request, T2 responseData)
	{
        CompleteRequest(request, responseData, null);
    }

	/// <summary>
	/// Complete runs first so that ResponseData is already set when the callback reads it. Removal
	/// runs last, so the request is still in the list while the callback runs.
	/// </summary>
	void CompleteRequest(AsyncRequest<T1, T2> request, T2 responseData, Action<T1, T2> requestComplete)
	{
		request.Complete(responseData);
		if (requestComplete != null)
		{
			requestComplete(request.RequestData, request.ResponseData);
		}
		bool removeResult = pendingRequests.Remove(request);
		
		if (!removeResult)
		{
			Logger.Warning(LibraryLog.ASYNC, "Unable to remove pending " + request.GetType().Name + ". " + request + " could not be found.");
		}
	}
	
	public void TimeoutRequests()
	{
		DateTime now = DateTime.Now;
		
		// A single now is captured, so every request is checked against the same instant. Each
		// request whose deadline is at or before it gets TimeOut before RemoveAll drops it.
		pendingRequests.RemoveAll(req =>
		{
			if (now >= req.timeoutTime)
			{
				req.TimeOut();
				return true;
			}
			
			return false;
		});
	}
	
	public int Count()
	{
		return pendingRequests.Count;
	}
}
