/*
 * Concrete behaviour-tree nodes. Each one passes its body to a base BaseTick, and the decorators
 * choose how a child's result maps to their own. PSequence and PSelector differ only in the result
 * that lets the next child run, and IfElse routes between a condition child and its branches.
 */
using UnityEngine;
using System;

#region Leaves

/// <summary>
/// The body runs again only restrictionLength seconds after its last finished result; while it
/// reports RUNNING, the previous Result is returned and the timer is left as it is.
/// </summary>
public sealed class TimeRestrictedLeaf : TimeRestrictedTask
{
	public Status Tick (float restrictionLength, Func<Status> body)
	{
		return BaseTick (restrictionLength, body);
	}
}

/// <summary>
/// RUNNING from the body keeps the last finished result, so a leaf that succeeded once keeps
/// returning SUCCESS while its body is still working.
/// </summary>
public sealed class Leaf : LeafTask
{
	public Status Tick (Func<Status> body)
	{
		return BaseTick (body);
	}
}

/// <summary>
/// Stops calling the body once it has succeeded; after a FAILURE it tries again only when
/// restrictionLength seconds have passed.
/// </summary>
public sealed class TimeRestrictedConditionCheck : TimeRestrictedInstantTask
{
	public void Tick (float restrictionLength, Func<Status> body)
	{
		BaseTick (restrictionLength, body);
	}
}

public sealed class ConditionCheck : ConditionCheckTask
{
	public void Tick (Func<Status> body)
	{
		BaseTick (body);
	}
}

public sealed class ActionNode : InstantTask
{
	/// <summary>
	/// The body runs once and the node is marked SUCCESS, so later ticks skip it until the node is
	/// restarted.
	/// </summary>
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	public void Tick (Func<Status> body)
	{
		BaseTick (body);
	}
}

#endregion

#region Decorators

public sealed class AlwaysFail : SingleDecorator
{
	public AlwaysFail ()
	{
	}
	
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	/// <summary>
	/// A child that is still RUNNING keeps this node RUNNING; only a finished child is turned into
	/// FAILURE.
	/// </summary>
	protected override bool DecoratorSucceeded (bool childSucceeded)
	{
		return false;
	}
}

public sealed class AlwaysSucceed : SingleDecorator
{
	public AlwaysSucceed ()
	{
	}
	
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	protected override bool DecoratorSucceeded (bool success)
	{
		return true;
	}
}

public sealed class AlwaysInvert : SingleDecorator
{
	public AlwaysInvert ()
	{
	}
	
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	protected override bool DecoratorSucceeded (bool success)
	{
		return !success;
	}
}

// Keeps running while its child fails
public sealed class UntilSuccess : RepeatDecorator
{
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	protected override void GetChildShoulds (out bool godMode, out bool noGod)
	{
		godMode = false;
		noGod = true;
	}
	
	protected override void ReviewChildResult (Status result)
	{
		if (result == Status.FAILURE)
			Result = Status.RUNNING;
		else
			Result = result;
	}
}

// Keeps running while its child succeeds
public sealed class UntilFailure : RepeatDecorator
{
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	protected override void GetChildShoulds (out bool godMode, out bool noGod)
	{
		godMode = false;
		noGod = true;
	}
	
	protected override void ReviewChildResult (Status result)
	{
		if (result == Status.SUCCESS)
			Result = Status.RUNNING;
		else
			Result = result;
	}
}

// Keeps running while its child fails, restarting the child after each failure
public sealed class RetryUntilSuccess : RepeatDecorator
{
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	protected override void GetChildShoulds (out bool godMode, out bool noGod)
	{
		// Uses the child's result from the previous tick: if it failed, the child is restarted
		// (its Result reset to RUNNING) before its body runs again.
		godMode = Child.IsFailing;
		noGod = true;
	}
	
	protected override void ReviewChildResult (Status result)
	{
		if (result == Status.FAILURE)
			Result = Status.RUNNING;
		else
			Result = result;
	}
}

// Keeps running while its child succeeds, restarting the child after each success
public sealed class RetryUntilFailure : RepeatDecorator
{
	public void Tick (Action body)
	{
		BaseTick (body);
	}
	
	protected override void GetChildShoulds (out bool godMode, out bool noGod)
	{
		godMode = Child.IsSucceeding;
		noGod = true;
	}
	
	protected override void ReviewChildResult (Status result)
	{
		if (result == Status.SUCCESS)
			Result = Status.RUNNING;
		else
			Result = result;
	}
}

#endregion

#region Composites

public sealed class PSequence : OneComposite
{
	/// <summary>
	/// Children run in order while each succeeds; the first FAILURE or RUNNING skips the rest, and
	/// any skipped child that ran last tick is restarted.
	/// </summary>
	internal sealed override Status ContinueResult {
		get { return Status.SUCCESS; }
	}
}

public sealed class PSelector : OneComposite
{
	internal sealed override Status ContinueResult {
		get { return Status.FAILURE; }
	}
}

public sealed class IfElse : Composite
{
	private Status lastConditionResult = Status.RUNNING;
	
	public void Tick (Func<bool> condition, Action body)
	{
		// The condition's node is created before body runs, which makes it child 0 and the
		// branches children 1 and 2.
		Tick (() => {
			TheTree.Condition<CheckNode>(null).Tick(condition);
			body();
		});
	}
	
	public void Tick (Action body)
	{
		BaseTick(body);
		
		if (Children.Count != 2 && Children.Count != 3)
			throw new InvalidOperationException(this + " has " + Children.Count + " child(ren) - must have two or three");
		
		// The next tick then restarts no branch because of a condition result from before the
		// restart.
		if (ShouldRestart)
			lastConditionResult = Status.RUNNING;
		
		if (ShouldRun)
			lastConditionResult = Children[0].Result;
	}
	
	protected override void GetChildShoulds (int childIndex, out bool godMode, out bool noGod)
	{
		// if we don't have 2 or 3, exception will be thrown later
		
		if (childIndex == 0)
		{
			godMode = false;
			noGod = true;
		}
		else
		{
			Status conditionResult = Children[0].Result;
			
			if (childIndex == 1)
			{
				// Example: the condition succeeded last tick but is FAILURE now, so child 1 is
				// restarted and skipped while child 2 runs; a RUNNING condition also restarts
				// child 1 and runs neither branch.
				godMode = lastConditionResult == Status.SUCCESS && conditionResult != Status.SUCCESS;
				noGod = conditionResult == Status.SUCCESS;
			}
			else if (childIndex == 2)
			{
				godMode = lastConditionResult == Status.FAILURE && conditionResult != Status.FAILURE;
				noGod = conditionResult == Status.FAILURE;
			}
			else
			{
				throw new InvalidOperationException("Too many children - " + this + " should have either two or three");
			}
		}
	}
	
	protected override void ReviewChildResult (int childIndex, Status childResult)
	{
		if (childIndex == 0)
		{
			// A finished condition, whether it succeeded or failed, counts as SUCCESS for this
			// node; a branch that reports afterwards replaces that result.
			if (childResult == Status.RUNNING)
			{
				Result = Status.RUNNING;
			}
			else
			{
				Result = Status.SUCCESS;
			}
		}
		else
		{
			Result = childResult;
		}
	}
}

#endregion
