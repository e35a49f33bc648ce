// The scenes and prefabs of the app, built in code as the Unity player would load them. The
// screen is 640 x 960 pixels; the main camera is pixel-perfect, so screen point (x, y) is world
// point (x - 320, y - 480).
using System.Collections;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace Example {
	/// <summary>
	/// Registers builders with Player under the names Application.LoadLevel and Resources.Load ask
	/// for. Each scene builder makes its roots inactive through Root, wires their fields, and then
	/// calls Open. Awake and OnEnable run only at Open, so they see every field already set.
	/// </summary>
	public static class Scenes {
		/// <summary>
		/// Holds the roots made by the scene builder that is running. Open clears it, so the next
		/// scene starts empty. Prefab builders use Make instead, so their objects never enter this
		/// list.
		/// </summary>
		static readonly List<GameObject> roots = new List<GameObject>();

		/// <summary>
		/// Must run before the first LoadLevel, because scenes and prefabs are looked up by these
		/// exact names.
		/// </summary>
		public static void Register() {
			Player.AddScene("mainScene", BuildMain);
			Player.AddScene("movieScene", BuildMovie);
			Player.AddPrefab("meteo/Storm", BuildStorm);
			Player.AddPrefab("meteo/Drizzle", BuildDrizzle);
			Player.AddPrefab("meteo/Clear", () => {
				var clear = Make("Clear", null, 0, 0);
				clear.AddComponent<Weather>();
				return clear;
			});
			Player.AddPrefab("Clouds/Few", () => BuildClouds("Few", 0.4f));
			Player.AddPrefab("Clouds/Broken", () => BuildClouds("Broken", 0.7f));
			Player.AddPrefab("Clouds/Overcast", () => BuildClouds("Overcast", 1f));
		}

		/// <summary>
		/// The parent is set before localPosition. The parent setter keeps the world position, so
		/// setting the position first would have it rewritten relative to the parent.
		/// </summary>
		static GameObject Make(string name, Transform parent, float x, float y) {
			var go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		/// A scene's root: built inactive, switched on by Open once every field is set.
		static GameObject Root(string name) {
			var go = Make(name, null, 0, 0);
			// Switched off before any component is added, so components attached later wait,
			// unawakened, until Open. Their children are inactive in the hierarchy too.
			go.SetActive(false);
			roots.Add(go);
			return go;
		}

		static void Open() {
			// Roots are switched on in the order Root was called, which sets the order in which
			// their Awake and OnEnable calls run.
			foreach (var go in roots) go.SetActive(true);
			roots.Clear();
		}

		/// <summary>
		/// A 100 × 100 box centred on the object. With the pixel-perfect camera it covers 100 × 100
		/// screen pixels. While Screen stays at the origin, ClearButton at (80, −400) takes taps
		/// from screen x 350 to 450 and y 30 to 130.
		/// </summary>
		static BoxCollider Collider(string name, Transform parent, float x, float y) {
			var box = Make(name, parent, x, y).AddComponent<BoxCollider>();
			box.size = new Vector3(100, 100, 10);
			return box;
		}

		/// <summary>
		/// Button looks up the collider on its own object in Start, so the collider is added first,
		/// on the same object.
		/// </summary>
		static Button MakeButton(string name, Transform parent, float x, float y) {
			return Collider(name, parent, x, y).gameObject.AddComponent<Button>();
		}

		static tk2dCameraAnchor Anchor(GameObject go, Camera camera) {
			var anchor = go.AddComponent<tk2dCameraAnchor>();
			anchor.AnchorCamera = camera;
			return anchor;
		}

		/// <summary>
		/// The listener is stored on LoadRoot. It is null in the main scene; in the movie scene it
		/// is the Movie object.
		/// </summary>
		static void BuildLoadRoot(GameObject listener) {
			var go = Root("LoadRoot");
			// This camera keeps the default tag, so Camera.main still finds the main camera.
			go.AddComponent<Camera>();
			var loading = Make("Loading", go.transform, 0, 0);
			var load = go.AddComponent<LoadRoot>();
			load.loadPlane = Make("LoadPlane", loading.transform, 0, 0).AddComponent<MeshRenderer>();
			load.loadSprite = Make("LoadSprite", loading.transform, 0, -300).AddComponent<tk2dSprite>();
			load.listener = listener;
		}

		static void BuildMain() {
			var cameraObject = Root("Main Camera");
			// The MainCamera tag lets Camera.main, which MouseTracker casts its rays through, find
			// this camera. At z −10 it sits in front of the z 0 colliders, whose near faces are at
			// z −5.
			cameraObject.tag = "MainCamera";
			cameraObject.transform.localPosition = new Vector3(0, 0, -10);
			var camera = cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<tk2dCamera>();
			cameraObject.AddComponent<FastBloom>().enabled = false;

			BuildLoadRoot(null);

			// The normal screen: the help button and a button a weather style along the bottom.
			var screen = Root("Screen");
			Anchor(screen, camera);
			var helpButton = MakeButton("HelpButton", screen.transform, -240, 400);

			var weather = Root("WeatherControl");
			weather.AddComponent<AudioSource>();
			var control = weather.AddComponent<WeatherControl>();
			control.root = Make("Root", weather.transform, 0, 0).transform;
			control.cloudRoot = Make("CloudRoot", weather.transform, 0, 0).transform;
			control.temperatureText = Make("Temperature", weather.transform, 0, 300).AddComponent<TextMesh>();
			// Each style pairs a range of codes, from min to max, with prefab names that match the
			// meteo/ prefabs, a 2 s wake-up clip, and a plain collider used as its switch button.
			// The four ranges do not overlap. The Storm style also names Drizzle as its additional
			// prefab.
			control.styles = new[] {
				Style(800, 800, "Clear", "", "sun", Collider("ClearButton", screen.transform, 80, -400)),
				Style(801, 804, "Clear", "", "breeze", Collider("CloudsButton", screen.transform, 240, -400)),
				Style(200, 232, "Storm", "Drizzle", "thunder", Collider("StormButton", screen.transform, -240, -400)),
				Style(300, 531, "Drizzle", "", "rain", Collider("RainButton", screen.transform, -80, -400)),
			};
			// The names match the Clouds/ prefabs. Percents 25, 60 and 100 go with the prefab
			// alphas 0.4, 0.7 and 1.
			control._cloudStyles = new[] { Clouds("Few", 25), Clouds("Broken", 60), Clouds("Overcast", 100) };

			// Help: its panel is the anchor under it; the pages scroll inside.
			var help = Root("Help");
			var panel = Make("HelpPanel", help.transform, 0, 0);
			Anchor(panel, camera);
			var scroll = Make("ScrollView", panel.transform, 0, 0).AddComponent<ScrollView>();
			scroll.content = Make("Pages", scroll.transform, 0, 0).transform;
			// Pages are spaced 640 apart, the ScrollView's default pageWidth. SetPage(3) moves
			// Pages to x −1920, which brings Page3, at 1920, to x 0.
			for (int i = 0; i < 7; i++) Make("Page" + i, scroll.content, i * 640, 0);
			var helpScript = help.AddComponent<Help>();
			// The help opens from HelpButton, which lives under Screen, not inside the Help tree.
			helpScript.start = helpButton;
			helpScript.close = MakeButton("CloseButton", panel.transform, 240, 400);
			helpScript.movieButton = MakeButton("MovieButton", panel.transform, 0, -320);

			var animator = Root("UIAnimator").AddComponent<tk2dUISpriteAnimator>();
			animator.clipFrames = 8;
			// Open is called last, so every root is switched on only after all fields of the scene
			// are set.
			Open();
		}

		/// <summary>
		/// Each style gets its own 2 s clip, named for its sound.
		/// </summary>
		static WeatherControl.WeatherStyle Style(int min, int max, string name, string additional, string sound, Collider button) {
			return new WeatherControl.WeatherStyle {
				min = min, max = max, name = name, additional = additional,
				wakeUpSound = new AudioClip(sound, 2), switchButton = button
			};
		}

		static WeatherControl.CloudStyle Clouds(string name, float percent) {
			return new WeatherControl.CloudStyle { name = name, percent = percent };
		}

		/// <summary>
		/// Movie is made before LoadRoot, so it is switched on first, and LoadRoot receives it as
		/// its listener.
		/// </summary>
		static void BuildMovie() {
			var movie = Root("Movie");
			movie.AddComponent<MoviePlayer>();
			BuildLoadRoot(movie);
			Open();
		}

		static GameObject BuildStorm() {
			var storm = Make("Storm", null, 0, 0);
			storm.AddComponent<MeshFilter>();
			var flash = storm.AddComponent<MeshRenderer>();
			flash.enabled = false;
			// Reading material gives this renderer its own copy, so the tint stays on this
			// renderer.
			flash.material.color = new Color(0.8f, 0.85f, 1f, 1f);
			storm.AddComponent<Lightning>();
			// Instantiate points the two bolt references at the clone's own bolts.
			storm.AddComponent<Storm>()._lightnings = new[] { Bolt(storm, -120), Bolt(storm, 150) };
			return storm;
		}

		static LightningGenerator Bolt(GameObject storm, float x) {
			var bolt = Make("Bolt", storm.transform, x, 400);
			bolt.AddComponent<MeshFilter>();
			bolt.AddComponent<MeshRenderer>();
			return bolt.AddComponent<LightningGenerator>();
		}

		static GameObject BuildDrizzle() {
			var drizzle = Make("Drizzle", null, 0, 0);
			drizzle.AddComponent<Drizzle>();
			// At 60 a second with a 4 s life, about 240 raindrops are alive once the rain is
			// running.
			var rain = Make("Rain", drizzle.transform, 0, 480).AddComponent<ParticleSystem>();
			rain.emissionRate = 60;
			rain.startLifetime = 4;
			var wind = Make("Wind", rain.transform, 0, 0);
			wind.AddComponent<WindZone>();
			wind.AddComponent<AnimateWind>();
			return drizzle;
		}

		static GameObject BuildClouds(string name, float alpha) {
			var layer = Make(name, null, 0, 0);
			layer.AddComponent<tk2dCameraAnchor>();
			var sprite = Make("CloudSprite", layer.transform, 0, 350);
			sprite.AddComponent<tk2dSprite>().color = new Color(1, 1, 1, alpha);
			sprite.AddComponent<Slide>();
			return layer;
		}
	}

	/// Stands in for the phone's full-screen movie player: told by the movie scene's LoadRoot that
	/// the scene is up, it plays for a few seconds, then goes back to the main scene.
	public class MoviePlayer : MonoBehaviour {
		/// <summary>
		/// Seconds the movie plays. With the host's wait command, 3 s is 180 frames.
		/// </summary>
		public float length = 3;

		void OnLoadFinished() {
			StartCoroutine(coPlay());
		}

		IEnumerator coPlay() {
			print("playing the movie");
			yield return new WaitForSeconds(length);
			// This runs after length seconds of WaitForSeconds, as the coroutine's last step.
			LoadRoot.instance.LoadScene("mainScene", true);
		}
	}
}
