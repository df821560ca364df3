using System;

/// <summary>
/// A request (RQD) waiting for its response (RPD). Complete finishes it, with the response or (on
/// a timeout) without one; the response may only be read once it has finished.
/// </summary>
public class AsyncTaskCompletionSource<RQD, RPD>
{
    private RPD responseData;

    public AsyncTaskCompletionSource(RQD request)
    {
        RequestData = request;
    }

    public RQD RequestData { get; private set; }

    public bool IsFinished { get; private set; }

    public RPD ResponseData
    {
        get
        {
            if (!IsFinished)
                throw new InvalidOperationException("The request has not finished yet.");
            return responseData;
        }
    }

    public void Complete()
    {
        IsFinished = true;
    }

    public void Complete(RPD response)
    {
        responseData = response;
        IsFinished = true;
    }
}
