// The example host: plays the Unity player's part on the engine stand-in. It builds "mainScene",
// then reads commands: wait SECONDS, tap X Y, dump.
using System;
using System.Globalization;
using StandIn;
using UnityEngine;

namespace Example {
	public static class Program {
		public static void Main() {
			Scenes.Register();
			tk2dUITime.Init();
			Application.LoadLevel("mainScene");
			string line;
			while ((line = Console.ReadLine()) != null) {
				var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				if (words[0] == "wait" && words.Length == 2) Run(Number(words[1]));
				else if (words[0] == "tap" && words.Length == 3) Tap(Number(words[1]), Number(words[2]));
				else if (words[0] == "dump") Console.Write(Player.Dump());
				else Console.WriteLine("commands: wait SECONDS, tap X Y, dump");
			}
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// Frames of 1/60 s for that much time; the UI clock is updated before each, as tk2d's UI
		/// manager does.
		public static void Run(float seconds) {
			for (int n = Mathf.RoundToInt(seconds / Player.FrameTime); n > 0; n--) {
				tk2dUITime.Update();
				Player.Frame();
			}
		}

		/// Presses at a screen point for one frame, then releases.
		public static void Tap(float x, float y) {
			Player.Press(x, y);
			Run(Player.FrameTime);
			Player.Release();
			Run(Player.FrameTime);
		}
	}
}
