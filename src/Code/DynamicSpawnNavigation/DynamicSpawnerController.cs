/*
 * Steers a NavMeshAgent towards the player every frame, but holds it still while the player is
 * falling or drowning. Start must run before Update, since Update reads the player it caches.
 */
using UnityEngine;
using RSG;

public class DynamicSpawnerController : MonoBehaviour
{
	[Dependency]
	public IPlayerManager PlayerManager { get; set; }
    private NavMeshAgent agent;
    /// <summary>
    /// The agent is fetched on first use and cached, so the enable and disable methods work even
    /// before Start.
    /// </summary>
    private NavMeshAgent Agent
	{
		get
		{
			if ( this.agent == null )
			{
				this.agent = Utils.ExpectComponent<NavMeshAgent>(this.gameObject);
			}

			return this.agent;
		}
	}

	private Player player;
    private Transform target;

	// Use this for initialization
	private void Start ()
	{
		App.ResolveDependencies(this);

		this.player = this.PlayerManager.Player;
		this.target = this.player.transform;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// An agent that is not on a NavMesh cannot take a destination, so the frame is skipped.
		if (!this.Agent.isOnNavMesh)
		{
			return;
		}

		if(!this.player.IsFalling() && !this.player.Drowning)
		{
		    // Resume undoes a Stop from an earlier frame, so the chase restarts once the player
		    // lands or leaves the water.
		    this.Agent.Resume();
			this.Agent.destination = this.target.position;
		}
		else
		{
			this.Agent.Stop();
		}
	}

	public void EnableNavMeshAgent()
	{
		this.Agent.enabled = true;
	}
	
	public void DisableNavMeshAgent()
	{
		this.Agent.enabled = false;
	}
}
