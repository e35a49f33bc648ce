/*
 * Shows live weather by polling a weather web service about once a minute and spawning matching
 * effect and cloud prefabs under the given roots. coStart registers a click tracker per style,
 * then loops coUpdateWeather, which gets JSON from coGetJson and passes the condition code to
 * ChangeWeather and the cloud percentage to ChangeClouds. The _updatingWeather flag is shared by
 * coUpdateWeather, coFetchAndUpdateTemperature and coShutDown so that only one fetch runs at a
 * time and shutdown waits for it. ShutDown sets _shuttingDown to end the polling loop, removes the
 * current effects, slides the clouds out and disables the component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WeatherControl : MonoBehaviour {
	public TextMesh temperatureText;
	
	/// <summary>
	/// Once set, the coStart loop exits after its current pass, so polling never resumes on this
	/// instance.
	/// </summary>
	private bool _shuttingDown = false;
	private bool _updatingWeather = false;
	
	[Serializable]
	public class WeatherStyle {
		public int min;
		public int max;
		public string name;
		public string additional;
		public Collider switchButton;
		public AudioClip wakeUpSound;
		
		public MouseTracker tracker;
	}
	
	[Serializable]
	public class CloudStyle {
		public string name;
		public float percent;
	}

	/// <summary>
	/// The style now shown; null means nothing is shown. ChangeWeather compares references against
	/// it to skip redundant changes.
	/// </summary>
	private WeatherStyle _style;

	private GameObject current;
	private GameObject currentAdditional;
	public WeatherStyle[] styles;
	
	public CloudStyle[] _cloudStyles;
	/// <summary>
	/// -1 matches no index, so the first ChangeClouds call always spawns a cloud prefab.
	/// </summary>
	private int _currentCloudStyle = -1;
	private GameObject _currentCloud;
	
	public Transform root;
	public Transform cloudRoot;
	
	void Awake() {
		// Sorting runs only in the editor, so FindStyle's first match is the range with the lowest
		// min and ChangeClouds sees thresholds in ascending order.
		if (Application.isPlaying == false) {
			Array.Sort(styles, delegate(WeatherStyle a, WeatherStyle b) {
				return Comparer<int>.Default.Compare(a.min, b.min);
			});
			
			Array.Sort(_cloudStyles, delegate(CloudStyle a, CloudStyle b) {
				return Comparer<float>.Default.Compare(a.percent, b.percent);
			});
		}
	}
	
	/// <summary>
	/// Maps a clicked tracker back to its style; each tracker is created for a single style in
	/// coStart.
	/// </summary>
	void ChangeWeatherWithTracker(MouseTracker tracker) {
		foreach (WeatherStyle sty in styles) {
			if (sty.tracker == tracker) {
				ChangeWeather(sty);
			}
		}
	}
	
	public WeatherStyle currentWeatherStyle {
		get { return _style; }
	}
	
	/// <summary>
	/// A code outside every range gives a null style, which clears both effects.
	/// </summary>
	void ChangeWeather(int code) {
		WeatherStyle w = FindStyle(code);
		
		ChangeWeather(w);
	}
	
	/// <summary>
	/// Lets the effect's Weather component finish its own stop coroutine before the object is
	/// destroyed; objects without one are destroyed at once.
	/// </summary>
	IEnumerator coStopWeather(GameObject weather) {
		Weather weatherObj = weather.GetComponentInChildren<Weather>();
		if (weatherObj != null)
			yield return StartCoroutine(weatherObj.coStop());
		Destroy(weather);
	}
	
	void ChangeWeather(WeatherStyle style) {
		if (style == _style)
			return;
		
		// Styles are compared by prefab name, so switching between two styles that share a prefab
		// keeps the running instance instead of respawning it.
		bool sameWeather = (style != null) &&
							(_style != null) && (style.name == _style.name);
		bool sameAdditional = (style != null) &&
								(_style != null) && (style.additional == _style.additional);
		_style = style;

		if (style != null) {
			audio.clip = style.wakeUpSound;

			audio.Play();
		}
		
		// The reference is cleared at once so a later change cannot stop the same object twice
		// while its stop coroutine is still running.
		if (current != null && !sameWeather) {
			StartCoroutine(coStopWeather(current));
			current = null;
		}
		
		if (currentAdditional != null && !sameAdditional) {
			StartCoroutine(coStopWeather(currentAdditional));
			currentAdditional = null;
		}
		
		if (style != null && sameWeather == false) {
			// Prefabs load by name from Resources/meteo; they are placed at local z of 5 under
			// root with their rotation reset.
			current = Instantiate(Resources.Load("meteo/" + style.name)) as GameObject;
			
			current.transform.parent = this.root;
			Vector3 p = current.transform.localPosition;
			p.z = 5f;
			current.transform.localPosition = p;
			current.transform.localEulerAngles = Vector3.zero;
			
		}
		
		// An empty additional name means the style has no secondary effect.
		if (style != null && sameAdditional == false && style.additional.Length > 0) {
			currentAdditional = Instantiate(Resources.Load("meteo/" + style.additional)) as GameObject;
			currentAdditional.transform.parent = this.root;
			Vector3 p = currentAdditional.transform.localPosition;
			p.z = 5f;
			currentAdditional.transform.localPosition = p;
			currentAdditional.transform.localEulerAngles = Vector3.zero;
		}
	}
	
	void ChangeClouds(float cloudiness) {
		int findID = 0;
		// The last entry is never tested and acts as the fallback. With percents 30, 70 and 100, a
		// cloudiness of 50 gives index 1 and 90 gives index 2. At least one cloud style is
		// required, since index 0 is used even when the loop does not run.
		for (int i = 0; i < _cloudStyles.Length-1; i++) {
			if (cloudiness < _cloudStyles[i].percent)
				break;
			
			findID++;
		}
		
		if (findID == _currentCloudStyle)
			return;

		_currentCloudStyle = findID;
		StartCoroutine(coChangeClouds(_cloudStyles[findID]));
	}
	
	IEnumerator coChangeClouds(CloudStyle style) {
		// The old cloud slides out completely before the new one slides in, so the two do not
		// animate at the same time.
		GameObject prevCloud = _currentCloud;
		
		float upTime = 2f;
		
		print("instancing clouds/" + style.name);
		_currentCloud = Instantiate(Resources.Load("Clouds/" + style.name)) as GameObject;
		
		if (_currentCloud != null) {
			// Kept inactive until the old cloud has left, so it is not visible during the outgoing
			// tween.
			_currentCloud.SetActive(false);
			_currentCloud.transform.parent = cloudRoot;
			_currentCloud.transform.localPosition = Vector3.zero;
			_currentCloud.transform.localEulerAngles = Vector3.zero;
			_currentCloud.transform.localScale = Vector3.one;
		}

		if (prevCloud) {
			// Slide components are turned off during the tween so they do not fight the anchor
			// offset, then turned back on.
			Slide[] slides = prevCloud.GetComponentsInChildren<Slide>(true);
			System.Array.ForEach(slides, delegate(Slide t) {
                t.enabled = false;
			});
			
			tk2dCameraAnchor[] anchors = prevCloud.GetComponentsInChildren<tk2dCameraAnchor>(true);
			yield return StartCoroutine(Globals.coTweenLerp(upTime, Vector2.zero, new Vector2(0, 300f), delegate(Vector2 t) {
				System.Array.ForEach(anchors, delegate(tk2dCameraAnchor u) {
					u.AnchorOffsetPixels = t;
				});
			}, Globals.easeOutCubic));
			
			System.Array.ForEach(slides, delegate(Slide t) {
				t.enabled = true;
			});
		}
		
		Destroy(prevCloud);

        if (_currentCloud != null)
        {
			_currentCloud.SetActive(true);
			
			Slide[] slides = _currentCloud.GetComponentsInChildren<Slide>(true);
			
			tk2dCameraAnchor[] anchors = _currentCloud.GetComponentsInChildren<tk2dCameraAnchor>(true);
			System.Array.ForEach(anchors, delegate(tk2dCameraAnchor t) {
						// The anchors are bound to the main camera before the offset tween so the
						// pixel offsets are taken relative to it.
						t.AnchorCamera = Camera.main;
			});
			
			System.Array.ForEach(slides, delegate(Slide t) {
                t.enabled = false;
			});
			
			yield return StartCoroutine(Globals.coTweenLerp(upTime, new Vector2(0, 300f), Vector2.zero, delegate(Vector2 t) {
				System.Array.ForEach(anchors, delegate(tk2dCameraAnchor u) {
					u.AnchorOffsetPixels = t;
				});
			}, Globals.easeOutCubic));
			
			System.Array.ForEach(slides, delegate(Slide t) {
				t.enabled = true;
			});
		}
	}
	
	void OnEnable() {
		if (Application.isPlaying)
			StartCoroutine("coStart");
	}
	
	void OnDisable() {
		if (Application.isPlaying)
			StopCoroutine("coStart");
	}
	
	IEnumerator coGetJson(Action<SimpleJSON.JSONNode> onResult) {
		
		Input.location.Start();
		print("starting location");
		
		float timeout = 10f;
		// Waits at most about 10 seconds of frame time for the location service to leave
		// Initializing.
		while (Input.location.status == LocationServiceStatus.Initializing && timeout > 0f) {
			timeout -= Time.deltaTime;
			yield return 0;
		}
		
		WWW weatherRequest = null;
		
		// Without a running location service, a fixed place query is used instead of coordinates.
		// units=metric makes the temperature Celsius.
		if (Input.location.status != LocationServiceStatus.Running) {
			print("Couldn't start location service you'll get Malakoff weather");
			weatherRequest = new WWW("http://api.openweathermap.org/data/2.5/weather?q=Malakoff,fr&units=metric");
		}
		else {
			var infos = Input.location.lastData;
			weatherRequest = new WWW("http://api.openweathermap.org/data/2.5/weather?lat="+infos.latitude+"&lon="+infos.longitude+"&units=metric");
			Flurry.SetLocation(infos.latitude, infos.longitude, infos.horizontalAccuracy, infos.verticalAccuracy);
		}
		
		// The location service is stopped before awaiting the request, since only one reading is
		// needed per fetch.
		Input.location.Stop();
		yield return weatherRequest;
		
		if (weatherRequest.error == null && weatherRequest.error != string.Empty) {
			var json = weatherRequest.text;
			print(json);
			var parsed = SimpleJSON.JSON.Parse(json);
			// onResult always gets exactly one call, with the parsed JSON or with null, so callers
			// can wait on the coroutine and then read their captured value.
			onResult(parsed);
		}
		else {
			onResult(null);
		}
	}
	
	IEnumerator coUpdateWeather () {
		// Skips this pass if another fetch is running; the caller's loop retries after its next
		// 60-second wait.
		if (_updatingWeather)
			yield break;
		
		_updatingWeather = true;
		
		SimpleJSON.JSONNode parsed = null;
		print("Before GetJson");
		yield return StartCoroutine(coGetJson(delegate(SimpleJSON.JSONNode node) {
			parsed = node;
		}));
		print("After GetJson");
		
		if (parsed != null) {
			// The defaults apply when the response lacks these fields: code 800 and a cloudiness
			// of 20.
			int code = 800;
			string weather = "Sky is clear";
			
			var weath = parsed["weather"];
			if (weath != null) {
				var firstWeath = weath[0];
				if (firstWeath != null) {
					if (firstWeath["id"] != null)
						code = firstWeath["id"].AsInt;
					if (firstWeath["description"] != null) {
						weather = firstWeath["description"].Value;
					}
				}
			}
			
			var temp = UpdateTemperature(parsed);
			
			var currentCloudiness = 20f;
			var cloud = parsed["clouds"];
			if (cloud != null && cloud["all"] != null) {
				currentCloudiness = cloud["all"].AsFloat;
			}

			print("weather code:" + code +" ("+weather+") temp:" + temp + " clouds:" + currentCloudiness);
			
			ChangeWeather(code);
			ChangeClouds(currentCloudiness);
		}
		else {
			print("can't contact weather server: using default values");
			// When no response was parsed, code 800 and 50 percent clouds are shown.
			ChangeWeather(800);
			ChangeClouds(50f);
		}
		
		_updatingWeather = false;
		
	}
	
	float UpdateTemperature(SimpleJSON.JSONNode parsed) {
		// Infinity is returned when there is no temperature, and the text is left unchanged.
		var temp = float.PositiveInfinity;
		
		if (parsed != null) {
			var main = parsed["main"];
			if (main != null && main["temp"] != null) {
				temp = main["temp"].AsFloat;
				if (float.IsNaN(temp) == false && float.IsInfinity(temp) == false &&
					 temperatureText != null)
					temperatureText.text = string.Format("{0:00}", Mathf.RoundToInt(temp));
			}
		}
		
		return temp;
	}
	
	public IEnumerator coFetchAndUpdateTemperature() {
		// Returns at once when there is nowhere to show the result or when a fetch is already
		// running.
		if (temperatureText == null || _updatingWeather == true)
			yield break;
		
		_updatingWeather = true;
		
		SimpleJSON.JSONNode parsed = null;
		yield return StartCoroutine(coGetJson(delegate(SimpleJSON.JSONNode node) {
			parsed = node;
		}));
		UpdateTemperature(parsed);
		
		_updatingWeather = false;
	}
	
	public void ShutDown() {
		_shuttingDown = true;
		StartCoroutine(coShutDown());
	}
	
	IEnumerator coShutDown() {
		print ("Shutdown weather");
		// Waits for any fetch in progress so that it cannot spawn new effects after shutdown
		// begins.
		while (_updatingWeather)
			yield return 0;
		
		Coroutine co1 = null, co2 = null, co3 = null;
		if (current != null)
			co1 = StartCoroutine(coStopWeather(current));
		if (currentAdditional != null)
			co2 = StartCoroutine(coStopWeather(currentAdditional));
		if (_currentCloud) {
			Slide[] slides = _currentCloud.GetComponentsInChildren<Slide>(true);
			System.Array.ForEach(slides, delegate(Slide t) {
                t.enabled = false;
            });

			System.Array.ForEach(slides, delegate(Slide t) {
                t.enabled = false;
            });
			
			tk2dCameraAnchor[] cAnchors = _currentCloud.GetComponentsInChildren<tk2dCameraAnchor>(true);
			co3 = StartCoroutine(Globals.coTweenLerp(2f, Vector2.zero, new Vector2(0, 300f), delegate(Vector2 t) {
				System.Array.ForEach(cAnchors, delegate(tk2dCameraAnchor u) {
					u.AnchorOffsetPixels = t;
				});
			}, Globals.easeOutCubic));
			yield return co3;
			
			System.Array.ForEach(slides, delegate(Slide t) {
                t.enabled = true;
            });
		}
		
		yield return co1;
		yield return co2;
		yield return co3;
		
		this.enabled = false;
	}
	
	IEnumerator coStart() {
		foreach (WeatherStyle sty in styles) {
			if (sty.switchButton != null) {
				sty.tracker = new MouseTracker(sty.switchButton, null, null, delegate(MouseTracker t, Vector2 p) {
					ChangeWeatherWithTracker(t);
				});
			}
		}
		
		// Each pass runs a complete fetch and update, then waits 60 seconds.
		while (this.enabled && _shuttingDown == false) {
			yield return StartCoroutine(coUpdateWeather());
			yield return new WaitForSeconds(60f);
		}
	}
	
	void Update() {
		// The component also runs in the editor, where the trackers are not created, so they are
		// polled only in play mode.
		if (Application.isPlaying) {
            foreach (WeatherStyle sty in styles)
            {
                if (sty.tracker != null)
                    sty.tracker.Update();
            }
		}
	}
	
	/// <summary>
	/// Returns the first style whose inclusive min–max range holds the code. For example, code 800
	/// matches a style with min 800 and max 800.
	/// </summary>
	WeatherStyle FindStyle(int code) {
		foreach (WeatherStyle s in styles) {
			if (s.min <= code && s.max >= code)
				return s;
		}
		
		return null;
	}
}
