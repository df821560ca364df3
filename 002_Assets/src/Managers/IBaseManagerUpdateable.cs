/*
 * A contract for any object that exposes a parameterless OnUpdate method returning void.
 */
namespace Managers
{
  public interface IBaseManagerUpdateable
  {
    void OnUpdate();
  }
}
