using RSG;
using UnityEngine;

// A large decal under the queen; hidden until the bee's guilt reaches its threshold.
public class GuiltDecal : MonoBehaviour
{
	[Dependency]
	public GuiltController GuiltController { get; set; }

	[Tooltip("The guilt at which this decal appears.")]
	[SerializeField]
	private float guiltThreshold = 20f;

	private Renderer decalRenderer;

	void Start()
	{
		App.ResolveDependencies(this);
		decalRenderer = Utils.ExpectComponent<Renderer>(gameObject);
		decalRenderer.enabled = false;
	}

	public void AttemptToSpawn()
	{
		if (GuiltController.Guilt >= guiltThreshold)
		{
			decalRenderer.enabled = true;
		}
	}
}
