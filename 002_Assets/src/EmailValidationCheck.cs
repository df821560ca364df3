/// <summary>The server's answer to the e-mail validation check.</summary>
public enum EmailValidationCheck
{
    VALIDATED,
    NOT_VALIDATED,
    SERVER_ERROR,
}
