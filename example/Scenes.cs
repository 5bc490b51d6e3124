// The host's part: builds each scene in code as the Unity scene file would hold it (objects,
// fields and button wiring).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;

public static class Scenes
{
	static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		var go = new GameObject(name, typeof(T));
		go.transform.parent = parent ? parent.transform : null;
		return go.GetComponent<T>();
	}

	static Button MakeButton(string name, GameObject parent, System.Action onClick)
	{
		var button = Make<Button>(name, parent);
		button.onClick.AddListener(onClick);
		return button;
	}

	public static void Country()
	{
		Make<ScreenCtrl>("ScreenCtrl");
		var detection = new GameObject("CountryDetection", typeof(CountryData), typeof(CountryDetection)).GetComponent<CountryDetection>();
		detection.countryData = detection.GetComponent<CountryData>();
		detection.saveCountryCode = true;
		var indicator = Make<LoadingIndicator>("LoadingIndicator");
		indicator.loadingIndicatorTex = Resources.Load("100percent/LoadingIndicator", typeof(Texture2D)) as Texture2D;
		var display = Make<DisplayCountry>("DisplayCountry");
		display.labelStyle = Make<SingleGUIStyle>("LabelStyle");
		display.inputfieldStyle = Make<SingleGUIStyle>("InputFieldStyle");
		display.countryDetection = detection;
		display.loadingIndicator = indicator;
		var locator = Make<PlaceLocatorOnGlobe>("Locator", new GameObject("Globe"));
		locator.countryDetection = detection;
		locator.updateAutomatically = true;
		Make<AnglePrinter>("AnglePrinter").target = locator.transform;
	}

	class AnglePrinter : MonoBehaviour
	{
		public Transform target;
		Vector3 last;

		void Update()
		{
			if (target.localEulerAngles != last)
				Debug.Log("Locator angles: " + (last = target.localEulerAngles));
		}
	}

	public static void Tv(string[] updateServers)
	{
		var events = Make<EventSystem>("EventSystem");
		Make<NavigationHelper>("NavigationHelper");
		var player = Make<MediaPlayer>("MediaPlayer");
		var selector = Make<ProgramSelector>("ProgramSelector");
		selector.mediaPlayer = player;
		selector.advertUrls = new[] { "http://127.0.0.1/adverts/juice.mp4", "http://127.0.0.1/adverts/cars.mp4" };
		selector.channels = new[]
		{
			new TvChannel { name = "News", displayIndex = 1, dataUrl = "http://127.0.0.1/live/news.m3u8" },
			new TvChannel { name = "Sport", displayString = "Sport HD", displayIndex = 2, dataUrl = "http://127.0.0.1/live/sport.m3u8" },
			new TvChannel { name = "Movies", displayIndex = -1, dataUrl = "http://127.0.0.1/live/movies.m3u8" },
		};
		for (int i = 0; i < selector.channels.Length; i++)
		{
			int index = i;
			var button = MakeButton(selector.channels[i].name, selector.gameObject, () => selector.selectChannel(index));
			if (i == 0) events.firstSelectedGameObject = button.gameObject;
		}

		selector.tvPlayer = Make<TvPlayer>("TvPlayer");
		var tv = selector.tvPlayer.gameObject;
		Host.Set(selector.tvPlayer, "channelNameDisplay", Make<Text>("ChannelName", tv));
		Host.Set(selector.tvPlayer, "channelIndexDisplay", Make<Text>("ChannelIndex", tv));
		var advert = Make<Text>("AdvertIndicator", tv);
		advert.text = "Advert";
		advert.gameObject.SetActive(false);
		Host.Set(selector.tvPlayer, "advertIndicator", advert);
		tv.SetActive(false);

		var updater = Make<SelfUpdate>("SelfUpdate");
		updater.servers = updateServers;
		updater.autoCheckUpdates = true;
		updater.programSelector = selector;
		updater.blockScreen = new GameObject("BlockScreen");
		updater.messageDisplayComponent = Make<Text>("Message");
		updater.versionDisplay = Make<Text>("CurrentVersion");
		updater.updateStatusIndicator = Make<Text>("UpdateStatus");
		MakeButton("Check", null, updater.beginUpdateCheck);
		updater.updateControls = new GameObject("UpdateControls");
		MakeButton("Update", updater.updateControls, updater.beginUiUpdateDownload);
		MakeButton("Download", updater.updateControls, updater.beginUpdateDownload);

		var window = updater.updateWindow = Make<UpdateWindow>("UpdateWindow");
		window.versionComponent = Make<Text>("UpdateVersion", window.gameObject);
		window.okButton = MakeButton("OK", window.gameObject, window.acceptUpdate);
		window.cancelButton = MakeButton("Cancel", window.gameObject, window.rejectUpdate);

		var error = updater.errorWindow = Make<ErrorWindow>("ErrorWindow");
		Host.Set(error, "errorTextDisplay", Make<Text>("ErrorText", error.gameObject));
		Host.Set(error, "closeButton", MakeButton("Close", error.gameObject, error.setClose));

		var download = updater.downloadWindow = Make<DownloadWindow>("DownloadWindow");
		Host.Set(download, "textProgress", Make<Text>("DownloadProgress", download.gameObject));
		Host.Set(download, "bytesIndicator", Make<Text>("DownloadBytes", download.gameObject));
		var bar = Make<ProgressBar>("ProgressBar", download.gameObject);
		Host.Set(bar, "controlledRect", new GameObject("Bar", typeof(RectTransform)).transform);
		Host.Set(download, "progressBar", bar);
	}

	public static void SysInfo()
	{
		Make<SysInfoDisplay>("SysInfoDisplay").sysInfoDisplay = Make<Text>("SysInfo");
	}
}
