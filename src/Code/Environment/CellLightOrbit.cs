using System.Collections.Generic;
using System;
using UnityEngine;
using RSG;
using System.Linq;

/// <summary>
/// Orbits the Cell Light around the environment light sources.
/// </summary>
public class CellLightOrbit : MonoBehaviour
{
	[Dependency]
	public ISplitSceneManager SplitSceneManager { get; set; }

	[SerializeField]
	private GameObject lightSatellite;

	/// <summary>
	/// The speed at which the light will orbit.
	/// </summary>
	[SerializeField]
	private float lerpMultiplier;

	private Vector3 relativeGlobalPosition;
	private List<GameObject> nearbyLights = new List<GameObject>();

	// Use this for initialization
	private void Start ()
	{
		App.ResolveDependencies(this);
		this.FindAllLights();

		this.SplitSceneManager.SceneChanged += this.SplitSceneManager_SceneChanged;
	}

	private void OnDestroy()
	{
		// Unsubscribes so a scene change after destruction does not call into this destroyed
		// object.
		this.SplitSceneManager.SceneChanged -= this.SplitSceneManager_SceneChanged;
	}

	private void SplitSceneManager_SceneChanged(object sender, EventArgs e)
	{
		this.FindAllLights();
	}

	private void FindAllLights()
	{
		// Replaces the whole list, so lights added through AddEnvironmentLightSource are dropped
		// on Start and on every scene change.
		this.nearbyLights = new List<GameObject>(GameObject.FindGameObjectsWithTag("Light"));
	}

	// Update is called once per frame
	private void Update ()
	{
		//Remove any lights that have been destroyed, since it is faster to do in bulk instead of every OnTrigger[Enter/Exit].
		this.nearbyLights.RemoveAll(item => item == null);

		float currentLowestSqrMag = float.MaxValue;
		GameObject closestLight = null;

		//Find the closest light to the player for the satellite to orbit.
		foreach (GameObject light in this.nearbyLights)
		{
			// Squared distances keep the same ordering as real distances without a square root.
			float sqrMagToLight = (light.transform.position - this.transform.position).sqrMagnitude;

			if (sqrMagToLight < currentLowestSqrMag)
			{
				currentLowestSqrMag = sqrMagToLight;
				closestLight = light;
			}
		}

		// With no lights left, the satellite stays where it was last frame.
		if (closestLight == null)
		{
	    	return;
		}

		Vector3 localToLightPosition = closestLight.transform.position - this.transform.position;
		localToLightPosition.Normalize();

		// t grows with distance, and Vector3.Lerp clamps it to 1. With lerpMultiplier 0.2 and a
		// light 2 units away, t is 0.4, so the satellite covers 40% of the gap this frame; at 5
		// units or more it snaps.
		float t = (closestLight.transform.position - this.transform.position).magnitude * this.lerpMultiplier;

		//Stop the orbit from being stuck to the player's centre, lerp to the light position.
		this.relativeGlobalPosition = Vector3.Lerp(this.relativeGlobalPosition, localToLightPosition * 3f, t);
		
		// The offset is relative, so adding this position keeps the satellite moving with this
		// object. Its target is 3 units from this object, towards the closest light.
		this.lightSatellite.transform.position = this.relativeGlobalPosition + this.transform.position; 
	}

	/// <summary>
	/// Adds the environment light source to the list whose weights determine the orbiting location.
	/// </summary>
	/// <param name="pointLight">Point light.</param>
	public void AddEnvironmentLightSource(GameObject pointLight)
	{
		// Duplicates are allowed, and Remove only takes out the first match.
		nearbyLights.Add(pointLight);
	}

	/// <summary>
	/// Removes the environment light source to the list whose weights determine the orbiting location.
	/// </summary>
	/// <param name="pointLight">Point light.</param>
	public void RemoveEnvironmentLightSource(GameObject pointLight)
	{
		nearbyLights.Remove(pointLight);
	}
}
