using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the engine stand-in's loop as the example does, with a deltaTime the test picks.
static class Frames
{
	// A new scene and player: fresh data and cache folders, no proxy, default screen.
	public static string NewScene()
	{
		Host.Reset();
		var dir = Directory.CreateTempSubdirectory().FullName;
		Application.persistentDataPath = dir;
		Application.temporaryCachePath = dir;
		Environment.SetEnvironmentVariable("http_proxy", null);
		Screen.dpi = 0;
		return dir;
	}

	public static void Step(int count, float deltaTime = 0.1f)
	{
		for (int i = 0; i < count; i++) Host.Step(deltaTime);
	}

	// Steps frames while real transfers finish, until the condition holds.
	public static void Until(Func<bool> condition, float deltaTime = 0.02f)
	{
		for (int i = 0; i < 2000 && !condition(); i++)
		{
			Thread.Sleep(5);
			Host.Step(deltaTime);
		}
		Assert.True(condition());
	}
}
