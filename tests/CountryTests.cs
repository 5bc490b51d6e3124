using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class CountryTests
{
	static readonly GeoServer geoServices = new GeoServer(0, new[] { "127.0.0.0-127.255.255.255=DE" });

	static CountryDetection Scene(bool useGeoServices = true)
	{
		Frames.NewScene();
		return Start(useGeoServices);
	}

	// Starts the country scene again, keeping the data folder.
	static CountryDetection Start(bool useGeoServices, Action device = null)
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("http_proxy", useGeoServices ? "http://127.0.0.1:" + geoServices.port : null);
		device?.Invoke();
		Scenes.Country();
		Host.StartLoop();
		return (CountryDetection)UnityEngine.Object.FindObjectOfType(typeof(CountryDetection));
	}

	static Vector3 LocatorAngles() { return Host.Find("Locator").transform.localEulerAngles; }

	[Fact]
	public void LocateByCodeFillsTheCountryAndUnknownCodesFail()
	{
		Frames.NewScene();
		new GameObject("ScreenCtrl", typeof(ScreenCtrl));
		var detection = new GameObject("CountryDetection", typeof(CountryData), typeof(CountryDetection)).GetComponent<CountryDetection>();
		Host.StartLoop();

		detection.StartCoroutine(detection.Locate("DE"));
		Frames.Until(() => detection.done);
		Assert.True(detection.success);
		Assert.Equal(("Germany", "Europe", 51.17f, 10.45f, "DE"), (detection.countryName, detection.continentName, detection.lat, detection.lng, detection.flagTexture.name));

		detection.StartCoroutine(detection.Locate("QQ"));
		Frames.Until(() => detection.done);
		Assert.False(detection.success);
		Assert.Equal("XX", detection.flagTexture.name);
	}

	[Fact]
	public void LocatesByIpWhileTheIndicatorShowsAndTurnsTheLocator()
	{
		var detection = Scene();
		var indicator = Host.Find("LoadingIndicator").GetComponent<LoadingIndicator>();
		Frames.Step(1);
		Assert.True(indicator.on);

		Frames.Until(() => detection.done);
		Frames.Step(1);
		Assert.Equal(("DE", "Germany", "Europe", "DE"), (detection.countryCode, detection.countryName, detection.continentName, detection.flagTexture.name));
		Assert.False(indicator.on);
		Assert.Equal(new Vector3(-51.17f, -10.45f, 0), LocatorAngles());
	}

	[Fact]
	public void LocatesByGpsBeforeIpOnADeviceWithADecimalComma()
	{
		Frames.NewScene();
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			var detection = Start(true, () => Host.SetLocation(48.85f, 2.35f));
			Frames.Until(() => detection.done);
			Assert.Equal(("FR", "France", "Europe"), (detection.countryCode, detection.countryName, detection.continentName));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void ErrorPagesFromBothServicesEndInTheFallbackFlag()
	{
		var portal = new TcpListener(IPAddress.Loopback, 0);
		portal.Start();
		new Thread(() =>
		{
			while (true) using (var client = portal.AcceptTcpClient())
			{
				var reader = new StreamReader(client.GetStream());
				while (reader.ReadLine() != "") { }
				var page = "<!DOCTYPE html><html><body>Sign in to use this network</body></html>";
				client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nConnection: close\r\n\r\n" + page));
			}
		}) { IsBackground = true }.Start();

		Frames.NewScene();
		var detection = Start(false, () =>
		{
			Host.SetLocation(48.85f, 2.35f);
			Environment.SetEnvironmentVariable("http_proxy", "http://" + portal.LocalEndpoint);
		});
		Frames.Until(() => detection.done);
		Assert.Equal(("XX", "Could not determine Location", false), (detection.flagTexture.name, detection.statusMessage, detection.success));
	}

	[Fact]
	public void OnlyASuccessIsSavedAndShownAtTheNextStartWithoutAnyService()
	{
		var detection = Scene(false);
		Frames.Until(() => detection.done);
		Assert.Equal(("XX", "Could not determine Location", false), (detection.flagTexture.name, detection.statusMessage, detection.success));
		Assert.False(PlayerPrefs.HasKey("CountryCode"));

		detection = Start(true);
		Frames.Until(() => detection.done);
		Assert.Equal("DE", PlayerPrefs.GetString("CountryCode"));

		detection = Start(false);
		Frames.Until(() => detection.done);
		Assert.Equal(("Germany", true), (detection.countryName, detection.success));
	}

	[Fact]
	public void ManualEntryLocatesTheTypedCodeAndOneLetterAsksTheIpService()
	{
		var detection = Scene();
		Frames.Until(() => detection.done);
		Frames.Step(1);

		Host.Click(30, 30);
		Frames.Step(1);
		Assert.True(Host.Type("fr"));
		Frames.Until(() => detection.countryName == "France");
		Frames.Step(1);
		Assert.Equal(new Vector3(-46.23f, -2.21f, 0), LocatorAngles());

		Host.Click(30, 30);
		Frames.Step(1);
		Host.Type("f");
		Frames.Until(() => detection.done && detection.countryName == "Germany");
	}

	[Fact]
	public void HighDpiLoadsTheDoubleSizeArtAndScalesTheFlagButton()
	{
		Frames.NewScene();
		var detection = Start(true, () => Screen.dpi = 320);
		Frames.Until(() => detection.done);
		Frames.Step(1);
		Assert.Equal(112, detection.flagTexture.width);

		Host.Click(100, 60);
		Frames.Step(1);
		Assert.True(Host.Type("fr"));

		Frames.NewScene();
		detection = Start(true, () => Screen.dpi = 160);
		Frames.Until(() => detection.done);
		Assert.Equal(56, detection.flagTexture.width);
		Host.Click(100, 60);
		Frames.Step(1);
		Assert.False(Host.Type("fr"));
	}

	[Fact]
	public void ScreenCtrlPicksTheLevelBelowTheDpiAndPlacesRectsFromEachCorner()
	{
		Frames.NewScene();
		var screen = new GameObject("ScreenCtrl", typeof(ScreenCtrl)).GetComponent<ScreenCtrl>();
		screen.currentLevel = 1;
		Host.StartLoop();
		Assert.Equal(1, screen.currentLevel);
		Screen.dpi = 210;
		screen.Awake();
		Assert.Equal(("100percent/", 1f), (screen.ResourcePath, screen.ScaleFactor));
		Screen.dpi = 320;
		screen.Awake();
		Frames.Step(1);
		Assert.Equal(("200percent/", 2f), (screen.ResourcePath, screen.ScaleFactor));

		Assert.Equal(new Rect(-480 + 20, -270 + 40, 200, 100), screen.ScaledRectTopLeft(10, 20, 100, 50));
		Assert.Equal(new Rect(480 - 410, -270 + 10, 400, 80), screen.ScaledRectTopRight(5, 5, 200, 40));
		Assert.Equal(new Rect(-480 + 10, 270 - 90, 400, 80), screen.ScaledRectBottomLeft(5, 5, 200, 40));
		Assert.Equal(new Rect(480 - 410, 270 - 90, 400, 80), screen.ScaledRectBottomRight(5, 5, 200, 40));
		Assert.Equal(new Rect(-200, -100, 400, 200), screen.ScaledRectCenter(0, 0, 200, 100));
		Assert.Equal(new Rect(-480, -270, 960, 540), screen.FullScreenRect());
		Assert.Equal(new Vector2(-470, 260), screen.AlignInput(new Vector2(10, 10)));
	}
}
