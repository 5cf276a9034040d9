// Stand-in for the game engine's camera, audio, rendering, particle and GUI-text components: plain
// values only, nothing is drawn or played.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float maxDistance = 500;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
		/// <summary>
		/// Only "_Color" reaches color in this stub and other property names are dropped, while
		/// Unity keeps them on the material.
		/// </summary>
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		Material[] ownMaterials;
		// A plain box around the transform.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		// Per-renderer copies of the shared materials, made on first access.
		public Material[] materials
		{
			get
			{
				if (ownMaterials == null)
				{
					ownMaterials = new Material[sharedMaterials.Length];
					for (int i = 0; i < ownMaterials.Length; i++)
						ownMaterials[i] = sharedMaterials[i] == null ? null : new Material(sharedMaterials[i]);
					sharedMaterials = (Material[])ownMaterials.Clone();
				}
				return (Material[])ownMaterials.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		/// <summary>
		/// Play does nothing in this stub, unlike Unity, where it starts the system emitting
		/// particles.
		/// </summary>
		public void Play() { }
	}

	public class GUIText : Behaviour
	{
		public int fontSize;
		public Material material = new Material((Shader)null);
	}

	public class Sprite : Object { }
}
