// Stand-in for the Unity engine: navigation with the Unity 5 names in namespace UnityEngine
// (NavMeshAgent, NavMeshObstacle, NavMesh, NavMeshHit). The whole horizontal plane is walkable: an agent
// walks its transform straight toward its destination at its speed (keeping its height, facing where it
// goes) and stops at its stopping distance.
using System.Collections.Generic;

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
		static readonly List<string> areas = new List<string>(builtinAreas);

		internal static void Reset()
		{
			areas.Clear();
			areas.AddRange(builtinAreas);
		}

		/// Everything is on the navmesh: the nearest point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}

		/// The built-in areas are Walkable 0, Not Walkable 1, Jump 2; other names get 3, 4, … on first use.
		public static int GetAreaFromName(string areaName)
		{
			int index = areas.IndexOf(areaName);
			if (index >= 0) return index;
			if (areas.Count >= 32) return -1;
			areas.Add(areaName);
			return areas.Count - 1;
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}

	public class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_HasPath;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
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
			if (!m_HasPath || isStopped || dt <= 0f) return;
			Vector3 position = transform.position;
			Vector3 toTarget = Flat(m_Destination - position);
			float distance = toTarget.magnitude;
			float step = Mathf.Min(speed * dt, distance - stoppingDistance);
			if (step <= 1E-6f) return;
			Vector3 direction = toTarget / distance;
			if (updatePosition) transform.position = position + direction * step;
			if (updateRotation) transform.rotation = Quaternion.LookRotation(direction);
		}
	}
}
