/*
 * Exception base class that reports the message and stack trace of the exception it wraps as if
 * they were its own.
 */
using System;

public abstract class WrappedException : Exception
{
    private readonly string innerStackTrace;

    private readonly string originalMessage;

    protected WrappedException(Exception inner)
    {
        this.innerStackTrace = inner.StackTrace;
        // When wrapping another wrapper, its stored message is taken, so a chain of wrappers keeps
        // the innermost message.
        this.originalMessage = ((inner is WrappedException) ? (inner as WrappedException).originalMessage : inner.Message);
    }

    public override string Message
    {
        get
        {
            return this.originalMessage;
        }
    }

    public string LocalStackTrace
    {
        get
        {
            return base.StackTrace;
        }
    }

    public override string StackTrace
    {
        get
        {
            // Joins the inner trace with the local trace minus its first line; if the local trace
            // has no newline, IndexOf returns -1, and adding 1 gives 0, which keeps the whole
            // trace.
            return this.innerStackTrace + this.LocalStackTrace.Substring(this.LocalStackTrace.IndexOf(Environment.NewLine, StringComparison.Ordinal) + 1);
        }
    }
}
