// Stand-in for FluentBehaviourTree: the status, time and node types every tree node uses.
// Written from the game's callers only.
namespace FluentBehaviourTree
{
	public enum BehaviourTreeStatus
	{
		Success,
		Failure,
		Running
	}

	// What a tick is given.
	public struct TimeData
	{
		public TimeData(float deltaTime)
		{
			this.deltaTime = deltaTime;
		}

		public float deltaTime;
	}

	public interface IBehaviourTreeNode
	{
		BehaviourTreeStatus Tick(TimeData time);
	}
}
