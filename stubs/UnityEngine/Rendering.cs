// Stand-in for the Unity engine: renderers, Camera (plain orthographic math), Animator and ParticleSystem; nothing draws.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		public int sortingOrder;

		public int sortingLayerID;

		public string sortingLayerName = "Default";

		private Material currentMaterial;

		/// <summary>A renderer always carries a material, as the engine's default one.</summary>
		public Material material
		{
			get { return currentMaterial ?? (currentMaterial = new Material()); }
			set { currentMaterial = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;

		public Color color = Color.white;

		public bool flipX;

		public bool flipY;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public Color backgroundColor;

		/// <summary>The first active camera tagged "MainCamera", else the first active camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = FindObjectsOfType<Camera>();
				foreach (Camera c in cameras)
				{
					if (c.enabled && c.tag == "MainCamera") return c;
				}
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		private float UnitsPerPixel => 2f * orthographicSize / Screen.height;

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 p)
		{
			return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return ScreenToWorldPoint(ViewportToScreenPoint(p));
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
	}

	public class ParticleSystem : Component
	{
		public struct EmitParams
		{
			public Vector3 velocity;
		}

		public struct MainModule
		{
			public float duration;
		}

		public MainModule main = new MainModule { duration = 5f };

		public float emissionRate = 10f;

		public Color startColor = Color.white;

		public bool isPlaying { get; private set; }

		/// <summary>Particles emitted and not cleared; nothing draws them.</summary>
		public int particleCount { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Clear()
		{
			particleCount = 0;
		}

		public void Emit(EmitParams emitParams, int count)
		{
			particleCount += count;
		}
	}
}

namespace UnityEngine.U2D
{
	public class PixelPerfectCamera : Behaviour
	{
		public int refResolutionX = 320;

		public int refResolutionY = 180;
	}
}

// The next two namespaces are named by using lines in src/; one type each makes them exist.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On
	}
}

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
	}
}
