using UnityEngine;

/// <summary>
/// Fades the camera to, and from a particular color. Stores the fade amount,
/// and updates it in the material when rendering.
/// </summary>
[ExecuteInEditMode]
public class CameraFade : MonoBehaviour
{
	[Range(0, 1f)]
	public float fadeAmount;

	[SerializeField]
	private Shader cameraFadeShader;
	private Material cameraFadeMaterial;

	//The colour to fade to.
	[SerializeField]
	private Color fadeColor = Color.black;

	private Material CameraFadeMaterial
	{
		get
		{
			if ( cameraFadeMaterial == null )
			{
				cameraFadeMaterial = new Material(cameraFadeShader);
			}

			return cameraFadeMaterial;
		}
	}

	//Called when the camera has finished rendering
	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		CameraFadeMaterial.SetVector("_Color", fadeColor);
		CameraFadeMaterial.SetFloat("_FadeAmount", fadeAmount);

		Graphics.Blit(source, destination, CameraFadeMaterial);
	}
}
