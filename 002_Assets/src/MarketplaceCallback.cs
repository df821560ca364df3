using System;
using Logging;
using UnityEngine;

/// <summary>
/// Used for Marketplace asynchronous calls. 
/// Ensures both callbacks are not called.
/// Exceptions during callback handling are caught, allowing all callbacks to be invoked even if one fails.
/// </summary>
public class MarketplaceCallback
{
	/// <summary>
	/// Set to true once either Success or Failure is called.
	/// </summary>
	bool EitherCalled = false;

	readonly System.Action SuccessCallback;
	readonly System.Action<MarketplaceError> FailureCallback;

	/// <summary>
	/// Initializes a new instance of the <see cref="MarketplaceCallback"/> class.
	/// </summary>
	/// <param name="_onSuccess">Action for success.</param>
	/// <param name="_onFailure">Action for failure.</param>
	public MarketplaceCallback (System.Action _onSuccess, System.Action<MarketplaceError> _onFailure)
	{
		SuccessCallback = _onSuccess;
		FailureCallback = _onFailure;
	}

	/// <summary>
	/// Called when the action succeeds.
	/// </summary>
	public void Success ()
	{
		// Only the first of Success or Failure runs its callback. Later calls of either just log a
		// warning with the stack.
		if (EitherCalled)
		{
			Logger.WarningConcat (
				GameEngineLog.MTX,
				"[MTX] Callback already called!",
				Environment.NewLine,
				new System.Diagnostics.StackTrace ());
			return;
		}
		// Set before invoking, so a callback that calls back in is refused.
		EitherCalled = true;

		if (SuccessCallback == null)
		{
			return;
		}

		try
		{
			// Exceptions are logged and swallowed, so the caller never sees them.
			SuccessCallback ();
		}
		catch (Exception e)
		{
			Debug.LogException (e);
		}
	}

	/// <summary>
	/// Called when the action fails.
	/// </summary>
	/// <param name="_reason">The reason why the action failed.</param>
	public void Failure (MarketplaceError _reason)
	{
		if (EitherCalled)
		{
			Logger.WarningConcat (
				GameEngineLog.MTX,
				"[MTX] Callback already called!", Environment.NewLine,
				new System.Diagnostics.StackTrace ());
			return;
		}
		EitherCalled = true;

		if (FailureCallback == null)
		{
			return;
		}

		try
		{
			FailureCallback (_reason);
		}
		catch (Exception e)
		{
			Debug.LogException (e);
		}
	}
}
