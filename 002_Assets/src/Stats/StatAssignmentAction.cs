/*
 * Two actions, where CommitPoints is 0 and CancelAssignment is 1, so the default value is
 * CommitPoints.
 */
using WelreLia;
using UnityEngine;

namespace Stats
{
  public enum StatAssignmentAction
  {
    CommitPoints,
    CancelAssignment
  }
}
