/// <summary>
/// Base for queued job processing: AddJob enqueues work and Update drains it.
/// </summary>
public abstract class JobScheduler
{
    /// <summary>
    /// Enqueues a new job object that will eventually be processed.
    /// </summary>
    /// <param name="calcPs">The job</param>
    /// <param name="instant">if true, processes the job within the call</param>
    public abstract void AddJob(JobScheduler calcPs, bool instant);

    /// <summary>
    /// Processes the next elements in the queue.
    /// </summary>
    public abstract void Update();
}
