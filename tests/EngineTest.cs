using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Example;
using StandIn;
using UnityEngine;
using WeatherStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts on a cleared engine with the example's scenes and prefabs, no location fix,
/// and the weather requests sent to the weather stand-in; what the scripts print is kept in log.
public abstract class EngineTest {
	protected static readonly int servicePort = StartService();
	protected readonly StringWriter log = new StringWriter();

	protected EngineTest() {
		Player.Clear();
		Scenes.Register();
		Environment.SetEnvironmentVariable("LOCATION", null);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + servicePort);
		Console.SetOut(log);
	}

	static int StartService() {
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		WeatherService.Start(port);
		return port;
	}

	protected static void Run(float seconds) { Program.Run(seconds); }

	protected static GameObject Spawn(string prefab) {
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab));
	}

	/// Runs a coroutine on owner; the result tells whether it has ended.
	protected static Func<bool> Start(MonoBehaviour owner, IEnumerator routine) {
		bool done = false;
		owner.StartCoroutine(Then(routine, () => done = true));
		return () => done;
	}

	static IEnumerator Then(IEnumerator routine, Action end) {
		while (routine.MoveNext()) yield return routine.Current;
		end();
	}
}
