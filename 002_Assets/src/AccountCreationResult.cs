/// <summary>
/// Outcome codes for an account creation attempt, with OK meaning success.
/// </summary>
public enum AccountCreationResult
{
	OK,
	INVALID_EMAIL,
	INVALID_PASSWORD,
	EMAIL_ALREADY_USED,
	PASSWORD_TOO_WEAK,
	SERVER_ERROR,
}
