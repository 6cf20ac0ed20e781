// Stand-in for FluentBehaviourTree's BehaviourTreeBuilder: one mutable builder whose methods all return
// itself. Composites (and Inverter) stay open until End; Build returns the last root closed by End.
// Written from the game's callers only.
using System;
using System.Collections.Generic;

namespace FluentBehaviourTree
{
	public class BehaviourTreeBuilder
	{
		readonly Stack<IParentBehaviourTreeNode> open = new Stack<IParentBehaviourTreeNode>();
		IBehaviourTreeNode root;

		public BehaviourTreeBuilder Selector(string name)
		{
			return Open(new CompositeNode(name, BehaviourTreeStatus.Failure));
		}

		public BehaviourTreeBuilder Sequence(string name)
		{
			return Open(new CompositeNode(name, BehaviourTreeStatus.Success));
		}

		public BehaviourTreeBuilder Parallel(string name, int numRequiredToFail, int numRequiredToSucceed)
		{
			return Open(new ParallelNode(name, numRequiredToFail, numRequiredToSucceed));
		}

		public BehaviourTreeBuilder Inverter(string name)
		{
			return Open(new InverterNode(name));
		}

		public BehaviourTreeBuilder Condition(string name, Func<TimeData, bool> predicate)
		{
			return AddLeaf(name, new ConditionNode(name, predicate));
		}

		public BehaviourTreeBuilder Do(string name, Func<TimeData, BehaviourTreeStatus> fn)
		{
			return AddLeaf(name, new ActionNode(name, fn));
		}

		// Adds an already built tree as a child of the open node.
		public BehaviourTreeBuilder Splice(IBehaviourTreeNode subTree)
		{
			if (subTree == null)
			{
				throw new ArgumentNullException("subTree");
			}
			return AddLeaf("spliced tree", subTree);
		}

		// Closes the open node; closing the outermost one makes it the root.
		public BehaviourTreeBuilder End()
		{
			if (open.Count == 0)
			{
				throw new ApplicationException("End called with no open node.");
			}
			var node = open.Pop();
			if (open.Count == 0)
			{
				root = node;
			}
			return this;
		}

		public IBehaviourTreeNode Build()
		{
			if (root == null)
			{
				throw new ApplicationException("Build called before any node was closed with End.");
			}
			return root;
		}

		BehaviourTreeBuilder Open(IParentBehaviourTreeNode node)
		{
			if (open.Count > 0)
			{
				open.Peek().AddChild(node);
			}
			open.Push(node);
			return this;
		}

		BehaviourTreeBuilder AddLeaf(string name, IBehaviourTreeNode node)
		{
			if (open.Count == 0)
			{
				throw new ApplicationException("'" + name + "' must be inside a Selector, Sequence, Parallel or Inverter.");
			}
			open.Peek().AddChild(node);
			return this;
		}
	}
}
