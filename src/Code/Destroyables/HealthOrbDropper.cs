using UnityEngine;

// Drops a health orb, by chance, from a killed enemy or a cut flower.
public class HealthOrbDropper : MonoBehaviour
{
	[Tooltip("The health orb prefab to drop.")]
	[SerializeField]
	private GameObject healthOrbPrefab;

	[Tooltip("The chance that an orb is dropped."), Range(0.0f, 1.0f)]
	[SerializeField]
	private float chanceToSpawn = 0.5f;

	[Tooltip("How far along the given direction the orb is placed.")]
	[SerializeField]
	private float dropDistance = 0.5f;

	public void randomChanceToSpawnHpOrbs(Vector3 direction)
	{
		if (Random.value < chanceToSpawn)
		{
			Instantiate(healthOrbPrefab, transform.position + direction * dropDistance, Quaternion.identity);
		}
	}
}
