using UnityEngine;

// A health orb dropped by a HealthOrbDropper; it heals the player who picks it up.
public class HealthOrb : AbstractPickUp
{
	[Tooltip("The hit points given back to the player.")]
	[SerializeField]
	private int healAmount = 5;

	void Start()
	{
		player = Utils.ExpectComponentInLoadedScenes<Player>();
	}

	void Update()
	{
		if (CheckIfInRange())
		{
			player.Heal(healAmount);
			Destroy(gameObject);
		}
	}
}
