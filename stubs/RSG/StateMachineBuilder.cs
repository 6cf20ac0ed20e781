// Stand-in for the RSG fluent state machine's builders (RSG.StateMachineBuilder and its state builder).
// Written from the game's callers only.
using System;

namespace RSG
{
	public interface IStateBuilder<T, TParent> where T : AbstractState, new()
	{
		// Declares a child state of class TChild named typeof(TChild).Name.
		IStateBuilder<TChild, IStateBuilder<T, TParent>> State<TChild>() where TChild : AbstractState, new();

		IStateBuilder<TChild, IStateBuilder<T, TParent>> State<TChild>(string name) where TChild : AbstractState, new();

		IStateBuilder<NormalState, IStateBuilder<T, TParent>> State(string name);

		IStateBuilder<T, TParent> Enter(Action<T> onEnter);

		IStateBuilder<T, TParent> Exit(Action<T> onExit);

		IStateBuilder<T, TParent> Update(Action<T, float> onUpdate);

		IStateBuilder<T, TParent> Condition(Func<bool> predicate, Action<T> action);

		IStateBuilder<T, TParent> Event<TEvent>(string name, Action<T, TEvent> action) where TEvent : EventArgs;

		// Finishes this state; back to the builder it was declared on.
		TParent End();
	}

	public class StateBuilder<T, TParent> : IStateBuilder<T, TParent> where T : AbstractState, new()
	{
		readonly TParent parentBuilder;
		readonly T state;

		public StateBuilder(TParent parentBuilder, AbstractState parentState, string name)
		{
			this.parentBuilder = parentBuilder;
			state = new T();
			parentState.AddChild(name, state);
		}

		public IStateBuilder<TChild, IStateBuilder<T, TParent>> State<TChild>() where TChild : AbstractState, new()
		{
			return State<TChild>(typeof(TChild).Name);
		}

		public IStateBuilder<TChild, IStateBuilder<T, TParent>> State<TChild>(string name) where TChild : AbstractState, new()
		{
			return new StateBuilder<TChild, IStateBuilder<T, TParent>>(this, state, name);
		}

		public IStateBuilder<NormalState, IStateBuilder<T, TParent>> State(string name)
		{
			return State<NormalState>(name);
		}

		public IStateBuilder<T, TParent> Enter(Action<T> onEnter)
		{
			state.SetEnter(() => onEnter(state));
			return this;
		}

		public IStateBuilder<T, TParent> Exit(Action<T> onExit)
		{
			state.SetExit(() => onExit(state));
			return this;
		}

		public IStateBuilder<T, TParent> Update(Action<T, float> onUpdate)
		{
			state.SetUpdate(deltaTime => onUpdate(state, deltaTime));
			return this;
		}

		public IStateBuilder<T, TParent> Condition(Func<bool> predicate, Action<T> action)
		{
			state.AddCondition(predicate, () => action(state));
			return this;
		}

		public IStateBuilder<T, TParent> Event<TEvent>(string name, Action<T, TEvent> action) where TEvent : EventArgs
		{
			state.SetEvent(name, eventArgs => action(state, (TEvent)eventArgs));
			return this;
		}

		public TParent End()
		{
			return parentBuilder;
		}
	}

	public class StateMachineBuilder
	{
		readonly NormalState root = new NormalState();

		public IStateBuilder<T, StateMachineBuilder> State<T>(string name) where T : AbstractState, new()
		{
			return new StateBuilder<T, StateMachineBuilder>(this, root, name);
		}

		public IStateBuilder<NormalState, StateMachineBuilder> State(string name)
		{
			return State<NormalState>(name);
		}

		// The root state: it has the top-level states as children and is itself never entered.
		public IState Build()
		{
			return root;
		}
	}
}
