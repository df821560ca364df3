/*
 * A contract that takes a raw command line and the sending network player, and returns an untyped
 * object.
 */
using uLink;

namespace PlayerActions
{
  public interface ICheatCommandReceiver
  {
    object ProcessCheatCommand(string commandLine, NetworkPlayer sender);
  }
}
