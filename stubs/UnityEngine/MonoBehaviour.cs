// Stand-in for the Unity engine: MonoBehaviour (the base of the game's scripts; its messages are
// dispatched by Engine) with coroutines, and the yield instructions coroutines wait on.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (gameObject == null || !gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	/// A running coroutine; yield it to wait until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int lastFrame;          // the frame it last ran in (it runs at most once a frame)
		internal object waitingOn;       // what it yielded
		internal float resumeTime;       // for WaitForSeconds / WaitForSecondsRealtime

		internal Coroutine() { }
	}

	/// Waits the given time in scaled time (Time.time).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// Waits the given time in real (unscaled) time.
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float waitUntil = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < waitUntil) return true;
				waitUntil = -1f;
				return false;
			}
		}
	}

	/// Resumes after this frame's OnGUI.
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
}
