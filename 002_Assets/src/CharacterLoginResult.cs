/*
 * Character login result codes, aliased globally as LobbyReplyCode; OK is zero.
 */
global using LobbyReplyCode = CharacterLoginResult;
public enum CharacterLoginResult {
	OK = 0,
	INVALID_SESSION,
	INVALID_CHARACTER,
	INVALID_DISPLAY_NAME,
	BANNED,
	IN_DEBT,
	SERVER_ERROR,
}
