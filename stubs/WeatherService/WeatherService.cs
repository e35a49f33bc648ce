// Stand-in for OpenWeatherMap's current weather service: GET /data/2.5/weather with q=CITY,CC or
// lat=..&lon=.., answered in that service's shape from places.csv beside it. Any host name is
// accepted, since the app's request comes through http_proxy with the service's host in it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace WeatherStandIn {
	public static class WeatherService {
		static string[][] places;

		public static void Main(string[] args) {
			Start(int.Parse(args[0]));
			Console.WriteLine("weather service on port " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public static HttpListener Start(int port) {
			places = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "places.csv")).Skip(1).Select(l => l.Split(',')).ToArray();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			new Thread(() => {
				while (listener.IsListening) {
					try { Answer(listener.GetContext()); } catch (HttpListenerException) { } catch (ObjectDisposedException) { }
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		static double Number(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

		static void Answer(HttpListenerContext c) {
			var q = c.Request.QueryString;
			string[] place = null;
			if (q["q"] != null) {
				var city = q["q"].Split(',');
				place = places.FirstOrDefault(p => p[0].Equals(city[0], StringComparison.OrdinalIgnoreCase) &&
					(city.Length < 2 || p[1].Equals(city[1], StringComparison.OrdinalIgnoreCase)));
			} else if (q["lat"] != null && q["lon"] != null) {
				double lat = Number(q["lat"]), lon = Number(q["lon"]);
				place = places.OrderBy(p => Math.Pow(Number(p[2]) - lat, 2) + Math.Pow(Number(p[3]) - lon, 2)).First();
			}
			object body;
			if (!c.Request.Url.AbsolutePath.EndsWith("/data/2.5/weather") || place == null) {
				c.Response.StatusCode = 404;
				body = new { cod = "404", message = "city not found" };
			} else {
				int id = int.Parse(place[4]);
				string[] groups = { "", "", "Thunderstorm", "Drizzle", "", "Rain", "Snow", "Mist", id == 800 ? "Clear" : "Clouds" };
				double temp = Number(place[6]);
				temp = q["units"] == "metric" ? temp : q["units"] == "imperial" ? temp * 9 / 5 + 32 : temp + 273.15;
				body = new {
					coord = new { lon = Number(place[3]), lat = Number(place[2]) },
					weather = new[] { new { id, main = groups[id / 100], description = place[5] } },
					main = new { temp },
					clouds = new { all = int.Parse(place[7]) },
					name = place[0],
					cod = 200
				};
			}
			var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
			c.Response.ContentType = "application/json";
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}
}
