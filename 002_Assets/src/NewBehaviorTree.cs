using UnityEngine;
using System;

#region Base

// Base class of every node in a BehaviourTree
public abstract class Task
{
	/// <summary>
	/// Backing store for Result, so reads and writes are checked against ShouldRun.
	/// </summary>
	private Status result;

	internal Task ()
	{
	}

	public string BaseType { get; internal set; }
	public string Comment { get; internal set; }
	public System.Diagnostics.StackFrame StackFrame { get; internal set; }
	public BehaviourTree TheTree { get; internal set; }
	public bool ShouldRestart { get; internal set; }
	public bool ShouldRun { get; internal set; }

	public Status Result
	{
		get
		{
			// Any read or write while the node is skipped this tick throws, so callers must test
			// ShouldRun first.
			if (!ShouldRun)
				throw new InvalidOperationException("Result is meaningless while ShouldRun is false");
			return result;
		}
		set
		{
			if (!ShouldRun)
				throw new InvalidOperationException("Result is meaningless while ShouldRun is false");
			result = value;
		}
	}

	// These are false unless ShouldRun is true.
	public bool IsSucceeding
	{
		get { return ShouldRun && Result == Status.SUCCESS; }
	}
	
	public bool IsFailing
	{
		get { return ShouldRun && Result == Status.FAILURE; }
	}

	public override string ToString ()
	{
		string result = BaseType + " " + GetType();
		
		if (!string.IsNullOrEmpty(Comment))
			result += " \"" + Comment + "\"";
		
		if (ShouldRun)
			result += " (" + Result +")";
		
		return "[" + result + " @ " + TheTree + "]";
	}

	/// <summary>
	/// Forwards to the tree, so this node needs TheTree set before it runs.
	/// </summary>
	public void RestartDependentNodes ()
	{
		TheTree.RestartDependentNodes();	
	}

	protected _S ImplementLeafBody<_S> (Func<_S> body)
	{
		return TheTree.ImplementLeafBody<_S>(body);
	}
	
	protected void ImplementLeafBody (Action body)
	{
		TheTree.ImplementLeafBody(body);
	}
}

// Base class for nodes that hold exactly one child
public abstract class Decorator : ContainerOrDecorator
{
	/// <summary>
	/// godMode asks the child to restart this tick; noGod asks it to run. Both are forced false
	/// when this decorator is not running.
	/// </summary>
	protected abstract void GetChildShoulds (out bool godMode, out bool noGod);
	protected abstract void ReviewChildResult (Status result);

	/// <summary>
	/// -1 means no BaseTick is open; during a tick it counts children added, and it must end at
	/// exactly 1.
	/// </summary>
	private int nextChildIndex = -1;

	internal Decorator ()
	{
	}

	public Task Child { get; private set; }

	// Takes an Action so that ImplementLeafBody() won't do its thing by mistake
	protected void BaseTick (Action body)
	{
		// Re-entering BaseTick on the same decorator while a tick is open is rejected.
		if (nextChildIndex >= 0)
			throw new InvalidOperationException();

		try {
			nextChildIndex = 0;

			TheTree.ImplementContainerOrDecoratorBody(this, body);
			
			// The body must call Node<> exactly once; a second call throws inside Node<> itself.
			if (nextChildIndex != 1)
				throw new InvalidOperationException("The body passed to " + this + ".BaseTick() did not add a Node<>");

			if (Child.ShouldRun)
				ReviewChildResult (Child.Result);
		} finally {
			// Reset even when the body throws, so the next tick does not see a stale open state.
			nextChildIndex = -1;
		}
	}

	internal sealed override A Node<A> (bool resetTheSelf)
	{
		if (nextChildIndex < 0)
			throw new InvalidOperationException(this + " not currently open as a decorator");
		
		if (nextChildIndex > 0)
			throw new InvalidOperationException(this + " already has a child");
		
		A node;
		
		// The child is created on the first tick and reused after, so the tree shape must not
		// change between ticks.
		if (Child == null)
		{
			node = new A();
			node.TheTree = TheTree;
			Child = node;
		}
		else
		{
			if (Child.GetType() != typeof(A))
				throw new InvalidOperationException("Node in " + TheTree + " changed from " + Child + " to " + typeof(A) + " - the tree should have one root, and its structure should be static");
			
			node = (A)Child;
		}
		
		bool godMode, noGod;
		
		if (ShouldRun)
		{
			GetChildShoulds(out godMode, out noGod);
		}
		else
		{
			godMode = noGod = false;
		}
		
		// A restart cascades down: the parent restarting or asking for it restarts the child too.
		node.ShouldRestart = godMode || ShouldRestart || resetTheSelf;
		
		if (node.ShouldRestart)
		{
			// ShouldRun is set briefly so the guarded Result setter accepts RUNNING; the next line
			// sets the real value.
			node.ShouldRun = true;
			node.Result = Status.RUNNING;
		}
		
		node.ShouldRun = noGod && ShouldRun;
		
		nextChildIndex++;
		
		return node;
	}
}

#endregion

#region Leaves

// Base class for leaves whose Tick returns a Status
public abstract class ReturningTask : Task
{
	internal ReturningTask ()
	{
	}
}

// Base class for leaves whose Tick returns nothing
public abstract class NonReturningTask : Task
{
	internal NonReturningTask ()
	{
	}
}

// Base class for leaf nodes that repeat their action only after a given period of time
public abstract class TimeRestrictedTask : ReturningTask
{
	/// <summary>
	/// Negative infinity lets the first run happen at once whatever the period.
	/// </summary>
	private float lastRunTime = Mathf.NegativeInfinity;	
	
	protected Status BaseTick (float restrictionLength, Func<Status> body)
	{
		if (ShouldRun)
		{
			// Example: a run that finishes at 10.0 with a period of 2 blocks the body until
			// Time.time reaches 12.0.
			if (Time.time >= lastRunTime + restrictionLength)
			{
				Status newResult = TheTree.ImplementLeafBody<Status>(body);
				// A RUNNING result keeps the previous Result and does not start the waiting
				// period.
				if (newResult != Status.RUNNING)
				{
					Result = newResult;
					lastRunTime = Time.time;
				}
			}
			return Result;
		}
		// A skipped node reports RUNNING without touching Result, which can't be read while
		// ShouldRun is false.
		return Status.RUNNING;
	}
}

// Base class for leaf nodes that keep their last finished result
public abstract class LeafTask : ReturningTask
{
	protected Status BaseTick (Func<Status> body)
	{
		if (ShouldRun)
		{
			Status newResult = TheTree.ImplementLeafBody<Status>(body);
			// RUNNING leaves the last finished result in place, so a new leaf returns RUNNING from
			// its restart.
			if (newResult != Status.RUNNING)
			{
				Result = newResult;
			}
		}
		// A skipped leaf reports RUNNING, since Result can't be read while ShouldRun is false.
		return ShouldRun ? Result : Status.RUNNING;
	}
}

public abstract class TimeRestrictedInstantTask : NonReturningTask
{
	private float lastRunTime = Mathf.NegativeInfinity;

	protected void BaseTick (float restrictionLength, Func<Status> body)
	{
		// Once it has succeeded, the body is not called again until a restart resets Result to
		// RUNNING.
		if (ShouldRun && Result != Status.SUCCESS && Time.time >= lastRunTime + restrictionLength)
		{
			Result = ImplementLeafBody<Status>(body);
			// Only a finished result starts the waiting period; RUNNING retries on the next tick.
			if (Result != Status.RUNNING)
			{
				lastRunTime = Time.time;
			}
		}
	}
}

public abstract class InstantTask : NonReturningTask
{
	protected void BaseTick (Action body)
	{
		// Runs the body at most once per restart, then keeps reporting SUCCESS.
		if (ShouldRun && Result != Status.SUCCESS)
		{
			TheTree.ImplementLeafBody(body);
			Result = Status.SUCCESS;
		}
	}	
	
	protected void BaseTick (Func<Status> body)
	{
		if (ShouldRun && Result != Status.SUCCESS)
		{
			// A FAILURE or RUNNING result lets the body run again on the next tick.
			Result = TheTree.ImplementLeafBody<Status>(body);
		}
	}
}

// Base class for leaf nodes that re-evaluate their body on every tick
public abstract class ConditionCheckTask : Task
{
	protected void BaseTick (Func<Status> body)
	{
		if (ShouldRun)
		{
			// No caching: the result is replaced on every tick the node runs.
			Result = ImplementLeafBody<Status>(body);
		}
	}
}

#endregion

#region Decorators

// A decorator whose finished child result is mapped through DecoratorSucceeded()
public abstract class SingleDecorator : Decorator
{
	protected sealed override void GetChildShoulds (out bool godMode, out bool noGod)
	{
		godMode = false;
		noGod = true;
	}
	
	protected sealed override void ReviewChildResult (Status childResult)
	{
		// RUNNING passes through; only finished results go through DecoratorSucceeded.
		if (childResult == Status.RUNNING)
		{
			Result = Status.RUNNING;
		}
		else if (DecoratorSucceeded(childResult == Status.SUCCESS))
		{
			Result = Status.SUCCESS;		
		}
		else
		{
			Result = Status.FAILURE;
		}
	}

	// Implement your decorator's "flip function" here
	protected abstract bool DecoratorSucceeded (bool childResult);
}

internal sealed class BlockNode : Decorator
{
	internal void Tick (Action body)
	{
		BaseTick(body);
	}

	protected override void GetChildShoulds (out bool godMode, out bool noGod)
	{
		// Passes its own restart and run flags straight to its one child.
		godMode = ShouldRestart;
		noGod = ShouldRun;
	}
	
	protected override void ReviewChildResult (Status result)
	{
		Result = result;
	}
}

#endregion

#region Composites

// Ticks its children in order while each one returns ContinueResult; the first other result ends the pass.
public abstract class OneComposite : Composite
{
	/// <summary>
	/// Count of children that ran on the previous tick, used to restart those now skipped.
	/// </summary>
	private int numRunningLastTime;
	private int numRunningThisTime;

	internal abstract Status ContinueResult { get; }

	internal OneComposite ()
	{
	}

	public void Tick (Action body)
	{
		StartTick();
		BaseTick(body);
		EndTick();
	}

	private void StartTick ()
	{
		// Result starts as ContinueResult, so the first child always runs and an empty body
		// finishes with ContinueResult.
		numRunningThisTime = 0;
		
		if (ShouldRun)
			Result = ContinueResult;
	}

	protected sealed override void GetChildShoulds (int childIndex, out bool godMode, out bool noGod)
	{
		// A child runs only while every earlier child returned ContinueResult.
		noGod = Result == ContinueResult;
		
		if (noGod)
			numRunningThisTime++;
		
		// Children that ran last time but are skipped now get restarted
		godMode = childIndex < numRunningLastTime && !noGod;
	}

	protected sealed override void ReviewChildResult (int childIndex, Status childResult)
	{
		Result = childResult;
	}

	private void EndTick ()
	{
		// Stored for the next tick's GetChildShoulds.
		numRunningLastTime = numRunningThisTime;
	}
}

#endregion
