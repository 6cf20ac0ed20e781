using UnityEngine;

/// <summary>
/// Environment point lights are designated by the designer, once they are switched on (via trigger), they will add themselves
/// to the CellLightOrbit scripts of any players that enter their collider.
/// </summary>
public class EnvironmentPointLight : MonoBehaviour
{
	private void OnTriggerEnter(Collider col)
	{
		if (col.tag == "Player")
		{
			Debug.Log("Setting light");
			col.GetComponent<CellLightOrbit>().AddEnvironmentLightSource(this.gameObject);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.tag == "Player")
		{
			col.GetComponent<CellLightOrbit>().RemoveEnvironmentLightSource(this.gameObject);
		}
	}
}
