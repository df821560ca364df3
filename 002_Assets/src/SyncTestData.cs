/*
 * A test component with one int synced to other peers; every five seconds it logs the value, and
 * an instance that finds a ServerApplication object sets it to the elapsed time.
 */
using PropertySystem;
using Logging;
using UnityEngine;


internal class SyncTestData : PropertyContainerComponent
{
  [PropertySystem.SyncProperty(PropertyScope.syncOthers)]
    public int i;

  bool isServer;
  float lastCheck;

  void Start()
  {
    isServer = GameObject.Find("ServerApplication") != null;
  }

  void Update()
  {
    if (Time.time - lastCheck <= 5)
      return;
    lastCheck = Time.time;
    
    Logging.Logger.Info<GameEngineLog>(GameEngineLog.PROPERTY_SYSTEM, i);
    if (isServer)
    {
      i = (int)Time.time;
    }
  }
}
