// Stand-in for Unity's rendering side (UnityEngine.Camera, Light, ParticleSystem, Renderer and its kinds,
// Material, Shader, Texture, RenderTexture, Graphics, CanvasGroup). Nothing is drawn: the components keep
// what the game sets; the camera projects like a Unity camera, for mouse aiming.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		// The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (!camera.enabled || !camera.gameObject.activeInHierarchy)
					{
						continue;
					}
					if (camera.CompareTag("MainCamera"))
					{
						return camera;
					}
					if (first == null)
					{
						first = camera;
					}
				}
				return first;
			}
		}

		private float Aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		private float HalfHeight
		{
			get { return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); }
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			float x = (position.x / Screen.width * 2f - 1f) * HalfHeight * Aspect;
			float y = (position.y / Screen.height * 2f - 1f) * HalfHeight;
			return new Ray(t.position, (t.forward + t.right * x + t.up * y).normalized);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 d = position - t.position;
			float depth = Vector3.Dot(d, t.forward);
			float scale = depth * HalfHeight;
			float x = Vector3.Dot(d, t.right) / (scale * Aspect);
			float y = Vector3.Dot(d, t.up) / scale;
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, depth);
		}
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Renderer : Component
	{
		// One material slot, empty until the game or the host fills it.
		private Material[] slots = new Material[1];

		public bool enabled { get; set; } = true;

		public Material material
		{
			get { return slots.Length > 0 ? slots[0] : null; }
			set
			{
				if (slots.Length == 0)
				{
					slots = new Material[1];
				}
				slots[0] = value;
			}
		}

		// Both ways a copy, as in Unity.
		public Material[] materials
		{
			get { return (Material[])slots.Clone(); }
			set { slots = (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class Shader : Object
	{
		public Shader(string name)
		{
			this.name = name;
		}
	}

	public class Material : Object
	{
		private System.Collections.Generic.Dictionary<string, Vector4> vectors = new System.Collections.Generic.Dictionary<string, Vector4>();
		private System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }

		public void SetVector(string name, Vector4 value)
		{
			vectors[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}
	}

	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
