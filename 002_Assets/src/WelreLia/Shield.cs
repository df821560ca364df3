// SKELETON
namespace WelreLia
{
    public enum Shield
    {
    }
}
