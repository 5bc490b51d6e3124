using UnityEngine;
using Xunit;

public class CountryTests
{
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
}
