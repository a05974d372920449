// Stand-in for the Unity engine's built-in components (UnityEngine). Physics is not simulated: bodies keep
// their state, Raycast tests box colliders, contacts come from the host. Rendering keeps state only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force;
		public Vector3 relativeForce;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 connectedAnchor;
		public bool autoConfigureConnectedAnchor = true;
	}

	public class SpringJoint : Joint
	{
		public float spring = 10;
		public float damper = 0.2f;
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	/// <summary>A contact the host reports to OnCollisionEnter.</summary>
	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public Collision(Collider collider, Vector3 relativeVelocity) { this.collider = collider; this.relativeVelocity = relativeVelocity; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public static class Physics
	{
		/// <summary>Nearest enabled, solid box collider on the ray; a box the ray starts in is not hit, as in Unity.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = float.MaxValue;
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					// Trigger colliders are always skipped here. Unity's raycast also hits
					// triggers unless Physics.queriesHitTriggers is turned off.
					if (!box.enabled || box.isTrigger) continue;
					// The box is tested axis-aligned and sized by its own localScale only, so
					// rotation and any parent's scale are ignored. Unity tests the collider as
					// oriented and scaled in the world.
					Vector3 s = box.transform.localScale, c = box.transform.position + box.center;
					Vector3 half = new Vector3(Mathf.Abs(box.size.x * s.x), Mathf.Abs(box.size.y * s.y), Mathf.Abs(box.size.z * s.z)) / 2;
					float t = Enter(origin, d, c - half, c + half);
					if (t > 0 && t <= maxDistance && t < best)
					{
						best = t;
						hitInfo = new RaycastHit { point = origin + d * t, distance = t, collider = box };
					}
				}
			}
			return best < float.MaxValue;
		}

		static float Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max)
		{
			float near = float.MinValue, far = float.MaxValue;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-6f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) return -1;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : -1;
		}
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Moving Platform" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Color color = Color.white;

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
		}

		public float GetFloat(string property) { return floats.TryGetValue(property, out float v) ? v : 0f; }
		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		[NonSerialized] bool instanced;

		/// <summary>Reading it gives this renderer its own copy of the material, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (!instanced) { sharedMaterial = new Material(sharedMaterial); instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		/// <summary>
		/// The line always has exactly two points, and an index past 1 throws. Unity's LineRenderer
		/// has a settable positionCount.
		/// </summary>
		Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash;
		public float length;
	}

	/// <summary>SetTrigger enters the state "Base Layer.&lt;Trigger&gt;" (first letter upper case); every state lasts length seconds.</summary>
	public class Animator : Behaviour
	{
		public float length = 0.25f;
		int state = StringToHash("Base Layer.Idle");
		public readonly List<string> triggers = new List<string>();

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name) hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
			// The state changes at once, with no controller or transition. In Unity a trigger
			// moves the state only through a controller transition, on the Animator's next update.
			state = StringToHash("Base Layer." + char.ToUpperInvariant(name[0]) + name.Substring(1));
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { fullPathHash = state, length = length };
		}

		internal override void OnEngineDisable() { state = StringToHash("Base Layer.Idle"); }
	}

	/// <summary>Alive for duration seconds after Play; plays when its object wakes if playOnAwake.</summary>
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public float duration = 1f;
		public int plays;
		float endTime = -1f;

		/// <summary>
		/// Nothing loops here: isPlaying and IsAlive turn false duration seconds after Play. In
		/// Unity a system loops by default, and IsAlive also counts particles still alive.
		/// </summary>
		public void Play() { plays++; endTime = Time.time + duration; }
		public bool isPlaying { get { return Time.time < endTime; } }
		public bool IsAlive() { return isPlaying; }
		internal override void OnEngineAwake() { if (playOnAwake) Play(); }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		public int renders;

		/// <summary>The active, enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects.ToArray())
				{
					Camera c = go.GetComponent<Camera>();
					if (c && c.isActiveAndEnabled && go.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		public void Render() { renders++; }
	}

	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	/// <summary>Nothing is rendered here: a texture is blank (black), so a large atlas costs nothing.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		/// <summary>Packs the textures in rows within maxSize and shrinks the atlas to what they use; one UV rect each.</summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maxSize)
		{
			var placed = new Rect[textures.Length];
			int x = 0, y = 0, row = 0, used = 0;
			for (int i = 0; i < textures.Length; i++)
			{
				// Textures are never scaled down here. Textures that overrun maxSize are cut off
				// by the clamped atlas size, and their UV rects pass 1. Unity shrinks the textures
				// until they fit.
				if (x > 0 && x + textures[i].width > maxSize) { x = 0; y += row + padding; row = 0; }
				placed[i] = new Rect(x, y, textures[i].width, textures[i].height);
				x += textures[i].width + padding;
				row = Math.Max(row, textures[i].height);
				used = Math.Max(used, x);
			}
			width = Math.Max(1, Math.Min(maxSize, used));
			height = Math.Max(1, Math.Min(maxSize, y + row));
			return placed.Select(r => new Rect(r.x / width, r.y / height, r.width / width, r.height / height)).ToArray();
		}

		/// <summary>A real PNG (8-bit RGBA) of the texture's size, blank.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) raw.Write(new byte[] { 0, 0, 0, 255 });
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new MemoryStream();
			WriteInt(header, width);
			WriteInt(header, height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			var data = new MemoryStream();
			using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(z);
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}
}
