// Stand-in for the Unity engine: navigation with the Unity 5 names in namespace UnityEngine
// (NavMeshAgent, NavMeshObstacle, NavMesh, NavMeshHit). The whole horizontal plane is walkable: an agent
// walks its transform straight toward its destination at its speed, facing where it goes, at the height
// it stood at when placed (its height on the flat navmesh).

namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		static readonly string[] builtinAreas = { "Walkable", "Not Walkable", "Jump" };

		/// Everything is on the navmesh: the nearest point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}

		/// The built-in areas are Walkable 0, Not Walkable 1, Jump 2; any other name is -1.
		public static int GetAreaFromName(string areaName)
		{
			return System.Array.IndexOf(builtinAreas, areaName);
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}

	public class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_HasPath;
		float? m_Height;

		public float speed { get; set; } = 3.5f;
		public bool isStopped { get; set; }

		public bool isOnNavMesh { get { return isActiveAndEnabled && gameObject.IsLive; } }
		public bool pathPending { get { return false; } }

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set { SetDestination(value); }
		}

		/// The distance left along the (straight, flat) path; 0 without a path.
		public float remainingDistance { get { return m_HasPath ? Flat(m_Destination - transform.position).magnitude : 0f; } }

		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }

		public void ResetPath()
		{
			m_HasPath = false;
		}

		/// Walks maxDistance along the path: hit.position is where that ends (the destination if nearer,
		/// the agent's own position without a path). Returns false: no area boundary is ever met.
		public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
		{
			Vector3 from = transform.position;
			Vector3 to = from;
			if (m_HasPath)
			{
				Vector3 toDestination = Flat(m_Destination - from);
				to = from + Vector3.ClampMagnitude(toDestination, maxDistance);
			}
			hit = new NavMeshHit { position = to };
			return false;
		}

		static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

		internal static void MoveAgents(float dt)
		{
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is NavMeshAgent agent && agent.enabledState && !agent.destroyed) agent.Walk(dt);
				}
			}
		}

		void Walk(float dt)
		{
			if (m_Height == null) m_Height = transform.position.y;
			if (!m_HasPath || isStopped || dt <= 0f) return;
			Vector3 position = transform.position;
			position.y = m_Height.Value;
			Vector3 toTarget = Flat(m_Destination - position);
			float distance = toTarget.magnitude;
			float step = Mathf.Min(speed * dt, distance);
			if (step <= 1E-6f) return;
			Vector3 direction = toTarget / distance;
			transform.position = position + direction * step;
			transform.rotation = Quaternion.LookRotation(direction);
		}
	}
}
