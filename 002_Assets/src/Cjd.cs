using System;
using System.Collections;

/// <summary>
/// Completion flag plus a result that cannot be read before completion.
/// </summary>
public class AsyncResult<RPD>
{
	/// <summary>
	/// Stays default(RPD) when Complete() is called without data.
	/// </summary>
	RPD responseData;
	
	public AsyncResult()
	{
		IsDone = false;
	}
	
	/// <summary>
	/// If true, the responseData is now available and ready to use.
	/// </summary>
	public bool IsDone { get; private set; }
	
	/// <summary>
	/// Once complete with data, returns a reference to the requested data. This can be used with authoritative servers when a client requests data from a server, and then the server provides the data.
	/// Accessing this property before complete will throw an exception.
	/// </summary>
	public RPD ResponseData
	{
		get
		{
			if (!IsDone)
			{
				throw new Exception(this.GetType().Name + " has not finished yet.");
			}
			return responseData;
		}
	}
	
	/// <summary>
	/// Completes the async operation with the provided responseData.
	/// </summary>
	/// <param name="responseData">The data that results from completing a request. In most cases this doesn't need to be used, and complete() can be called without any arguments.</param>
	/// <returns>A reference to this.</returns>
	public AsyncResult<RPD> Complete(RPD responseData)
	{
		this.responseData = responseData;
		IsDone = true;
		return this;
	}
	
	/// <summary>
	/// Completes the async operation.
	/// </summary>
	/// <returns>A reference to this.</returns>
	public AsyncResult<RPD> Complete()
	{
		IsDone = true;
		return this;
	}
	
	/// <summary>
	/// A coroutine that yields until IsDone is true. Startcoroutining this method on a normal class (monobehaviour) will wait until the Async operation is complete.
	/// </summary>
	/// <returns>An enumerator to be used in a coroutine. It will yield until IsDone is true.</returns>
	public IEnumerator WaitUntilDoneCoroutine()
	{
		// Checks once per frame when run as a Unity coroutine. It never ends if Complete is never
		// called.
		while (!IsDone)
		{
			yield return null;
		}
	}
}

public class AsyncRequestResult<RQD, RPD> : AsyncResult<RPD>
{
	/// <summary>
	/// Request data is fixed at construction and cannot be changed afterwards.
	/// </summary>
	public AsyncRequestResult(RQD rqd)
	{
		RequestData = rqd;
	}
	
	/// <summary>
	/// The data provided when the request was made
	/// </summary>
	public RQD RequestData { get; private set; }
}
