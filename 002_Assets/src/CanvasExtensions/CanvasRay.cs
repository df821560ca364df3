/*
 * Pairs a 2D origin point with a direction vector in one value type, so assigning it copies both.
 */
using UnityEngine;

namespace CanvasExtensions
{
  public struct CanvasRay
  {
    public Vector2 point;

    public Vector2 dir;
  }
}
