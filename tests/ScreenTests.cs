using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Example;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// The example's main and movie scenes, against the weather stand-in.
public class ScreenTests : EngineTest {
	WeatherControl control;

	void OpenMain() {
		Application.LoadLevel("mainScene");
		control = (WeatherControl)Object.FindObjectOfType(typeof(WeatherControl));
		Run(0.1f);
	}

	string[] Effects() {
		return control.root.Cast<Transform>().Select(t => t.gameObject.name + " z" + t.localPosition.z).ToArray();
	}

	int Logged(string text) { return Regex.Matches(log.ToString(), Regex.Escape(text)).Count; }

	static void SetLocation(string fix) { System.Environment.SetEnvironmentVariable("LOCATION", fix); }

	[Fact]
	public void WithoutAFixMalakoffIsAskedAndItsStyleShown() {
		OpenMain();
		Assert.Contains("weather code:211 (thunderstorm) temp:17.6 clouds:90", log.ToString());
		Assert.Equal(new[] { "Storm(Clone) z5", "Drizzle(Clone) z5" }, Effects());
		Assert.Equal("thunder", control.audio.clip.name);
		Assert.True(control.audio.isPlaying);
	}

	[Fact]
	public void AFixAsksTheNearestPlaceAndRefreshesAMinuteAfter() {
		SetLocation("51.4,-0.2");
		OpenMain();
		Assert.Contains("Flurry location 51.4,-0.2", log.ToString());
		Assert.Contains("weather code:301 (drizzle) temp:13.4 clouds:75", log.ToString());
		Assert.Equal(new[] { "Drizzle(Clone) z5" }, Effects());
		SetLocation("40,-4");
		Run(59.5f);
		Assert.Equal(1, Logged("weather code:"));
		Run(0.6f);
		Assert.Contains("weather code:800 (clear sky) temp:27.5 clouds:0", log.ToString());
		Run(2.1f);
		Assert.Equal(new[] { "Clear(Clone) z5" }, Effects());
	}

	[Fact]
	public void NoWeatherServerGivesCode800AndCloudiness50() {
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
		OpenMain();
		Assert.Contains("can't contact weather server", log.ToString());
		Assert.Equal(800, control.currentWeatherStyle.min);
		Assert.Equal(new[] { "Broken(Clone)" }, control.cloudRoot.Cast<Transform>().Select(t => t.gameObject.name));
	}

	[Fact]
	public void ANewCloudBandSlidesInAndTheSameBandStays() {
		OpenMain();
		var overcast = control.cloudRoot.GetComponentInChildren<tk2dCameraAnchor>();
		Assert.Equal(Camera.main, overcast.AnchorCamera);
		Assert.InRange(overcast.AnchorOffsetPixels.y, 100f, 300f);
		Assert.False(overcast.GetComponentInChildren<Slide>().enabled);
		Run(2);
		Assert.Equal(0, overcast.AnchorOffsetPixels.y);
		Assert.True(overcast.GetComponentInChildren<Slide>().enabled);

		SetLocation("40,-4");
		Run(59);
		Assert.InRange(overcast.AnchorOffsetPixels.y, 100f, 300f);
		Assert.False(overcast.GetComponentsInChildren<Slide>(true)[0].enabled);
		Run(2.1f);
		Assert.True(overcast == null);
		var few = control.cloudRoot.GetComponentInChildren<tk2dCameraAnchor>();
		Assert.Equal("Few(Clone)", few.gameObject.name);
		Run(64);
		Assert.Equal(2, Logged("weather code:800"));
		Assert.Equal(1, Logged("instancing clouds/Few"));
		Assert.Equal(0, few.AnchorOffsetPixels.y);
	}

	[Fact]
	public void TemperatureIsRoundedAndRefreshedAlone() {
		OpenMain();
		Assert.Equal("18", control.temperatureText.text);
		SetLocation("60,10");
		Start(control, control.coFetchAndUpdateTemperature());
		Run(0.1f);
		Assert.Equal("05", control.temperatureText.text);
		Assert.Equal("Storm", control.currentWeatherStyle.name);

		control.temperatureText = null;
		Assert.True(Start(control, control.coFetchAndUpdateTemperature())());
	}

	[Fact]
	public void ATapOnAStyleButtonSwitchesToIt() {
		Player.AddPrefab("meteo/Clear", () => new GameObject("Clear"));
		OpenMain();
		Program.Tap(400, 80);
		Assert.Equal(800, control.currentWeatherStyle.min);
		Assert.Equal("sun", control.audio.clip.name);
		Run(3);
		Assert.Equal(new[] { "Clear(Clone) z5" }, Effects());
		var clear = control.root.Cast<Transform>().Single();
		Program.Tap(560, 80);
		Assert.Equal(801, control.currentWeatherStyle.min);
		Assert.Equal("breeze", control.audio.clip.name);
		Assert.Same(clear, control.root.Cast<Transform>().Single());
		Program.Tap(80, 80);
		Run(0.1f);
		Assert.Equal(new[] { "Storm(Clone) z5", "Drizzle(Clone) z5" }, Effects());
	}

	[Fact]
	public void ShutDownStopsEverythingForGood() {
		OpenMain();
		Run(2);
		control.ShutDown();
		Run(2.5f);
		Assert.False(control.enabled);
		Assert.Empty(Effects());
		Assert.Equal(300, control.cloudRoot.GetComponentInChildren<tk2dCameraAnchor>().AnchorOffsetPixels.y);
		Run(61);
		Assert.Equal(1, Logged("Before GetJson"));
	}

	[Fact]
	public void TheEditorSortsStylesByMinAndCloudsByPercent() {
		Application.isPlaying = false;
		var go = new GameObject("WeatherControl");
		go.SetActive(false);
		var wc = go.AddComponent<WeatherControl>();
		wc.styles = new[] { 800, 200, 300 }.Select(min => new WeatherControl.WeatherStyle { min = min }).ToArray();
		wc._cloudStyles = new[] { 100f, 25f, 60f }.Select(p => new WeatherControl.CloudStyle { percent = p }).ToArray();
		go.SetActive(true);
		Assert.Equal(new[] { 200, 300, 800 }, wc.styles.Select(s => s.min));
		Assert.Equal(new[] { 25f, 60f, 100f }, wc._cloudStyles.Select(c => c.percent));
	}

	[Fact]
	public void HelpSlidesInAndOutAndReopensOnPage6AfterTheMovie() {
		OpenMain();
		var help = (Help)Object.FindObjectOfType(typeof(Help));
		var panel = help.GetComponentsInChildren<tk2dCameraAnchor>(true)[0];
		var screen = help.start.transform.parent.GetComponent<tk2dCameraAnchor>();
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(-960, panel.AnchorOffsetPixels.y);

		Program.Tap(80, 880);
		Run(1.1f);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(0, panel.AnchorOffsetPixels.y);
		Assert.False(screen.gameObject.activeSelf);
		Assert.Equal(970, screen.AnchorOffsetPixels.y);

		Program.Tap(560, 880);
		Run(1.1f);
		Assert.False(panel.gameObject.activeSelf);
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal(0, screen.AnchorOffsetPixels.y);

		Program.Tap(80, 880);
		Run(1.1f);
		Program.Tap(320, 160);
		Assert.True(Help.inMovie);
		Run(16);
		help = (Help)Object.FindObjectOfType(typeof(Help));
		panel = help.GetComponentsInChildren<tk2dCameraAnchor>(true)[0];
		Assert.False(Help.inMovie);
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(-6 * 640, help.GetComponentInChildren<ScrollView>().content.localPosition.x);
		screen = help.start.transform.parent.GetComponent<tk2dCameraAnchor>();
		Assert.Equal(960, screen.AnchorOffsetPixels.y);
	}

	[Fact]
	public void FadesAndASceneLoadThatFadesTheOldLoaderOut() {
		OpenMain();
		var first = LoadRoot.instance;
		var plane = first.loadPlane.renderer.material;
		first.FadeOut(1);
		Run(0.5f);
		Assert.InRange(plane.color.a, 0.45f, 0.55f);
		Assert.True(first.camera.enabled);
		first.FadeIn(1);
		Run(0.25f);
		Assert.InRange(plane.color.a, 0.2f, 0.3f);
		Run(0.3f);
		Assert.Equal(0, plane.color.a);
		Assert.False(first.camera.enabled);

		first.LoadScene("movieScene", true);
		Run(0.25f);
		Assert.InRange(plane.color.a, 0.45f, 0.55f);
		Run(0.3f);
		Assert.NotNull(Object.FindObjectOfType(typeof(MoviePlayer)));
		Run(5);
		Assert.True(first != null);
		Assert.Equal(1, plane.color.a);
		Run(0.5f);
		Assert.True(first == null);
		Assert.Equal(0, Logged("playing the movie"));
		Run(0.5f);
		Assert.Equal(1, Logged("playing the movie"));
	}

	[Fact]
	public void TheLoadingScreenHoldsFiveSecondsLessTheLoadTime() {
		Player.AddScene("slowMovie", () => {
			Thread.Sleep(1500);
			Application.LoadLevel("movieScene");
		});
		OpenMain();
		var first = LoadRoot.instance;
		first.LoadScene("slowMovie", true);
		Run(0.6f);
		Run(3.2f);
		Assert.True(first != null);
		Run(0.8f);
		Assert.True(first == null);
	}
}
