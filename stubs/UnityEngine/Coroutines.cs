// Stand-in for the Unity engine: the coroutine scheduler. A coroutine runs at once up to its first
// yield, then at most once a frame after Update: `yield return null` next frame (also at timeScale 0),
// WaitForSeconds in scaled time, WaitForSecondsRealtime by its condition,
// WaitForEndOfFrame after OnGUI, a Coroutine or IEnumerator when it ends, an AsyncOperation when done.
// Coroutines stop when their MonoBehaviour is destroyed or its GameObject is deactivated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Reset() { running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = owner, routine = routine };
			running.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running)
			{
				if (ReferenceEquals(c.owner, owner)) c.done = true;
			}
		}

		static void Advance(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			c.waitingOn = null;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, c.owner);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				return;
			}
			object yielded = c.routine.Current;
			if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
			{
				yielded = c.owner.gameObject.IsLive ? Start(c.owner, nested) : null;
			}
			if (yielded is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
			if (yielded is WaitForSecondsRealtime realtime) _ = realtime.keepWaiting;
			c.waitingOn = yielded;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.waitingOn)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time >= c.resumeTime;
				case Coroutine inner: return inner.done;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				case AsyncOperation operation: return operation.isDone;
				case WaitForEndOfFrame _: return false;
				default: return true;
			}
		}

		/// Runs the coroutines due now: the regular pass after Update, or the end-of-frame pass.
		internal static void Tick(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.IsLive)
				{
					c.done = true;
					continue;
				}
				if (endOfFrame)
				{
					if (c.waitingOn is WaitForEndOfFrame) Advance(c);
				}
				else if (c.lastFrame != Time.frameCount && Ready(c))
				{
					Advance(c);
				}
			}
			running.RemoveAll(c => c.done);
		}
	}
}
