/// <summary>The server's answer to setting a character's auth data.</summary>
public enum AuthDataSettingResult
{
    SUCCESS,
    SERVER_ERROR,
}
