// Stand-in for Unity's animation (UnityEngine.Animator, Animation, AnimationState, AnimationClip,
// AnimationCurve, Keyframe). Nothing moves: the components keep the parameters and clips the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// Lists, so that Instantiate gives the clone its own copy.
		private List<string> trueBools = new List<string>();
		private List<string> triggers = new List<string>();

		public void SetBool(string name, bool value)
		{
			trueBools.Remove(name);
			if (value)
			{
				trueBools.Add(name);
			}
		}

		public bool GetBool(string name)
		{
			return trueBools.Contains(name);
		}

		public void SetTrigger(string name)
		{
			if (!triggers.Contains(name))
			{
				triggers.Add(name);
			}
		}

		// Not Unity: whether SetTrigger was called with this name, for a run to read back.
		public bool WasTriggered(string name)
		{
			return triggers.Contains(name);
		}
	}

	public class AnimationClip : Object
	{
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	public class AnimationState
	{
		public string name { get; set; }
		public float length { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		// Instantiate copies the fields as they are: a clone (another instance id) makes its own states first.
		private int statesOwner;

		// Not Unity: the name of the clip last given to Play, for a run to read back.
		public string PlayingClipName { get; private set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				States.TryGetValue(name, out state);
				return state;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			States[newName] = new AnimationState { name = newName, length = clip.length };
		}

		private Dictionary<string, AnimationState> States
		{
			get
			{
				if (statesOwner != GetInstanceID())
				{
					var own = new Dictionary<string, AnimationState>();
					foreach (var pair in states)
					{
						own[pair.Key] = new AnimationState { name = pair.Value.name, length = pair.Value.length };
					}
					states = own;
					statesOwner = GetInstanceID();
				}
				return states;
			}
		}

		public bool Play(string animation)
		{
			PlayingClipName = animation;
			return true;
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}

		public float time { get; set; }
		public float value { get; set; }
	}

	// Evaluates with straight lines between the keys, and holds the end values outside them.
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float span = b.time - a.time;
					return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
