// Stand-in for FluentBehaviourTree: the node kinds the builder makes. Composites keep no state between
// ticks: each tick starts again from the first child. Written from the game's callers only.
using System;
using System.Collections.Generic;

namespace FluentBehaviourTree
{
	// A node that the builder adds children to.
	public interface IParentBehaviourTreeNode : IBehaviourTreeNode
	{
		void AddChild(IBehaviourTreeNode child);
	}

	// Ticks children in order and returns the first status that is not passOn, or passOn if every child gives it:
	// a selector passes on Failure, a sequence passes on Success.
	public class CompositeNode : IParentBehaviourTreeNode
	{
		readonly BehaviourTreeStatus passOn;
		readonly List<IBehaviourTreeNode> children = new List<IBehaviourTreeNode>();

		public CompositeNode(string name, BehaviourTreeStatus passOn)
		{
			this.passOn = passOn;
		}

		public void AddChild(IBehaviourTreeNode child)
		{
			children.Add(child);
		}

		public BehaviourTreeStatus Tick(TimeData time)
		{
			foreach (var child in children)
			{
				var status = child.Tick(time);
				if (status != passOn)
				{
					return status;
				}
			}
			return passOn;
		}
	}

	// Ticks every child; Failure once numRequiredToFail children fail, else Success once
	// numRequiredToSucceed succeed, else Running.
	public class ParallelNode : IParentBehaviourTreeNode
	{
		readonly int numRequiredToFail;
		readonly int numRequiredToSucceed;
		readonly List<IBehaviourTreeNode> children = new List<IBehaviourTreeNode>();

		public ParallelNode(string name, int numRequiredToFail, int numRequiredToSucceed)
		{
			this.numRequiredToFail = numRequiredToFail;
			this.numRequiredToSucceed = numRequiredToSucceed;
		}

		public void AddChild(IBehaviourTreeNode child)
		{
			children.Add(child);
		}

		public BehaviourTreeStatus Tick(TimeData time)
		{
			int failed = 0;
			int succeeded = 0;
			foreach (var child in children)
			{
				var status = child.Tick(time);
				if (status == BehaviourTreeStatus.Failure)
				{
					failed++;
				}
				else if (status == BehaviourTreeStatus.Success)
				{
					succeeded++;
				}
			}
			if (failed >= numRequiredToFail)
			{
				return BehaviourTreeStatus.Failure;
			}
			if (succeeded >= numRequiredToSucceed)
			{
				return BehaviourTreeStatus.Success;
			}
			return BehaviourTreeStatus.Running;
		}
	}

	// Swaps its one child's Success and Failure; Running passes through.
	public class InverterNode : IParentBehaviourTreeNode
	{
		readonly string name;
		IBehaviourTreeNode child;

		public InverterNode(string name)
		{
			this.name = name;
		}

		public void AddChild(IBehaviourTreeNode child)
		{
			if (this.child != null)
			{
				throw new ApplicationException("Inverter '" + name + "' can have only one child.");
			}
			this.child = child;
		}

		public BehaviourTreeStatus Tick(TimeData time)
		{
			if (child == null)
			{
				throw new ApplicationException("Inverter '" + name + "' has no child.");
			}
			var status = child.Tick(time);
			if (status == BehaviourTreeStatus.Success)
			{
				return BehaviourTreeStatus.Failure;
			}
			if (status == BehaviourTreeStatus.Failure)
			{
				return BehaviourTreeStatus.Success;
			}
			return status;
		}
	}

	// Success when the predicate holds, else Failure.
	public class ConditionNode : IBehaviourTreeNode
	{
		readonly Func<TimeData, bool> predicate;

		public ConditionNode(string name, Func<TimeData, bool> predicate)
		{
			this.predicate = predicate;
		}

		public BehaviourTreeStatus Tick(TimeData time)
		{
			return predicate(time) ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Failure;
		}
	}

	// Returns whatever its function returns.
	public class ActionNode : IBehaviourTreeNode
	{
		readonly Func<TimeData, BehaviourTreeStatus> fn;

		public ActionNode(string name, Func<TimeData, BehaviourTreeStatus> fn)
		{
			this.fn = fn;
		}

		public BehaviourTreeStatus Tick(TimeData time)
		{
			return fn(time);
		}
	}
}
