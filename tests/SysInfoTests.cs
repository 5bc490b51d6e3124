using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SysInfoTests
{
	static SysInfoDisplay Scene()
	{
		Frames.NewScene();
		Scenes.SysInfo();
		Host.StartLoop();
		Frames.Step(1);
		return Host.Find("SysInfoDisplay").GetComponent<SysInfoDisplay>();
	}

	[Fact]
	public void PanelShowsThisMachineAndRefreshesEachSecond()
	{
		var panel = Scene();
		var text = Host.Find("SysInfo").GetComponent<Text>();
		Assert.Contains("Device name: " + Environment.MachineName + "\n", text.text);
		Assert.Contains("CPU count: " + Environment.ProcessorCount + "\n", text.text);
		Assert.Contains("Mac: " + panel.getMacAddress() + "\n", text.text);
		Assert.Contains("CPU: -1\n", text.text);

		text.text = "";
		Frames.Step(1, 1.0f);
		Assert.Contains("CPU: -1\n", text.text);
	}

	[Fact]
	public void OnAndroidCpuLoadComesFromProcStatAndTheMacFallsBackToTheInterfaces()
	{
		var panel = Scene();
		string interfacesMac = panel.getMacAddress();
		Application.platform = RuntimePlatform.Android;
		Assert.Equal(interfacesMac, panel.getMacAddress());

		panel.getCpuStatsAndroid();
		for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 300; ) { }
		float busy = panel.getCpuStatsAndroid();
		Assert.InRange(busy, 0.1f, 100f);
	}
}
