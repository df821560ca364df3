using UnityEngine;

/// <summary>
/// Tracks whether a character controller counts as grounded, with a short grace period.
/// </summary>
public class GroundedTracker
{
    public bool IsGrounded { get; private set; }

    private const int stayGroundedTime = 2;

    private int timeSinceGrounded;

    public void Update(CharacterController controller, bool cam)
    {
        if (controller.isGrounded)
        {
            // Touching the ground resets the grace counter.
            timeSinceGrounded = 0;
            IsGrounded = true;
        }
        else if (IsGrounded)
        {
            // Grace counts calls, not seconds: grounded stays true for two further calls after
            // leaving the ground and clears on the third.
            if (timeSinceGrounded >= stayGroundedTime)
                IsGrounded = false;
            else
                timeSinceGrounded++;
        }

        // The cam flag overrides everything and clears grounded even while touching the ground;
        // the counter is left as is.
        if (cam)
        {
            IsGrounded = false;
        }
    }
}
