// Stand-in for the RSG promise library (RSG.Promise): the non-generic promise the game chains with
// Then/Catch/Done. Written from the game's callers only.
using System;
using System.Collections.Generic;

namespace RSG
{
	public interface IPromise
	{
		// Runs onResolved once this promise resolves; the result resolves after it (or rejects if it throws).
		IPromise Then(Action onResolved);

		// Runs onResolved once this promise resolves; the result settles when the returned promise settles.
		IPromise Then(Func<IPromise> onResolved);

		// Runs onRejected if this promise (or anything before it) rejects; the result then resolves.
		IPromise Catch(Action<Exception> onRejected);

		// Ends the chain: an unhandled rejection is reported through Debug.LogException.
		void Done();
	}

	public class Promise : IPromise
	{
		enum PromiseState { Pending, Resolved, Rejected }

		PromiseState state = PromiseState.Pending;
		Exception rejectionException;
		List<Action> resolveHandlers = new List<Action>();
		List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

		public void Resolve()
		{
			if (state != PromiseState.Pending)
			{
				throw new ApplicationException("Attempt to resolve a promise that is already " + state + ".");
			}
			state = PromiseState.Resolved;
			var handlers = resolveHandlers;
			ClearHandlers();
			foreach (var handler in handlers)
			{
				handler();
			}
		}

		public void Reject(Exception ex)
		{
			if (state != PromiseState.Pending)
			{
				throw new ApplicationException("Attempt to reject a promise that is already " + state + ".");
			}
			state = PromiseState.Rejected;
			rejectionException = ex;
			var handlers = rejectHandlers;
			ClearHandlers();
			foreach (var handler in handlers)
			{
				handler(ex);
			}
		}

		void ClearHandlers()
		{
			resolveHandlers = new List<Action>();
			rejectHandlers = new List<Action<Exception>>();
		}

		// Calls onResolved or onRejected when this promise settles (at once if it already has).
		void Subscribe(Action onResolved, Action<Exception> onRejected)
		{
			switch (state)
			{
				case PromiseState.Resolved:
					onResolved();
					break;
				case PromiseState.Rejected:
					onRejected(rejectionException);
					break;
				default:
					resolveHandlers.Add(onResolved);
					rejectHandlers.Add(onRejected);
					break;
			}
		}

		public IPromise Then(Action onResolved)
		{
			var result = new Promise();
			Subscribe(() =>
			{
				try
				{
					onResolved();
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				result.Resolve();
			}, result.Reject);
			return result;
		}

		public IPromise Then(Func<IPromise> onResolved)
		{
			var result = new Promise();
			Subscribe(() =>
			{
				IPromise inner;
				try
				{
					inner = onResolved();
				}
				catch (Exception ex)
				{
					result.Reject(ex);
					return;
				}
				if (inner == null)
				{
					result.Resolve();
					return;
				}
				var innerPromise = inner as Promise;
				if (innerPromise != null)
				{
					innerPromise.Subscribe(result.Resolve, result.Reject);
				}
				else
				{
					inner.Then(() => result.Resolve()).Catch(result.Reject);
				}
			}, result.Reject);
			return result;
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			var result = new Promise();
			Subscribe(result.Resolve, ex =>
			{
				try
				{
					onRejected(ex);
				}
				catch (Exception handlerEx)
				{
					result.Reject(handlerEx);
					return;
				}
				result.Resolve();
			});
			return result;
		}

		public void Done()
		{
			Subscribe(() => { }, ex => UnityEngine.Debug.LogException(ex));
		}
	}
}
