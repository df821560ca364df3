/*
 * Account login result codes, aliased globally as LobbyLoginErrorType; OK is zero and the others
 * count upward.
 */
global using LobbyLoginErrorType = LoginResult;
public enum LoginResult {
	OK = 0,
	LOCKED,
	IP_BLOCKED,
	FORCE_PASSWORD_CHANGE,
	U13_NOT_ALLOWED,
	DUPLICATE_LOGIN,
	AUTHENTICATION_FAILED,
	SERVER_ERROR,
	NOT_IN_BETA,
	NOT_ACCEPTING_USERS,
	SERVER_FULL,
	EMAIL_UNVALIDATED,
}
