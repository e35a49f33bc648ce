using UnityEngine;

public static class tk2dUITime
{
	private static double lastRealTime = 0.0f;
	
	private static float _deltaTime = 1.0f / 60.0f;
	/// <summary>
	/// Gives a time delta that is not dependent on the timescale
	/// to be used in InputManagers
	/// </summary>
	public static float deltaTime { get { return _deltaTime; } }
	
	public static void Init() 
	{
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime;
	}
	
	public static void Update()
	{
		double current = Time.realtimeSinceStartup;
		
		// Cap to 15fps
		if (Time.timeScale < 0.001f)
		{
			// When paused, Time.deltaTime is zero, so real elapsed time is used instead, capped at
			// 1/15 s.
			_deltaTime = Mathf.Min(1.0f / 15.0f, (float)(current - lastRealTime));
		}
		else 
		{
			// Undoes scaling, e.g. 0.008 at scale 0.5 gives 0.016; timeScale is at least 0.001
			// here.
			_deltaTime = (Time.deltaTime/Time.timeScale);
		}
		
		lastRealTime = current;
	}

}
