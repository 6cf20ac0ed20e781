// Stand-in for the RSG promise library's PromiseTimer (RSG.PromiseTimer): promises that resolve after
// a time or once a condition holds, advanced by calling Update. Written from the game's callers only.
using System;
using System.Collections.Generic;

namespace RSG
{
	// What a WaitUntil predicate is given on each timer update.
	public struct PromiseTimeData
	{
		// Time since the previous timer update.
		public float deltaTime;
	}

	public interface IPromiseTimer
	{
		IPromise WaitFor(float seconds);

		IPromise WaitUntil(Func<PromiseTimeData, bool> predicate);

		void Update(float deltaTime);
	}

	public class PromiseTimer : IPromiseTimer
	{
		class Wait
		{
			public Func<PromiseTimeData, bool> predicate;
			public double elapsed;
			public Promise promise;
		}

		readonly List<Wait> waits = new List<Wait>();

		public PromiseTimer()
		{
		}

		// Resolves once the accumulated update time reaches seconds (a small tolerance absorbs float rounding).
		public IPromise WaitFor(float seconds)
		{
			double target = seconds - 1e-5;
			var wait = new Wait { promise = new Promise() };
			wait.predicate = time => wait.elapsed >= target;
			waits.Add(wait);
			return wait.promise;
		}

		public IPromise WaitUntil(Func<PromiseTimeData, bool> predicate)
		{
			var wait = new Wait { predicate = predicate, promise = new Promise() };
			waits.Add(wait);
			return wait.promise;
		}

		// Polls every wait that existed when the update began, in the order they were added. Waits that
		// callbacks add during the update are polled from the next update on.
		public void Update(float deltaTime)
		{
			var current = waits.ToArray();
			foreach (var wait in current)
			{
				wait.elapsed += deltaTime;
				var time = new PromiseTimeData { deltaTime = deltaTime };
				bool done;
				try
				{
					done = wait.predicate(time);
				}
				catch (Exception ex)
				{
					waits.Remove(wait);
					wait.promise.Reject(ex);
					continue;
				}
				if (done)
				{
					waits.Remove(wait);
					wait.promise.Resolve();
				}
			}
		}
	}
}
