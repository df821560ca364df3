// SKELETON
public class LoginResponseData
{
}
