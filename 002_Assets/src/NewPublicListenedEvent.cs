/*
 * Event with at most one listener. EmitEvent passes the parameter to that listener's EventFired
 * and logs any exception instead of letting it propagate; with no listener, emitting only writes a
 * debug log.
 */
using System;
using Logging;

public class NewPublicListenedEvent<TListener, TEventParameter, TLoggerCategory> : IListenedEvent<TListener, TEventParameter> where TListener : class, IEventListener<TEventParameter> where TLoggerCategory : struct, IConvertible {
	/// <summary>
	/// Null means that no listener is registered.
	/// </summary>
	protected TListener eventListener;

	protected TLoggerCategory loggerCategory;

	public NewPublicListenedEvent(TLoggerCategory category) {
		this.loggerCategory = category;
	}

	public void RegisterListener(TListener listener) {
		// A second registration logs an error but still replaces the earlier listener.
		if (this.eventListener != null) {
			Logger.Error<TLoggerCategory>(loggerCategory, new object[] {
				string.Concat(listener, " tries to register but another Listener was already registered! ", this.eventListener)
			});
		}
		Logger.DebugConcat<TLoggerCategory>(loggerCategory, new object[] {
			"RegisterListener ",
			listener
		});
		this.eventListener = listener;
	}

	public void UnregisterListener(TListener listener) {
		// Only the listener currently registered clears the slot; any other is logged and ignored.
		if (this.eventListener == listener) {
			this.eventListener = null;
		} else {
			Logger.Error<TLoggerCategory>(loggerCategory, new object[] {
				"This Listener was not registered!" + listener
			});
		}
		Logger.DebugConcat<TLoggerCategory>(loggerCategory, new object[] {
			"UnregisterListener ",
			this
		});
	}

	public virtual void EmitEvent(TEventParameter parameter) {
		Logger.DebugConcat<TLoggerCategory>(loggerCategory, new object[] {
			"Emit Event ",
			parameter,
			(this.eventListener == null) ? " no listener " : " has listener "
		});
		try {
			if (this.eventListener != null) {
				this.eventListener.EventFired(parameter);
			}
		} catch (Exception ex) {
			Logger.ErrorConcat<TLoggerCategory>(loggerCategory, new object[] {
				"Exception thrown while calling listener ",
				this.eventListener,
				" ",
				ex.ToString()
			});
		}
	}
}
