using UnityEngine;

// Drops health orbs, by chance, from a killed enemy or a cut flower.
public class HealthOrbDropper : MonoBehaviour
{
	[Tooltip("The health orb prefab to drop.")]
	[SerializeField]
	private GameObject healthOrbPrefab;

	[Tooltip("The chance that orbs are dropped."), Range(0.0f, 1.0f)]
	[SerializeField]
	private float chanceToSpawn = 0.5f;

	[Tooltip("How many orbs are dropped at once.")]
	[SerializeField]
	private int numberOfOrbs = 1;

	[Tooltip("The impulse given to an orb that has a Rigidbody.")]
	[SerializeField]
	private float throwForce = 3f;

	[Tooltip("How far along the throw direction an orb without a Rigidbody is placed.")]
	[SerializeField]
	private float dropDistance = 0.5f;

	public void randomChanceToSpawnHpOrbs(Vector3 direction)
	{
		if (Random.value < chanceToSpawn)
		{
			for (int i = 0; i < numberOfOrbs; i++)
			{
				GameObject orb = (GameObject)Instantiate(healthOrbPrefab, transform.position, Quaternion.identity);
				Rigidbody orbRigidbody = orb.GetComponent<Rigidbody>();
				if (orbRigidbody != null)
				{
					orbRigidbody.AddForce(direction * throwForce, ForceMode.Impulse);
				}
				else
				{
					orb.transform.position += direction * dropDistance;
				}
			}
		}
	}
}
