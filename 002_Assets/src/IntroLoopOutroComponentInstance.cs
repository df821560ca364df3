/*
 * Per-instance state: the active stage, a pending-stop flag and a coroutine flag.
 */
using Fabric;
using UnityEngine;

public class IntroLoopOutroComponentInstance : ComponentInstance {
  public IntroLoopOutroComponent.Stage _activeStage;

  public bool _waitToStop = false;

  public bool hasCoroutine = false;
}
