// Plain stand-in for the Unity engine's cameras, renderers, materials, colliders, physics and
// animation (not Unity): it draws nothing; projection and ray tests are real geometry against the
// world boxes of the meshes' bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = .3f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

		public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
			.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

		float Tan => (float)Math.Tan(fieldOfView * Math.PI / 360);

		// The camera looks along its +z; x and y come back in pixels, z as the depth.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var r = pixelRect;
			return new Vector3(r.x + (v.x / (v.z * Tan * r.width / r.height) + 1) * r.width / 2, r.y + (v.y / (v.z * Tan) + 1) * r.height / 2, v.z);
		}

		// The ray starts on the near clip plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			var r = pixelRect;
			var d = new Vector3(((position.x - r.x) / r.width * 2 - 1) * Tan * r.width / r.height, ((position.y - r.y) / r.height * 2 - 1) * Tan, 1);
			return new Ray(transform.position + transform.rotation * (d * nearClipPlane), transform.rotation * d);
		}
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh { get => mesh; set => mesh = value; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// An unknown name makes and caches a new shader here; Unity's Shader.Find returns null for
		/// a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => shaders.TryGetValue(name, out var s) ? s : shaders[name] = new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
			name = source.name + " (Instance)";
		}

		public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
		public void SetFloat(string name, float value) => floats[name] = value;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material assigned;
		readonly List<Material> instances = new List<Material>();

		// Reading gives this renderer's own copy of the assigned material, made once.
		public Material material
		{
			get
			{
				if (assigned is not null && !instances.Contains(assigned))
					instances.Add(assigned = new Material(assigned));
				return assigned;
			}
			set => assigned = value;
		}

		public Material sharedMaterial => assigned;

		public Bounds bounds => Physics.WorldBox(transform, GetComponent<MeshFilter>()?.mesh);
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public enum QueryTriggerInteraction { Ignore }

	public static class Physics
	{
		internal static Bounds WorldBox(Transform t, Mesh mesh)
		{
			if (mesh == null) return new Bounds(t.position, Vector3.zero);
			Vector3 lo = mesh.bounds.min, hi = mesh.bounds.max, min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
			for (int i = 0; i < 8; i++)
			{
				var p = t.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			return new Bounds((min + max) / 2, max - min);
		}

		static IEnumerable<(Collider collider, Bounds box)> Boxes(int layerMask) =>
			Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
				.SelectMany(o => o.components.OfType<MeshCollider>())
				.Where(c => c.enabled && c.sharedMesh != null)
				.Select(c => ((Collider)c, WorldBox(c.transform, c.sharedMesh))).ToArray();

		// The nearest box the ray enters within maxDistance; a box the ray starts inside is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			float best = maxDistance;
			// Every layer is tested here; Unity's Raycast without a mask skips the Ignore Raycast
			// layer.
			foreach (var (collider, box) in Boxes(~0))
			{
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					float o = ray.origin[i], d = ray.direction[i], lo = box.min[i], hi = box.max[i];
					if (Math.Abs(d) < 1e-8f)
					{
						if (o < lo || o > hi) far = float.NegativeInfinity;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near >= 0 && near <= far && near <= best)
				{
					best = near;
					hit = new RaycastHit { point = ray.origin + ray.direction * near, collider = collider };
				}
			}
			return hit.collider is not null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) => Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end));

		public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Boxes(layerMask).Any(b => (Vector3.Max(b.box.min, Vector3.Min(position, b.box.max)) - position).sqrMagnitude <= radius * radius);
	}

	// No clips exist (they are art), so a state only holds its values.
	public class AnimationState
	{
		public float time, speed = 1;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		/// <summary>
		/// An unknown name creates a state here; Unity's indexer returns null for a clip the
		/// component does not have.
		/// </summary>
		public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();

		public void Play(string animation) => this[animation].time = 0;
	}
}
