using System;

/// <summary>
/// Base of the game's own exceptions that wrap the exception that caused them; the message is the
/// cause's message.
/// </summary>
public class BaseException : Exception
{
    public BaseException(Exception innerException)
        : base(innerException != null ? innerException.Message : null, innerException)
    {
    }
}
