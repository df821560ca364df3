/// <summary>
/// Returns the scene name with "_Server" inserted before the last dot, or appended, unless
/// "_Server" already appears in it.
/// </summary>
public class ServerSceneNameResolver
{
  public static string GetServerOnlySceneName(string levelName)
  {
    if (levelName.LastIndexOf("_Server") >= 0) // already have
      return levelName;
    var extPos = levelName.LastIndexOf('.');
    if (extPos > 0) // format: x.unity, for example
      return levelName.Insert(extPos, "_Server");
    return levelName + "_Server";
  }
}
