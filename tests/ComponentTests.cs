using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ComponentTests : EngineTest {
	[Fact]
	public void StormFlashesEveryThreeSecondsAndStopsAfterTheFlash() {
		var bloom = new GameObject("Camera").AddComponent<FastBloom>();
		var storm = Spawn("meteo/Storm").GetComponent<Storm>();
		var mat = storm.renderer.material;
		Color full = mat.color;
		Player.Frame();
		Assert.True(bloom.enabled);
		Run(0.25f);
		Assert.True(storm.renderer.enabled);
		Assert.False(bloom.enabled);
		Assert.All(storm._lightnings, l => Assert.True(l._thisRenderer.enabled));
		Run(0.5f);
		Assert.False(storm.renderer.enabled);
		Assert.All(storm._lightnings, l => Assert.False(l._thisRenderer.enabled));
		Assert.Equal(full, mat.color);

		Run(2.3f);
		Assert.True(bloom.enabled);
		var stopped = Start(storm, storm.coStop());
		Player.Frame();
		Assert.False(stopped());
		Run(0.7f);
		Assert.True(stopped());
		Assert.False(storm.enabled);
		Assert.All(storm._lightnings, l => Assert.False(l._thisRenderer.enabled));
		Run(4);
		Assert.False(bloom.enabled);
	}

	[Fact]
	public void LightningBoltGrowsFromStartWidthAndFlashes() {
		var go = new GameObject("Bolt");
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		var bolt = go.AddComponent<LightningGenerator>();
		Player.Frame();
		bolt.Generate(1);
		var mesh = go.GetComponent<MeshFilter>().mesh;
		var mat = bolt._thisRenderer.material;
		Assert.Equal(mesh.vertices.Length, mesh.uv2.Length);
		Assert.Equal(2 * bolt.startWidth, (mesh.vertices[0] - mesh.vertices[1]).magnitude, 3);
		Assert.All(mesh.uv2, u => Assert.InRange(u.x, 0f, 1.0001f));
		int end = System.Array.FindIndex(mesh.uv2, u => u.x > 0.9999f);
		Assert.Equal(2 * bolt.endWidth, (mesh.vertices[end] - mesh.vertices[end + 1]).magnitude, 3);
		Assert.Equal(bolt.startColor, mat.GetColor("_Color"));
		Assert.Equal(0, mat.GetFloat("_Progress"));
		Run(0.15f);
		Assert.InRange(mat.GetFloat("_Progress"), 0.1f, 0.9f);
		Run(0.2f);
		Assert.Equal(1, mat.GetFloat("_Progress"));
		Assert.Equal(bolt.flashColor, mat.GetColor("_Color"));
	}

	[Fact]
	public void LightningIsANineSliceMesh() {
		var go = new GameObject("Lightning");
		go.AddComponent<MeshFilter>();
		go.AddComponent<Lightning>();
		Player.Frame();
		var mesh = go.GetComponent<MeshFilter>().mesh;
		Assert.Equal(16, mesh.vertices.Length);
		Assert.Equal(54, mesh.triangles.Length);
		Assert.Equal(new Vector3(31, 16, 0), mesh.vertices[5]);
		Assert.Equal(new Vector3(500, 32, 0), mesh.vertices[15]);
		Assert.Equal(new Vector2(1 - 31 / 64f, 31 / 64f), mesh.uv[6]);
	}

	[Fact]
	public void WeatherStopEndsEmissionWindAndEveryParticle() {
		var drizzle = Spawn("meteo/Drizzle").GetComponent<Drizzle>();
		Run(3);
		var rain = drizzle.GetComponentInChildren<ParticleSystem>();
		var wind = drizzle.GetComponentInChildren<WindZone>().gameObject;
		int count = rain.particleCount;
		Assert.True(count > 100);
		var stopped = Start(drizzle, drizzle.coStop());
		var left = new ParticleSystem.Particle[count];
		Assert.Equal(count, rain.GetParticles(left));
		Assert.All(left, p => Assert.True(p.lifetime <= 2));
		Assert.False(rain.enableEmission);
		Assert.False(wind.activeSelf);
		Run(2.1f);
		Assert.True(stopped());
		Assert.Equal(0, rain.particleCount);

		var clear = Spawn("meteo/Clear").GetComponent<Weather>();
		stopped = Start(clear, clear.coStop());
		Player.Frame();
		Assert.True(stopped());
	}

	[Fact]
	public void WindSwingsWhileEnabled() {
		var wind = new GameObject("Wind").AddComponent<AnimateWind>();
		var angles = new HashSet<float>();
		for (int i = 0; i < 600; i++) {
			Player.Frame();
			Assert.InRange(wind.transform.localEulerAngles.y, -90f, 90f);
			angles.Add(wind.transform.localEulerAngles.y);
		}
		Assert.True(angles.Count > 20);
		wind.enabled = false;
		Run(1);
		float angle = wind.transform.localEulerAngles.y;
		Run(5);
		Assert.Equal(angle, wind.transform.localEulerAngles.y);
	}

	[Fact]
	public void SpringSettlesOnTargetWithinItsClamps() {
		var go = new GameObject("Spring");
		go.transform.localPosition = new Vector3(0, 0, 3);
		var spring = go.AddComponent<MassSpring>();
		Player.Frame();
		spring.target = new Vector2(1000, 0);
		Run(0.5f);
		Assert.Equal(250, spring.speed.magnitude, 2);
		spring.target = new Vector2(100, -50);
		Run(15);
		Assert.Equal(100, go.transform.localPosition.x, 0);
		Assert.Equal(-50, go.transform.localPosition.y, 0);
		Assert.Equal(3, go.transform.localPosition.z);
		spring.target = new Vector2(0, 0);
		Player.Frame();
		spring.enabled = false;
		spring.enabled = true;
		Assert.Equal(0, spring.speed.magnitude);
	}

	[Fact]
	public void UITimeIgnoresTimeScaleAndCapsPausedFrames() {
		tk2dUITime.Init();
		Assert.Equal(Time.maximumDeltaTime, tk2dUITime.deltaTime);
		Time.timeScale = 0.5f;
		Player.Frame();
		tk2dUITime.Update();
		Assert.Equal(Player.FrameTime, tk2dUITime.deltaTime, 5);
		Time.timeScale = 0;
		Player.Frame();
		tk2dUITime.Update();
		Assert.Equal(Player.FrameTime, tk2dUITime.deltaTime, 4);
		for (int i = 0; i < 10; i++) Player.Frame();
		tk2dUITime.Update();
		Assert.Equal(1 / 15f, tk2dUITime.deltaTime, 5);
	}

	[Fact]
	public void UIAnimatorPlaysWhilePaused() {
		var ui = new GameObject("UI").AddComponent<tk2dUISpriteAnimator>();
		var plain = new GameObject("Plain").AddComponent<tk2dSpriteAnimator>();
		ui.clipFrames = plain.clipFrames = 100;
		tk2dUITime.Init();
		Time.timeScale = 0;
		Run(1);
		Assert.InRange(ui.CurrentFrame, 9, 10);
		Assert.Equal(0, plain.CurrentFrame);
	}

	[Fact]
	public void TouchFromRawValuesOrATouch() {
		var touch = new Touch { phase = TouchPhase.Moved, fingerId = 2, position = new Vector2(10, 20), deltaPosition = new Vector2(1.5f, 0), deltaTime = 0.25f };
		var raw = new tk2dUITouch(TouchPhase.Moved, 2, new Vector2(10, 20), new Vector2(1.5f, 0), 0.25f);
		Assert.Equal("Moved,2,(10.0, 20.0),(1.5, 0.0),0.25", raw.ToString());
		Assert.Equal(raw.ToString(), new tk2dUITouch(touch).ToString());
	}
}
