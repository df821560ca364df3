/*
 * Immediate-mode behaviour tree: each FixedUpdate the subclass's BtRoot runs again and re-declares
 * the tree through Container, Condition and the other factory methods. Node matches each
 * declaration by position against children created on earlier ticks, so the order and types of
 * declared nodes must stay the same every tick. currentContainerOrDecorator tracks which container
 * body is executing and leafDepthCount tracks leaf bodies; together they reject declarations
 * outside BtRoot or inside an action. ShouldRestart and ShouldRun flow from parent to child as
 * nodes are declared, and a Composite reviews each child's result when the next sibling is
 * declared or its body ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BehaviourTree : MonoBehaviour {
	private BlockNode rootNode;
	private ContainerOrDecorator currentContainerOrDecorator;
	private Int32 leafDepthCount;
	private Boolean dependentNodeRestartIsPending;
	protected abstract void BtRoot();
	public Task Root {
		get { return rootNode == null ? null : rootNode.Child; }
	}
	public TNode Container<TNode>(String comment = null) where TNode : Composite, new() {
		return Node<TNode>("Container", comment);
	}
	public TNode LogicalDecorator<TNode>(String comment = null) where TNode : SingleDecorator, new() {
		return Node<TNode>("LogicalDecorator", comment);
	}
	public TNode BlockingDecorator<TNode>(String comment = null) where TNode : RepeatDecorator, new() {
		return Node<TNode>("BlockingDecorator", comment);
	}
	public TNode Condition<TNode>(String comment = null) where TNode : ConditionCheckTask, new() {
		return Node<TNode>("Condition", comment);
	}
	public TNode OneOffAction<TNode>(String comment = null) where TNode : InstantTask, new() {
		return Node<TNode>("OneOffAction", comment);
	}
	public TNode OngoingAction<TNode>(String comment = null) where TNode : LeafTask, new() {
		return Node<TNode>("OngoingAction", comment);
	}
	private TNode Node<TNode>(String baseType, String comment) where TNode : Task, new() {
		if(currentContainerOrDecorator == null) throw new InvalidOperationException("Never declare a tree outside BtRoot(), and never call BtRoot() directly!");
		if(leafDepthCount > 0) throw new InvalidOperationException("You're in an action/condition body, not a container body - you can't add nodes to the tree here");
		TNode node = currentContainerOrDecorator.Node<TNode>(dependentNodeRestartIsPending);
		node.BaseType = baseType;
		if(comment == null) comment = String.Empty;
		node.Comment = comment;
		return node;
	}
	/// <summary>
	/// With stop true the tree is walked with ShouldRun false and ShouldRestart true, so nodes are
	/// reset but not run. The first tick always restarts; ConstructTree uses stop to build the
	/// nodes then without running them.
	/// </summary>
	private void TickTree(Boolean stop) {
		if(currentContainerOrDecorator != null) throw new InvalidOperationException("Nested TickTree() - how did that happen? If you are destroying the tree, please do so outside of BtRoot().");
		try {
			currentContainerOrDecorator = rootNode;
			dependentNodeRestartIsPending = false;
			if(rootNode == null) {
				rootNode = new BlockNode();
				rootNode.TheTree = this;
				rootNode.ShouldRestart = true;
			} else {
				rootNode.ShouldRestart = stop;
			}
			rootNode.ShouldRun = !stop;
			rootNode.Tick(BtRoot);
		} finally {
			// Cleared even if a body throws, so the next tick does not see a stale container and
			// report nesting.
			currentContainerOrDecorator = null;
		}
	}
	private void TickTree() {
		TickTree(false);
	}
	private void StopTree() {
		TickTree(true);
	}
	public void ConstructTree() {
		if(rootNode == null) TickTree(true);
	}
	public virtual void FixedUpdate() {
		TickTree();
	}
	public virtual void OnDisable() {
		StopTree();
	}
	/// <summary>
	/// Restores the previous container afterwards so nested container bodies unwind to their
	/// parent; an exception is logged and swallowed, ending only this body.
	/// </summary>
	internal void ImplementContainerOrDecoratorBody(ContainerOrDecorator containerOrDecorator, Action body) {
		if(containerOrDecorator.TheTree != this) throw new InvalidOperationException();
		var previous = currentContainerOrDecorator;
		try {
			currentContainerOrDecorator = containerOrDecorator;
			body.Invoke();
		} catch(Exception e) {
			Debug.LogException(e, this);
		} finally {
			currentContainerOrDecorator = previous;
		}
	}
	internal TResult ImplementLeafBody<TResult>(Func<TResult> body) {
		leafDepthCount++;
		try {
			return body.Invoke();
		} catch(Exception e) {
			Debug.LogException(e, this);
			// A failing leaf body yields default, e.g. false for a condition, which then counts as
			// FAILURE.
			return default(TResult);
		} finally {
			leafDepthCount--;
		}
	}
	internal void ImplementLeafBody(Action body) {
		leafDepthCount++;
		try {
			body.Invoke();
		} catch(Exception e) {
			Debug.LogException(e, this);
		} finally {
			leafDepthCount--;
		}
	}
	/// <summary>
	/// Every node declared later in this tick restarts; the flag is reset when the next tick
	/// begins.
	/// </summary>
	public void RestartDependentNodes() {
		dependentNodeRestartIsPending = true;
	}
}

public abstract class ContainerOrDecorator : Task {
	internal abstract TNode Node<TNode>(Boolean shouldRestart) where TNode : Task, new();
	internal ContainerOrDecorator() {
	}
}

public abstract class Composite : ContainerOrDecorator {
	protected abstract void GetChildShoulds(Int32 childIndex, out Boolean childShouldRestart, out Boolean childShouldRun);
	protected abstract void ReviewChildResult(Int32 childIndex, Status childResult);
	private List<Task> children = new List<Task>();
	/// <summary>
	/// -1 means no body is open; during BaseTick it is the index of the next child to be declared.
	/// </summary>
	private Int32 nextChildIndex = -1;
	public IList<Task> Children {
		get { return children.AsReadOnly(); }
	}
	protected void BaseTick(Action body) {
		if(nextChildIndex >= 0) throw new InvalidOperationException();
		try {
			nextChildIndex = 0;
			TheTree.ImplementContainerOrDecoratorBody(this, body);
			// Fewer declarations than last tick means the structure changed, e.g. three children
			// before and two now leaves index 2 unclaimed.
			if(nextChildIndex < children.Count) throw new InvalidOperationException("In " + TheTree + ", node " + children[nextChildIndex] + " from an earlier tick was not set up this time - the tree should have one root, and its structure should be static");
			FinishProcessingPreviousChild();
		} finally {
			nextChildIndex = -1;
		}
	}
	internal sealed override TNode Node<TNode>(Boolean shouldRestart) {
		if(nextChildIndex < 0) throw new InvalidOperationException(this + " not currently open as a container");
		FinishProcessingPreviousChild();
		TNode node;
		// Reuse by position: the existing child must have exactly the requested type, not a
		// subclass.
		if(nextChildIndex < children.Count) {
			Task existing = children[nextChildIndex];
			if(existing.GetType() != typeof(TNode)) throw new InvalidOperationException("Node in " + TheTree + " changed from " + existing + " to " + typeof(TNode) + " - the tree should have one root, and its structure should be static");
			node = (TNode)existing;
		} else {
			node = new TNode();
			node.TheTree = TheTree;
			children.Add(node);
		}
		Boolean childShouldRestart, childShouldRun;
		if(ShouldRun) {
			GetChildShoulds(nextChildIndex, out childShouldRestart, out childShouldRun);
		} else {
			childShouldRestart = childShouldRun = false;
		}
		// Restarting puts the child back to RUNNING; it then runs only if this composite runs and
		// its own policy allows that child.
		node.ShouldRestart = childShouldRestart || ShouldRestart || shouldRestart;
		if(node.ShouldRestart) {
			node.ShouldRun = true;
			node.Result = Status.RUNNING;
		}
		node.ShouldRun = childShouldRun && ShouldRun;
		nextChildIndex++;
		return node;
	}
	private void FinishProcessingPreviousChild() {
		if(nextChildIndex > 0) {
			Int32 index = nextChildIndex - 1;
			Task child = children[index];
			// Only children that ran this tick have their result reviewed.
			if(child.ShouldRun) ReviewChildResult(index, child.Result);
		}
	}
}

public sealed class CheckNode : BooleanConditionCheckTask {
	public Boolean Tick(Func<Boolean> body) {
		return BaseTick(body);
	}
}

public abstract class BooleanConditionCheckTask : ConditionCheckTask {
	protected Boolean BaseTick(Func<Boolean> body) {
		var b = false;
		// When not running, returns false and leaves Result as it was.
		if(ShouldRun) {
			b = TheTree.ImplementLeafBody<Boolean>(body);
			Result = b ? Status.SUCCESS : Status.FAILURE;
		}
		return b;
	}
}

public abstract class RepeatDecorator : Decorator {
}
