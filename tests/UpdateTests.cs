using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UpdateTests
{
	// An update server folder offering version 2.0 (a text file with a line end), and the TV scene
	// updating from it.
	static SelfUpdate Scene(out string folder, params string[] moreServers)
	{
		string data = Frames.NewScene();
		folder = Path.Combine(data, "server");
		Directory.CreateDirectory(Path.Combine(folder, "default", "2.0"));
		File.WriteAllText(Path.Combine(folder, "default", "version.txt"), "2.0\n");
		File.WriteAllText(Path.Combine(folder, "default", "2.0", "BlankApp.zip"), "package");
		Application.temporaryCachePath = Path.Combine(data, "downloads");
		Directory.CreateDirectory(Application.temporaryCachePath);
		var servers = new string[moreServers.Length + 1];
		moreServers.CopyTo(servers, 0);
		servers[moreServers.Length] = new Uri(folder).AbsoluteUri;
		Scenes.Tv(servers);
		var updater = Host.Find("SelfUpdate").GetComponent<SelfUpdate>();
		Host.StartLoop();
		Frames.Step(1);
		Frames.Until(() => !updater.coroutinesActive);
		return updater;
	}

	static string Shown(string name) { return Host.Find(name).GetComponent<Text>().text; }
	static bool Visible(string name) { return Host.Find(name).activeInHierarchy; }
	static string Downloaded() { return Path.Combine(Application.temporaryCachePath, "BlankApp.zip"); }

	[Fact]
	public void CheckOffersANewerVersionFromTheFirstServerThatAnswers()
	{
		var updater = Scene(out string folder, "file:///nonexistent/updates");
		Assert.Equal("Most recent version: 2.0", Shown("UpdateStatus"));
		Assert.True(Visible("UpdateControls"));

		File.WriteAllText(Path.Combine(folder, "default", "version.txt"), Application.version + "\n");
		Host.Press("Check");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.False(Visible("UpdateControls"));

		updater.servers = new[] { "file:///nonexistent/updates" };
		Host.Press("Check");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.StartsWith("unable to fetch string version.txt", Shown("Message"));
		Assert.False(Visible("UpdateControls"));
	}

	[Fact]
	public void DownloadWithDialogsAsksThenSavesAndOpensThePackage()
	{
		var updater = Scene(out _);
		Host.Press("Update");
		Frames.Until(() => Visible("UpdateWindow"));
		Assert.Equal(("2.0", "OK"), (Shown("UpdateVersion"), EventSystem.current.currentSelectedGameObject.name));
		Assert.False(Visible("ProgramSelector"));

		Host.PressKey(KeyCode.Return);
		Frames.Until(() => !updater.coroutinesActive);
		Assert.Equal("package", File.ReadAllText(Downloaded()));
		Assert.Equal(new Uri(Downloaded()).AbsoluteUri, Assert.Single(Host.openedUrls));
		float percent = float.Parse(Shown("DownloadProgress").TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture);
		Assert.Equal(percent / 100, Host.Find("Bar").GetComponent<RectTransform>().anchorMax.x, 3);
		Assert.True(Visible("ProgramSelector") && !Visible("DownloadWindow"));

		updater.quitIfNotUpdated = true;
		Host.Press("Update");
		Frames.Until(() => Visible("UpdateWindow"));
		Host.Press("Cancel");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.True(Host.quitRequested);
		Assert.Single(Host.openedUrls);
	}

	[Fact]
	public void DownloadWithoutDialogsSavesAndOpensThePackage()
	{
		var updater = Scene(out _);
		Host.Press("Download");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.Equal(new Uri(Downloaded()).AbsoluteUri, Assert.Single(Host.openedUrls));
		Assert.Equal(("Update complete", ""), (Shown("UpdateStatus"), Shown("DownloadProgress")));
	}

	[Fact]
	public void AMissingPackageShowsTheErrorWindowAndAnUnwritableFolderFailsTheSave()
	{
		var updater = Scene(out string folder);
		File.Delete(Path.Combine(folder, "default", "2.0", "BlankApp.zip"));
		Host.Press("Update");
		Frames.Until(() => Visible("UpdateWindow"));
		Host.Press("OK");
		Frames.Until(() => Visible("ErrorWindow"));
		Assert.StartsWith("Could not download file 2.0/BlankApp.zip: unable to fetch", Shown("ErrorText"));
		Frames.Step(5);
		Assert.True(Visible("ErrorWindow"));
		Host.Press("Close");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.False(Visible("ErrorWindow"));

		File.WriteAllText(Path.Combine(folder, "default", "2.0", "BlankApp.zip"), "package");
		Application.temporaryCachePath = Path.Combine(folder, "default", "version.txt", "downloads");
		Host.Press("Download");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.StartsWith("Exception caught while saving file", Shown("UpdateStatus"));
		Assert.Empty(Host.openedUrls);
	}

	[Fact]
	public void BrowserOnlyOpensTheRemotePackageAndTerminateQuits()
	{
		var updater = Scene(out string folder);
		updater.onlyOpenUpdatesInBrowser = true;
		Host.Press("Download");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.Equal(new Uri(folder).AbsoluteUri + "/default/2.0/BlankApp.zip", Assert.Single(Host.openedUrls));
		Assert.False(File.Exists(Downloaded()));

		updater.onlyOpenUpdatesInBrowser = false;
		updater.terminateAfterUpdate = true;
		Host.Press("Download");
		Frames.Until(() => !updater.coroutinesActive);
		Assert.True(File.Exists(Downloaded()) && Host.quitRequested);
	}
}
