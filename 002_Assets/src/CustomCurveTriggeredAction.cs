using UnityEngine;

/// <summary>
/// Customurve triggered action.
/// 
/// Purpose: Components that are added as subcomponents to game objects assigned as trigger prefabs
/// to custom curve  events.
/// </summary>

/// <summary>
/// Base class from which all triggered actions must derive
/// </summary>
public class CustomCurveTriggeredAction : MonoBehaviour
{
	public bool m_Finished;

	public virtual void Update () 
	{
		// The check runs before the logic, so an action that finishes during UpdateTriggerLogic is
		// destroyed on the following frame. Destroy is deferred until the end of the frame, so the
		// logic still runs once in the frame the check fires.
		CheckDestroyTrigger();
		UpdateTriggerLogic();
	}

	/// <summary>
	/// Function to feed the result of the update function back into the is stop triggered via sub class function
	/// 
	/// ensure if the sub class updates and must be terminated that it is done through here (eg set m_Finished)
	/// </summary>
	public virtual void UpdateTriggerLogic()
	{
	}

	/// <summary>
	/// checking function to make sure trigger object gets removed from the scene.
	/// </summary>
	public void CheckDestroyTrigger()
	{
		if( IsFinished() )
		{
			GameObject.Destroy(gameObject);
		}
	}

	/// <summary>
	/// function to check whether overriden result has returned a true (or otherwise) to terminate the game object
	/// </summary>
	/// <returns><c>true</c> if this instance is finished; otherwise, <c>false</c>.</returns>
	public virtual bool IsFinished()
	{
		return m_Finished;
	}



	/// <summary>
	/// Trigger the specified trigger
	/// </summary>
	/// <param name="context">which object was the context of the activation.</param>
	/// <param name="curve">curve that owns the trigger.</param>
	/// <param name="trigger">trigger that was fired to initiate this trigger.</param>
	public virtual void Trigger(MonoBehaviour context, CustomCurve curve, CustomCurve.CustomCurveTriggerVolume trigger) 
	{
		Debug.Log("TRIGGERED!");
	}



}
