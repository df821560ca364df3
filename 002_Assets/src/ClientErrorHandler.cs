/*
 * Turns a server error code into a web page under the configured base address and opens it through
 * Hooks.OpenURL. An inactivity kick instead opens the feedback page of the running
 * ClientApplication, and InvalidVersion and ServerRestart share one page.
 */
using TFUMod;
using UnityEngine;

public class ClientErrorHandler
{
	private string baseClientErrorUrl;

	public ClientErrorHandler(string baseUrl)
	{
		baseClientErrorUrl = baseUrl;
	}

	public void HandleError(AppErrorCode result, string details)
	{
		if (result == AppErrorCode.InvalidVersion || result == AppErrorCode.ServerRestart)
		{
			Hooks.OpenURL(baseClientErrorUrl + "/error/game-updated");
		}
		else if (result == AppErrorCode.Banned)
		{
			Hooks.OpenURL(baseClientErrorUrl + "/banned");
		}
		else if (result == AppErrorCode.ServerFull)
		{
			Hooks.OpenURL(baseClientErrorUrl + "/error/server-full");
		}
		else if (result == AppErrorCode.ServerNotAcceptingUser)
		{
			Hooks.OpenURL(baseClientErrorUrl + "/error/maintenance");
		}
		else if (result == AppErrorCode.InactivityKicked)
		{
			ClientApplication.instance.OpenFeedbackPage();
		}
		else if (result == AppErrorCode.InDebt)
		{
			Hooks.OpenURL(baseClientErrorUrl + "/en/support/billing/disputed-payment-login-issue");
		}
		else
		{
			// Any other code falls through to a generic error page that carries the code's enum
			// name and the details text as query values.
			Hooks.OpenURL(string.Format("{0}/error?errorCode={1}&description={2}", baseClientErrorUrl, result, details));
		}
	}
}
