/*
 * Completion source for a request that also carries a request id and a timeout time, and can be
 * finished early by timing out.
 */
using System;

using Logging;

public class TimedAsyncTaskCompletionSource<RQD, RPD> : AsyncTaskCompletionSource<RQD, RPD> {
	public TimedAsyncTaskCompletionSource(int requestId, RQD request, DateTime timeoutTime) : this(requestId, request, timeoutTime, null) {
	}

	private Action<TimedAsyncTaskCompletionSource<RQD, RPD>> timeoutAction;

	public TimedAsyncTaskCompletionSource(int requestId, RQD request, DateTime timeoutTime, Action<TimedAsyncTaskCompletionSource<RQD, RPD>> timeoutAction) : base(request) {
		this.requestId = requestId;
		this.timeoutTime = timeoutTime;
		this.timeoutAction = timeoutAction;
		this.hasTimedOut = false;
	}

	public int requestId {
		get; private set;
	}

	public DateTime timeoutTime {
		get; private set;
	}

	public bool hasTimedOut {
		get; private set;
	}
	
	/// <summary>
	/// The callback runs before hasTimedOut is set and before Complete, so inside it hasTimedOut
	/// still reads false; nothing here compares timeoutTime with the clock, so callers decide when
	/// to call TimeOut.
	/// </summary>
	public void TimeOut() {
		if (timeoutAction != null) {
			timeoutAction(this);
		}
		this.hasTimedOut = true;
		this.Complete();
	}
}
