// SKELETON
namespace WelreLia
{
    public enum Collectible
    {
    }
}
