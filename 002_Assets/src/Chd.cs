using System;

/// <summary>
/// One pending request of an AsyncRequestQueue: its id and data, when it times out, and the
/// response once it completes.
/// </summary>
public class Chd<T1, T2>
{
    public readonly int requestId;
    public readonly DateTime timeoutTime;
    private readonly Action<T1> timeoutAction;

    public T1 RequestData { get; private set; }
    public T2 ResponseData { get; private set; }

    public Chd(int requestId, T1 requestData, DateTime timeoutTime, Action<T1> timeoutAction)
    {
        this.requestId = requestId;
        this.RequestData = requestData;
        this.timeoutTime = timeoutTime;
        this.timeoutAction = timeoutAction;
    }

    public void Complete(T2 responseData)
    {
        ResponseData = responseData;
    }

    public void TimeOut()
    {
        if (timeoutAction != null)
        {
            timeoutAction(RequestData);
        }
    }
}
