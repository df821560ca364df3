using System;
using Logging;

/// <summary>
/// A networked behaviour that logs through Logger under the category its subclass names.
/// </summary>
public abstract class LoggableBehaviour<TCategory> : uLink.MonoBehaviour where TCategory : struct, IConvertible
{
    protected abstract TCategory category { get; }

    protected void Log(string format, params object[] args)
    {
        Logger.InfoFormat(category, format, args);
    }
}
