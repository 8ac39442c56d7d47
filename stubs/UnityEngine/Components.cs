// Stand-in for Unity's built-in components and assets: renderers, text, animator, audio, 2D physics, camera; data holders only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class Sprite : Object
	{
		internal Sprite() { }
		/// <summary>
		/// A settable field fixed at one unit square around the origin; in Unity, Sprite.bounds is
		/// read-only and comes from the sprite's rect and pixels per unit.
		/// </summary>
		public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
	}

	public class Font : Object
	{
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text;
	}

	public class AudioClip : Object
	{
		// No audio data exists: a clip lasts this long.
		public float length = 1f;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Returns a new shader for any name; Unity returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader;
		public Color color = Color.white;
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// Always empty here; Unity returns every asset in the bundle.
		/// </summary>
		public Object[] LoadAllAssets() { return new Object[0]; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material materialField;

		// As in Unity, a renderer always has a material of its own.
		public Material material
		{
			get { if (materialField == null) materialField = new Material((Shader)null); return materialField; }
			set { materialField = value; }
		}
		/// <summary>
		/// The same object as material; in Unity, reading material gives the renderer its own copy
		/// of sharedMaterial.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }

		// The world box the renderer covers: one unit square scaled by the transform.
		public virtual Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0f));
			}
		}

		// Enabled, active, and inside the view of the camera tagged MainCamera.
		public bool isVisible
		{
			get
			{
				if (!enabled || destroyed || !gameObject.activeInHierarchy) return false;
				Camera camera = Camera.main;
				return camera != null && camera.view.Intersects(bounds);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 size = sprite == null ? new Vector3(1f, 1f, 0f) : sprite.bounds.size;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), 0f));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public Font font;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public int fontSize;
		public FontStyle fontStyle;
	}

	// TextMesh layout settings: the game copies them and names no value.
	public enum TextAnchor { }
	public enum TextAlignment { }
	public enum FontStyle { }

	public struct AnimatorStateInfo
	{
		internal int hash;
		public int nameHash { get { return hash; } }
	}

	public struct AnimatorClipInfo
	{
		public float weight;
	}

	public class AnimationEvent
	{
		public AnimatorClipInfo animatorClipInfo;
	}

	public class Animator : Behaviour
	{
		// Parameters by name: triggers stay set until reset, as no clip consumes them here.
		public Dictionary<string, object> parameters = new Dictionary<string, object>();
		// Layer names; Play(state, layer) sets a layer's current state.
		public List<string> layers = new List<string> { "Base Layer" };
		private Dictionary<int, int> states = new Dictionary<int, int>();

		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		/// <summary>
		/// Does nothing, so no state or parameter changes; Unity's Update advances the animator by
		/// deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }

		public int layerCount { get { return layers.Count; } }
		public string GetLayerName(int layerIndex) { return layers[layerIndex]; }
		public void Play(string stateName, int layer) { states[layer] = StringToHash(layers[layer] + "." + stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			int hash;
			states.TryGetValue(layerIndex, out hash);
			return new AnimatorStateInfo { hash = hash };
		}

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		private bool playing;
		private bool paused;
		private float remaining;
		private float startedAt;

		// A clip that does not loop ends once its length has passed.
		public bool isPlaying { get { return playing && (loop || Time.unscaledTime - startedAt < remaining); } }

		public void Play()
		{
			playing = true;
			paused = false;
			startedAt = Time.unscaledTime;
			remaining = clip == null ? 0f : clip.length;
			// Each Play logs the clip name; Unity writes nothing to the console when a sound
			// plays.
			Debug.Log("[sound] " + (clip == null ? "(no clip)" : clip.name) + (loop ? " (loop)" : ""));
		}

		public void Stop() { playing = false; paused = false; }

		public void Pause()
		{
			if (!isPlaying) return;
			remaining -= Time.unscaledTime - startedAt;
			playing = false;
			paused = true;
		}

		public void UnPause()
		{
			if (!paused) return;
			playing = true;
			paused = false;
			startedAt = Time.unscaledTime;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody
		{
			get { return gameObject.GetComponentInParent<Rigidbody2D>(); }
		}

		// The world box the shape covers.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
		}

		internal bool Overlaps(Collider2D other)
		{
			CircleCollider2D a = this as CircleCollider2D, b = other as CircleCollider2D;
			if (a != null && b != null)
			{
				float r = a.worldRadius + b.worldRadius;
				return ((Vector2)(a.bounds.center - b.bounds.center)).sqrMagnitude <= r * r;
			}
			// Every pair other than two circles is tested by bounding boxes, so a circle counts as
			// its square and an edge as its box; Unity tests the real shapes.
			return bounds.Intersects(other.bounds);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float worldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
		}

		public override Bounds bounds
		{
			get { float d = worldRadius * 2f; return new Bounds(transform.TransformPoint(offset), new Vector3(d, d, 0f)); }
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public override Bounds bounds
		{
			get
			{
				Vector3 min = transform.TransformPoint(points[0] + offset), max = min;
				foreach (Vector2 p in points)
				{
					Vector3 w = transform.TransformPoint(p + offset);
					min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), 0f);
					max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), 0f);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect = 16f / 9f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.all<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		internal Bounds view
		{
			get { return new Bounds(transform.position, new Vector3(orthographicSize * aspect * 2f, orthographicSize * 2f, 0f)); }
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}
}
