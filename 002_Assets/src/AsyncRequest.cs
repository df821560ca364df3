using System;

/// <summary>
/// One pending request of an AsyncRequestQueue: its id and data, when it times out, and the
/// response once it completes. The response can be read only after the request completed.
/// </summary>
public class AsyncRequest<T1, T2>
{
    public readonly int requestId;
    public readonly DateTime timeoutTime;
    private readonly Action<AsyncRequest<T1, T2>> timeoutAction;
    private T2 responseData;
    private bool completed;

    public T1 RequestData { get; private set; }

    public T2 ResponseData
    {
        get
        {
            if (!completed)
            {
                throw new InvalidOperationException("Request " + requestId + " has not finished");
            }
            return responseData;
        }
    }

    public AsyncRequest(int requestId, T1 requestData, DateTime timeoutTime, Action<AsyncRequest<T1, T2>> timeoutAction)
    {
        this.requestId = requestId;
        this.RequestData = requestData;
        this.timeoutTime = timeoutTime;
        this.timeoutAction = timeoutAction;
    }

    public void Complete(T2 responseData)
    {
        this.responseData = responseData;
        completed = true;
    }

    /// <summary>Calls the timeout action with this request.</summary>
    public void TimeOut()
    {
        if (timeoutAction != null)
        {
            timeoutAction(this);
        }
    }

    public override string ToString()
    {
        return "request " + requestId;
    }
}
