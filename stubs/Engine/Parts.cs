// Stand-in for the Unity engine (UnityEngine): the components, the services and the device the
// scripts use. There is no renderer or sound: they hold their state, which Player.Dump prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StandIn;

namespace UnityEngine {
	public class Mesh : Object {
		public Vector3[] vertices;
		public int[] triangles;
		public Vector2[] uv, uv2;

		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Material : Object {
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Material(Material source) {
			if (source == null) return;
			name = source.name;
			values = new Dictionary<string, object>(source.values);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color value) { values[property] = value; }
		public Color GetColor(string property) { object v; return values.TryGetValue(property, out v) ? (Color)v : Color.white; }
		public void SetFloat(string property, float value) { values[property] = value; }
		public float GetFloat(string property) { object v; return values.TryGetValue(property, out v) ? (float)v : 0; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		Material instance;

		/// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material {
			get {
				if (instance == null) instance = sharedMaterial = new Material(sharedMaterial);
				return instance;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour {
		public int pixelWidth = 640, pixelHeight = 960;

		/// The enabled camera tagged MainCamera.
		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		/// An orthographic, pixel-perfect camera: one world unit a pixel, the screen's centre on the camera.
		public Ray ScreenPointToRay(Vector3 p) {
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + p.x - pixelWidth / 2f, c.y + p.y - pixelHeight / 2f, c.z), new Vector3(0, 0, 1));
		}
	}

	public abstract class Collider : Component {
		public bool enabled = true;

		public abstract bool Raycast(Ray ray, out RaycastHit hit, float maxDistance);
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// Hits a ray along z, the only kind a pixel-perfect orthographic camera casts.
		public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
			Vector3 c = transform.position + center;
			hit = new RaycastHit { point = new Vector3(ray.origin.x, ray.origin.y, c.z - size.z / 2) };
			return enabled && gameObject.activeInHierarchy &&
				Mathf.Abs(ray.origin.x - c.x) <= size.x / 2 && Mathf.Abs(ray.origin.y - c.y) <= size.y / 2 &&
				hit.point.z - ray.origin.z >= 0 && hit.point.z - ray.origin.z <= maxDistance;
		}
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
		public float emissionRate = 10;
		public float startLifetime = 5;
		public int maxParticles = 1000;
		List<Particle> particles = new List<Particle>();
		float toEmit;

		public struct Particle {
			/// The life left, in seconds.
			public float lifetime;
		}

		public int particleCount { get { return particles.Count; } }

		public int GetParticles(Particle[] buffer) {
			int n = Math.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}

		/// The system then holds just these particles.
		public void SetParticles(Particle[] buffer, int size) { particles = buffer.Take(size).ToList(); }

		void Update() {
			float dt = Time.deltaTime;
			particles = particles.Select(p => { p.lifetime -= dt; return p; }).Where(p => p.lifetime > 0).ToList();
			if (!enableEmission) return;
			for (toEmit += emissionRate * dt; toEmit >= 1; toEmit--)
				if (particles.Count < maxParticles) particles.Add(new Particle { lifetime = startLifetime });
		}
	}

	public class WindZone : Component { }

	public class Animation : Behaviour { }

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip : Object {
		public readonly float length;

		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		double until;

		public bool isPlaying { get { return Time.now < until; } }
		public void Play() { until = clip == null ? 0 : Time.now + clip.length; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public TouchPhase phase;
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
	}

	public static class Application {
		/// False only where the host plays the editor's part.
		public static bool isPlaying = true;

		public static void LoadLevel(string name) { Player.LoadScene(name); }
	}

	public static class Resources {
		public static Object Load(string path) { return Player.LoadPrefab(path); }
	}

	public static class Input {
		internal static bool down, held, up;

		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		public static readonly LocationService location = new LocationService();
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo {
		public float latitude, longitude, horizontalAccuracy, verticalAccuracy;
	}

	/// The device: its fix comes from LOCATION=lat,lon[,accuracy]; without it, as with location
	/// off on a phone, the service stays stopped.
	public class LocationService {
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get; private set; }

		public void Start() {
			var fix = Environment.GetEnvironmentVariable("LOCATION");
			if (string.IsNullOrEmpty(fix)) return;
			var v = fix.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			float accuracy = v.Length > 2 ? v[2] : 0;
			lastData = new LocationInfo { latitude = v[0], longitude = v[1], horizontalAccuracy = accuracy, verticalAccuracy = accuracy };
			status = LocationServiceStatus.Running;
		}

		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	/// A real HTTP GET (honouring http_proxy). Reading text or error waits for the answer, so a
	/// coroutine that yields the request resumes with it finished.
	public class WWW {
		readonly Task<string[]> answer;

		public WWW(string url) { answer = Get(url); }

		public string text { get { return answer.Result[0]; } }
		public string error { get { return answer.Result[1]; } }

		static async Task<string[]> Get(string url) {
			try {
				using (var client = new HttpClient()) {
					var response = await client.GetAsync(url);
					var body = await response.Content.ReadAsStringAsync();
					return new[] { body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase };
				}
			} catch (Exception e) {
				return new[] { "", e.Message };
			}
		}
	}
}
