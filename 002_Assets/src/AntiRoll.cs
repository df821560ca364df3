/*
 * Pushes a pair of wheels in opposite directions to resist body roll. The constructor stores the
 * two wheel colliders, the rigidbody and the tuning values, and forces strict mode into 1 or 2.
 * Each FixedUpdate measures how far each suspension is extended, with an airborne wheel counting
 * as 1. It shapes the left-minus-right difference through Bias, scales it by m_AntiRoll and
 * m_AntiRollFactor, and pushes the left wheel along -up and the right wheel along +up.
 * ResetRigidBody changes which body receives the forces. BiasRaw keeps its curve exponent in
 * m_LastBias and m_LastExponent between calls.
 */
global using AntiRollBar = AntiRoll;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

// To manage anit-roll forces
public class AntiRoll {
  // Constructor
  public AntiRoll(int strictMode, ref WheelCollider left, ref WheelCollider right, Rigidbody rigidBody, float antiRoll, float antiRollFactor, float antiRollBias) {
    m_StrictMode = strictMode;
    // Any value outside 1..2, including 0, becomes 2, which always applies the forces at the wheel
    // positions.
    if (m_StrictMode < 1 || m_StrictMode > 2) {
      m_StrictMode = 2;
    }
		
		
    m_LeftWheel = left;
    m_RightWheel = right;
    m_RigidBody = rigidBody;
    m_AntiRoll = antiRoll;
    m_AntiRollFactor = antiRollFactor;
    m_AntiRollBias = antiRollBias;
  }

  // Iterate the anti-roll system
  public void FixedUpdate() {
    if (m_StrictMode != 0) {
      WheelHit hit;
      hit = new WheelHit();
      WheelHit hitRight;
      hitRight = new WheelHit();
      bool leftGround = m_LeftWheel.GetGroundHit(out hit);
      if (leftGround) {
        // Extension is 0 at full compression and 1 at full droop. For example, a hit point at
        // local y -0.7 with radius 0.4 and suspensionDistance 0.3 gives (0.7 - 0.4) / 0.3 = 1.
        m_ExtensionLeft = (-m_LeftWheel.transform.InverseTransformPoint(hit.point).y - m_LeftWheel.radius) / m_LeftWheel.suspensionDistance;
      }
      else {
        m_ExtensionLeft = 1.0f;
      }

      bool rightGround = m_RightWheel.GetGroundHit(out hitRight);
      if (rightGround) {
        m_ExtensionRight = (-m_RightWheel.transform.InverseTransformPoint(hitRight.point).y - m_RightWheel.radius) / m_RightWheel.suspensionDistance;
      }
      else {
        m_ExtensionRight = 1.0f;
      }

      // A positive difference (left more extended) gives a positive ratio, so the left side is
      // pushed down and the right side up.
      m_AntiRollRatio = Bias(m_ExtensionLeft - m_ExtensionRight, m_AntiRollBias);
      m_AntiRollForce = m_AntiRollRatio * m_AntiRoll * m_AntiRollFactor;

      if (leftGround || m_StrictMode == 2) {
        m_RigidBody.AddForceAtPosition(m_LeftWheel.transform.up * -m_AntiRollForce, m_LeftWheel.transform.position);
      }
      else if (m_StrictMode == 1) {
        // In mode 1 an airborne wheel gets a plain force through the centre of mass, so it adds no
        // roll torque.
        m_RigidBody.AddForce(m_LeftWheel.transform.up * -m_AntiRollForce);
      }

      if (rightGround || m_StrictMode == 2) {
        m_RigidBody.AddForceAtPosition(m_RightWheel.transform.up * m_AntiRollForce, m_RightWheel.transform.position);
      }
      else if (m_StrictMode == 1) {
        m_RigidBody.AddForce(m_RightWheel.transform.up * m_AntiRollForce);
      }
    }
  }

  public void ResetRigidBody(Rigidbody newRigidBody) {
    m_RigidBody = newRigidBody;
  }
  
  float BiasRaw(float x, float bias) {
    if (x <= 0.0f) {
      return 0.0f;
    } else if (x >= 1.0f) {
      return 1.0f;
    }

    // The exponent is recomputed only when bias differs from the cached value. The 0, 1 and 0.5
    // cases return early without updating the cache.
    if (bias != m_LastBias) {
      if (bias <= 0.0f) {
        return x >= 1.0f ? 1.0f : 0.0f;
      } else if (bias >= 1.0f) {
        return x > 0.0f ? 1.0f : 0.0f;
      } else if (bias == 0.5f) {
        return x;
      }

      // Multiplying ln(bias) by -1/ln 2 gives -log2(bias). Bias 0.25 gives exponent 2, so x = 0.5
      // maps to 0.25.
      m_LastExponent = Mathf.Log(bias) * -1.4427f; //  i.e. 1/ln( 2 )
      m_LastBias = bias;
    }

    return Mathf.Pow(x, m_LastExponent);
  }

  float Bias(float x, float bias) {
    // Bias above 0.5 mirrors the curve. With bias 0.75 and x = 0.5 this gives 1 - BiasRaw(0.5,
    // 0.25) = 0.75. The sign of x is restored afterwards.
    float r = bias <= 0.5f ? BiasRaw(Mathf.Abs(x), bias) : 1.0f - BiasRaw(1.0f - Mathf.Abs(x), 1.0f - bias);

    return (x < 0.0f) ? -r : r;
  }

  float m_AntiRoll = 3000;                     // Resistance to roll (particularly in corners)
  float m_AntiRollFactor = 1.0f;               // Inside caveat on level of anti-roll to apply
  float m_AntiRollBias = 0.5f;                 // Bias curve for anti-roll
  /// <summary>
  /// Starting at -1 forces the first call with a bias strictly between 0 and 1 to compute the
  /// exponent.
  /// </summary>
  float m_LastBias = -1.0f;

  WheelCollider m_LeftWheel;                   // Left wheel
  WheelCollider m_RightWheel;                  // Right wheel

  int m_StrictMode; // Set 1 or 2. 1 - Apply a plain force to a wheel without contact, 2 - Always apply force at the wheel position
  
  float m_ExtensionLeft;                // Suspension extension of left wheel
  float m_ExtensionRight;               // Suspension extension of right wheel
  float m_AntiRollForce;                // Anti-roll force being applied
  float m_AntiRollRatio;                // Anti-roll bias ratio
  
  float m_LastExponent;

  Rigidbody m_RigidBody;
}
