using System;
using UnityEngine;
using Xunit;

// The engine state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs frames on the engine stand-in for the tests.
/// </summary>
public static class Run
{
	public const float Frame = 0.02f;

	public static void Seconds(float seconds)
	{
		for (float t = 0; t < seconds; t += Frame) EngineHost.Step(Frame);
	}

	/// <summary>
	/// Steps frames until the condition holds; fails after the given simulated seconds.
	/// </summary>
	public static void Until(Func<bool> condition, float maxSeconds)
	{
		for (float t = 0; !condition(); t += Frame)
		{
			Assert.True(t < maxSeconds, "not reached in " + maxSeconds + " s");
			EngineHost.Step(Frame);
		}
	}

	/// <summary>
	/// A key pressed for one frame, then released.
	/// </summary>
	public static void Press(KeyCode key)
	{
		EngineHost.KeyDown(key);
		EngineHost.Step(Frame);
		EngineHost.KeyUp(key);
		EngineHost.Step(Frame);
	}
}
