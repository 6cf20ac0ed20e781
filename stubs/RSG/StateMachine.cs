// Stand-in for the RSG fluent state machine (RSG.FluentStateMachine): hierarchical states, each with a
// stack of active child states, built with StateMachineBuilder. Written from the game's callers only.
using System;
using System.Collections.Generic;

namespace RSG
{
	public interface IState
	{
		// The state this one was declared under (null for the root).
		IState Parent { get; }

		// Updates the deepest active state: its update action, then its conditions.
		void Update(float deltaTime);

		// Exits the active child (and its descendants), then pushes and enters the named child.
		void ChangeState(string stateName);

		// Pushes and enters the named child.
		void PushState(string stateName);

		// Pops and exits the active child (and its descendants).
		void PopState();

		void TriggerEvent(string name, EventArgs eventArgs);
	}

	public abstract class AbstractState : IState
	{
		readonly Dictionary<string, AbstractState> children = new Dictionary<string, AbstractState>();
		readonly List<AbstractState> activeChildren = new List<AbstractState>();
		readonly List<KeyValuePair<Func<bool>, Action>> conditions = new List<KeyValuePair<Func<bool>, Action>>();
		readonly Dictionary<string, Action<EventArgs>> events = new Dictionary<string, Action<EventArgs>>();
		Action onEnter;
		Action onExit;
		Action<float> onUpdate;
		bool active;

		public IState Parent { get; internal set; }

		internal void AddChild(string name, AbstractState child)
		{
			child.Parent = this;
			children[name] = child;
		}

		internal void SetEnter(Action action)
		{
			onEnter = action;
		}

		internal void SetExit(Action action)
		{
			onExit = action;
		}

		internal void SetUpdate(Action<float> action)
		{
			onUpdate = action;
		}

		internal void AddCondition(Func<bool> predicate, Action action)
		{
			conditions.Add(new KeyValuePair<Func<bool>, Action>(predicate, action));
		}

		internal void SetEvent(string name, Action<EventArgs> action)
		{
			events[name] = action;
		}

		AbstractState TopChild
		{
			get { return activeChildren.Count > 0 ? activeChildren[activeChildren.Count - 1] : null; }
		}

		// This state is entered, and no child of it is.
		bool IsDeepestActive
		{
			get { return active && activeChildren.Count == 0; }
		}

		internal void Enter()
		{
			active = true;
			if (onEnter != null)
			{
				onEnter();
			}
		}

		// Exits the active descendants deepest first, then this state.
		internal void Exit()
		{
			while (activeChildren.Count > 0)
			{
				var child = TopChild;
				activeChildren.RemoveAt(activeChildren.Count - 1);
				child.Exit();
			}
			active = false;
			if (onExit != null)
			{
				onExit();
			}
		}

		AbstractState FindChild(string stateName)
		{
			AbstractState child;
			if (!children.TryGetValue(stateName, out child))
			{
				throw new ApplicationException("Failed to find child state '" + stateName + "'.");
			}
			return child;
		}

		public void Update(float deltaTime)
		{
			var top = TopChild;
			if (top != null)
			{
				top.Update(deltaTime);
				return;
			}
			// The root is never entered; it only updates its active child.
			if (!active)
			{
				return;
			}
			if (onUpdate != null)
			{
				onUpdate(deltaTime);
			}
			foreach (var condition in conditions.ToArray())
			{
				if (!IsDeepestActive)
				{
					break;
				}
				if (condition.Key())
				{
					condition.Value();
					break;
				}
			}
		}

		public void ChangeState(string stateName)
		{
			var newState = FindChild(stateName);
			var top = TopChild;
			if (top != null)
			{
				activeChildren.RemoveAt(activeChildren.Count - 1);
				top.Exit();
			}
			activeChildren.Add(newState);
			newState.Enter();
		}

		public void PushState(string stateName)
		{
			var newState = FindChild(stateName);
			activeChildren.Add(newState);
			newState.Enter();
		}

		public void PopState()
		{
			var top = TopChild;
			if (top == null)
			{
				return;
			}
			activeChildren.RemoveAt(activeChildren.Count - 1);
			top.Exit();
		}

		public void TriggerEvent(string name, EventArgs eventArgs)
		{
			var top = TopChild;
			if (top != null)
			{
				top.TriggerEvent(name, eventArgs);
				return;
			}
			Action<EventArgs> handler;
			if (active && events.TryGetValue(name, out handler))
			{
				handler(eventArgs);
			}
		}
	}

	// The state class of states declared with a plain .State(name), and of the root.
	public class NormalState : AbstractState
	{
	}
}
