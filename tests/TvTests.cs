using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TvTests
{
	static MediaPlayer Scene()
	{
		Frames.NewScene();
		Scenes.Tv(new string[0]);
		Host.StartLoop();
		Frames.Step(1);
		return Host.Find("MediaPlayer").GetComponent<MediaPlayer>();
	}

	static string Shown(string name) { return Host.Find(name).GetComponent<Text>().text; }
	static bool Visible(string name) { return Host.Find(name).activeInHierarchy; }

	[Fact]
	public void ChoosingAChannelPlaysAnAdvertFirstThenTheChannelWithItsNameForASecond()
	{
		var media = Scene();
		Assert.True(Host.Press("Sport"));
		Assert.Contains("/adverts/", media.playing);
		Assert.True(Visible("TvPlayer") && Visible("AdvertIndicator") && !Visible("ProgramSelector"));

		Frames.Step(9, 0.5f);
		Assert.Contains("/adverts/", media.playing);
		Frames.Step(1, 0.5f);
		Assert.Equal(("http://127.0.0.1/live/sport.m3u8", "Sport HD", "2"), (media.playing, Shown("ChannelName"), Shown("ChannelIndex")));
		Assert.False(Visible("AdvertIndicator"));
		Frames.Step(2, 0.5f);
		Assert.Equal(("", ""), (Shown("ChannelName"), Shown("ChannelIndex")));
	}

	[Fact]
	public void ChannelKeysWrapAroundAndWaitForTheAdvert()
	{
		var media = Scene();
		Host.Press("Movies");
		Host.PressKey(KeyCode.Plus);
		Frames.Step(1);
		Assert.Contains("/adverts/", media.playing);
		Frames.Step(10, 0.5f);
		Assert.EndsWith("movies.m3u8", media.playing);

		var keys = new[] { (KeyCode.Plus, "news"), (KeyCode.PageDown, "sport"), (KeyCode.Minus, "news"), (KeyCode.PageUp, "movies") };
		foreach (var (key, channel) in keys)
		{
			Host.PressKey(key);
			Frames.Step(1);
			Assert.EndsWith(channel + ".m3u8", media.playing);
		}
	}

	[Fact]
	public void EscapeClosesThePlayerAndTheSameChannelPlaysAgain()
	{
		var media = Scene();
		Host.Press("News");
		Frames.Step(10, 0.5f);
		Host.PressKey(KeyCode.Escape);
		Frames.Step(1);
		Assert.Null(media.playing);
		Assert.True(!Visible("TvPlayer") && Visible("ProgramSelector"));

		Host.Press("News");
		Assert.EndsWith("news.m3u8", media.playing);
	}

	[Fact]
	public void RemoteFocusStartsOnTheFirstButtonAndReturnsToAVisibleOne()
	{
		var media = Scene();
		var events = EventSystem.current;
		Assert.Equal("News", events.currentSelectedGameObject.name);

		events.SetSelectedGameObject(Host.Find("Movies"));
		Frames.Step(1);
		events.SetSelectedGameObject(null);
		Frames.Step(1);
		Assert.Equal("Movies", events.currentSelectedGameObject.name);

		Host.Find("Movies").SetActive(false);
		Frames.Step(1);
		Assert.Equal("News", events.currentSelectedGameObject.name);

		Host.PressKey(KeyCode.Return);
		Frames.Step(11, 0.5f);
		Assert.EndsWith("news.m3u8", media.playing);
	}

	[Fact]
	public void WithoutAdvertsTheChannelPlaysAtOnceShowingItsNameOrNoNumber()
	{
		var media = Scene();
		Host.Find("ProgramSelector").GetComponent<ProgramSelector>().advertUrls = new string[0];
		Host.Press("News");
		Assert.Equal(("http://127.0.0.1/live/news.m3u8", "News", "1"), (media.playing, Shown("ChannelName"), Shown("ChannelIndex")));
		Host.PressKey(KeyCode.Minus);
		Frames.Step(1);
		Assert.Equal(("Movies", ""), (Shown("ChannelName"), Shown("ChannelIndex")));
	}
}
