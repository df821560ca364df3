/*
 * Event that keeps a list of listeners and calls each one's EventFired with the emitted parameter,
 * in registration order. Registering a listener already in the list, or unregistering one that is
 * absent, logs an error and leaves the list unchanged. Membership uses List.Contains, so the
 * listener type's equality decides what counts as a duplicate.
 */
using System;
using System.Collections.Generic;
using Logging;

public class PublicListenedEvent<TListener, TEventParameter, TLoggerCategory> : IListenedEvent<TListener, TEventParameter> where TListener : class, IEventListener<TEventParameter> where TLoggerCategory : struct, IConvertible {
	protected TLoggerCategory loggerCategory;

	protected List<TListener> eventListeners = new List<TListener>();

	public PublicListenedEvent(TLoggerCategory category) {
		this.loggerCategory = category;
	}

	public void RegisterListener(TListener listener) {
		if (this.eventListeners.Contains(listener)) {
			Logger.Error<TLoggerCategory>(loggerCategory, new object[] {
				"Listener was already registered!"
			});
			return;
		}
		this.eventListeners.Add(listener);
		Logger.DebugConcat<TLoggerCategory>(loggerCategory, new object[] {
			"RegisterListener ",
			listener,
			" total: ",
			this.eventListeners.Count.ToString(),
			" listeners"
		});
	}

	public void UnregisterListener(TListener listener) {
		if (!this.eventListeners.Contains(listener)) {
			Logger.Error<TLoggerCategory>(loggerCategory, new object[] {
				"This Listener was not registered!" + listener
			});
			return;
		}
		this.eventListeners.Remove(listener);
		Logger.DebugConcat<TLoggerCategory>(loggerCategory, new object[] {
			"UnregisterListener ",
			listener,
			" total: ",
			this.eventListeners.Count.ToString(),
			" listeners"
		});
	}

	public virtual void EmitEvent(TEventParameter parameter) {
		Logger.DebugConcat<TLoggerCategory>(loggerCategory, new object[] {
			"Emit Event ",
			parameter,
			" for ",
			this.eventListeners.Count.ToString(),
			" listeners"
		});
		// Listeners may register or unregister during EventFired, so a copy of the list is
		// iterated.
		foreach (TListener current in new List<TListener>(this.eventListeners)) {
			// Each call has its own try, so an exception from one listener is logged and the
			// remaining listeners still receive the event.
			try {
				current.EventFired(parameter);
			} catch (Exception ex) {
				Logger.ErrorConcat<TLoggerCategory>(loggerCategory, new object[] {
					"Exception thrown while calling listener ",
					current,
					" with event ",
					parameter.ToString(),
					" ",
					ex.ToString()
				});
			}
		}
	}
}
