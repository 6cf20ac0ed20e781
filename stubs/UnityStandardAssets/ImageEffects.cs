// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera components
// that only keep their settings (public fields, with Unity's defaults); nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class TiltShift : MonoBehaviour
	{
		public float blurArea = 1f;
	}

	public class Fisheye : MonoBehaviour
	{
		public float strengthX = 0.05f;
		public float strengthY = 0.05f;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f;
	}

	public class Bloom : MonoBehaviour
	{
		public float bloomIntensity = 0.5f;
	}

	public class Antialiasing : MonoBehaviour
	{
	}
}
