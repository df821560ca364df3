// SKELETON
namespace WelreLia
{
    public enum Skin
    {
    }
}
