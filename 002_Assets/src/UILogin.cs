/*
 * Runs the login screen through "Login.*" values in TUUIDataStore that the UI fields bind to.
 * Start resets login state, restores the saved email and server address from PlayerPrefs, and
 * clears the message. OnInputChanged copies input edits into the store. SignIn reads them back,
 * saves the email and server, and passes them to ClientApplication.EmailLogin with success and
 * failure callbacks that set the message, flags and sign-in availability. A client state change
 * whose argument is LOGIN_SCREEN is reported as a connection error.
 */
using System;
using TFUMod;
using UnityEngine;

public class UILogin : MonoBehaviour
{
	public GameObject ServerIpObject;

	public GameObject ValidatedAccountObject;

	public float MessageTimeActive;

	private string m_LastTrack;

	/// <summary>
	/// Write-only. It publishes Login.AllowSignIn as its inverse, so true means sign-in is not
	/// allowed.
	/// </summary>
	private bool m_SigningIn
	{
		set
		{
			TUUIDataStore.instance.SetValue<bool>("Login.AllowSignIn", !value);
		}
	}

	private void OnEnable()
	{
		// Subscribed only while enabled and removed in OnDisable.
		ClientApplication.OnClientApplicationStateChanged += ClientStateChanged;
	}

	private void OnDisable()
	{
		ClientApplication.OnClientApplicationStateChanged -= ClientStateChanged;
	}

	private void Start()
	{
		TUUIDataStore.instance.SetValue<bool>("Login.LoggedIn", false);
		// Clears the cached faction and bots so data from an earlier session does not carry over.
		IGameUI.ClearFactionClient();
		HangarLogicHandler.FlushCachedBots();
		string email = PlayerPrefs.GetString("loginEmail", string.Empty);
		string serverIp = PlayerPrefs.GetString("serverIP", string.Empty);
		// An empty saved server falls back to a fixed default.
		if (serverIp.Length == 0)
		{
			serverIp = "127.0.0.1";
		}
		TUUIDataStore.instance.SetValue<string>("Login.EmailAddress", email);
		TUUIDataStore.instance.SetValue<string>("Login.ServerIP", serverIp);
		m_SigningIn = false;
		DisplayMessage(string.Empty);
		GameObject[] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].BroadcastMessage("OnScreenHasContent", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnInputChanged()
	{
		// The store key comes from the input's GameObject name. A field named Password writes
		// Login.Password, which SignIn reads.
		UIInput input = UIInput.current;
		TUUIDataStore.instance.SetValue<string>("Login." + input.gameObject.name, input.value);
		// Any edit clears the message and hides the validation object.
		RemoveErrorMessage();
	}

	public void SignIn()
	{
		string email = TUUIDataStore.instance.GetValue<string>("Login.EmailAddress");
		string password = TUUIDataStore.instance.GetValue<string>("Login.Password");
		string serverIp = TUUIDataStore.instance.GetValue<string>("Login.ServerIP");
		m_SigningIn = true;
		DisplayMessage(TextManager.Text(TextID.UILoginSigningIn));
		ValidatedAccountObject.SetActive(false);
		if (ClientApplication.instance == null)
		{
			return;
		}
		// Null values become empty strings before being saved and sent. The password is never
		// written to PlayerPrefs.
		serverIp = serverIp ?? string.Empty;
		email = email ?? string.Empty;
		PlayerPrefs.SetString("loginEmail", email);
		PlayerPrefs.SetString("serverIP", serverIp);
		ClientApplication.instance.EmailLogin(serverIp, email, password ?? string.Empty, LoginMode.HARD,
			(LoginSuccessData response) =>
			{
				DisplayMessage(TextManager.Text(TextID.UILoginConnectingToServer));
				TUUIDataStore.instance.SetValue<bool>("Login.LoggedIn", true);
				TUUIDataStore.instance.SetValue<bool>("Login.Admin", response.admin);
				TUUIDataStore.instance.SetValue<int>("Login.FactionBalance", response.factionBalance);
				TUUIDataStore.instance.SetValue<string>("Login.Password", string.Empty);
			},
			(LoginResult result) =>
			{
				// On failure sign-in is allowed again, the mapped error is shown, and
				// GUI_Hangar_Error is posted if an event manager exists.
				m_SigningIn = false;
				DisplayErrorMessage(HandleLoginFailureErrorCode(result));
				Fabric.EventManager eventManager = Fabric.EventManager.Instance;
				if (eventManager != null)
				{
					eventManager.PostEvent("GUI_Hangar_Error");
				}
			});
	}

	private void DisplayMessage(string message)
	{
		TUUIDataStore.instance.SetValue<Color>("Login.Colour", Color.white);
		TUUIDataStore.instance.SetValue<string>("Login.Message", message);
	}

	private void DisplayErrorMessage(string message)
	{
		TUUIDataStore.instance.SetValue<Color>("Login.Colour", Color.red);
		TUUIDataStore.instance.SetValue<string>("Login.Message", message);
	}

	private void RemoveErrorMessage()
	{
		DisplayMessage(string.Empty);
		ValidatedAccountObject.SetActive(false);
	}

	private string HandleLoginFailureErrorCode(LoginResult loginReturnValue)
	{
		switch (loginReturnValue)
		{
		case LoginResult.DUPLICATE_LOGIN:
			return TextManager.Text(TextID.UILoginErrorDuplicateLogin);
		case LoginResult.FORCE_PASSWORD_CHANGE:
			return TextManager.Text(TextID.UILoginErrorForcePasswordChange);
		case LoginResult.IP_BLOCKED:
			return TextManager.Text(TextID.UILoginErrorIPBlocked);
		case LoginResult.LOCKED:
			return TextManager.Text(TextID.UILoginErrorLocked);
		case LoginResult.NOT_ACCEPTING_USERS:
			return TextManager.Text(TextID.UILoginErrorNotAcceptingUsers);
		case LoginResult.NOT_IN_BETA:
			return TextManager.Text(TextID.UILoginErrorNotInBeta);
		// OK and any unlisted code return an empty string, which clears the message.
		case LoginResult.OK:
			return string.Empty;
		case LoginResult.SERVER_FULL:
			return TextManager.Text(TextID.UILoginErrorServersFull);
		// Under-13, authentication and server errors all show the same authentication failure
		// text.
		case LoginResult.U13_NOT_ALLOWED:
		case LoginResult.AUTHENTICATION_FAILED:
		case LoginResult.SERVER_ERROR:
			return TextManager.Text(TextID.UILoginErrorAuthenticationFailure);
		case LoginResult.EMAIL_UNVALIDATED:
			// Also shows the validation object, which RemoveErrorMessage hides again on the next
			// input edit.
			ValidatedAccountObject.SetActive(true);
			return TextManager.Text(TextID.UILoginErrorEmailUnvalidated);
		default:
			return string.Empty;
		}
	}

	private void CreateAccountClicked()
	{
		// When the hook returns true it has handled the click, and the sign-up page is not opened.
		if (Hooks.CreateAccountClicked(this))
		{
			return;
		}
		Hooks.OpenURL("https://www.game-portal.example/game-signup");
	}

	private void ForgottenPasswordClicked()
	{
		Hooks.OpenURL("https://www.game-portal.example/account/password/reset");
	}

	private void ValidateEmailClickHereClicked()
	{
		Hooks.OpenURL("https://www.game-portal.example/email/send-validation-email");
	}

	private void ClientStateChanged(ClientApplication.ClientState oldState)
	{
		// Re-allows sign-in and shows a fixed error, posting the same error event as a failed
		// login.
		if (oldState == ClientApplication.ClientState.LOGIN_SCREEN)
		{
			m_SigningIn = false;
			DisplayErrorMessage("Server connection error");
			Fabric.EventManager eventManager = Fabric.EventManager.Instance;
			if (eventManager != null)
			{
				eventManager.PostEvent("GUI_Hangar_Error");
			}
		}
	}
}
