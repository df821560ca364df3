/// <summary>An audio component that can load its clip before it plays.</summary>
public interface IPreloadable
{
    void Preloadable_Preload(bool preload);
}
