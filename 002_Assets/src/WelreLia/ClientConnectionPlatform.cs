/*
 * The global using makes BuildPlatform an alias for this enum in every file of the compilation.
 * The enum's three platforms take consecutive values starting at 824967169.
 */
global using BuildPlatform = WelreLia.ClientConnectionPlatform;
using System;

namespace WelreLia
{
  public enum ClientConnectionPlatform : Int32
  {
    WebPlayer = 824967169,
    iOS = 824967170,
    Android = 824967171,
  }
}
