/*
 * A two-way choice where Client is 0 and Server is 1, so the default value is Client.
 */
using Jboy;
using WelreLia;
using UnityEngine;

namespace JsonParsing
{
  public enum DataConversionSide
  {
    Client,
    Server
  }
}
