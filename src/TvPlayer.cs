/*
 * Plays a cycling list of video channels and shows one advert before the first channel.
 * switchToChannel opens the advert instead if one is due, and Update counts the advert down, then
 * forces a switch back to the chosen channel. Update also hides the channel name after a timeout,
 * returns to the program selector on Escape, and changes channels on key presses only while no
 * advert is running. channels, advertUrls and mediaPlayer are filled in from outside.
 */
using System.Collections.Generic;
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;
using System;


public class TvPlayer : MonoBehaviour
{
	[Header("Public settings")]
	[Tooltip("Program selector to switch to when user presses \"back\" button")]
	public ProgramSelector programSelector = null;
	[Tooltip("List of channels to cycle through. Set by program selector")]
	public TvChannel[] channels = new TvChannel[0];
	[Tooltip("List of adverts. Set by program selector")]
	public string[] advertUrls = new string[0];
	[Tooltip("Current channel index.")]
	public int channelIndex = -1;
	[Tooltip("Player. Set by program selector")]
	public MediaPlayer mediaPlayer = null;
	[Tooltip("True if an advert has already played")]
	public bool advertPlayed = false;

	[Header("Settings")]
	[Tooltip("How long a channel name is going to be displayed")]
	[SerializeField]
	float defaultChannelNameTimeout = 1.0f;
	[Tooltip("How long an advertismeng is going to be displayed")]
	[SerializeField]
	float defaultAdvertTimeout = 5.0f;
	[Tooltip("Text component used to display channel name")]
	[SerializeField]
	Text channelNameDisplay = null;
	[Tooltip("Text component used to display channel index")]
	[SerializeField]
	Text channelIndexDisplay = null;
	[Tooltip("Text ocmponent used to display advert notification")]
	[SerializeField]
	Text advertIndicator = null;

	[Header("Internal")]
	[SerializeField]
	float advertTimeout = -1;
	[SerializeField]
	float channelNameTimeout = -1;

	public void resetTimers()
	{
		// Only the advert countdown is cleared. The channel-name timer keeps running.
		advertTimeout = -1;
	}

	public void openUrl(string url)
	{
		mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, url, true);
	}

	int numChannels
	{
		get
		{
			return channels.Length;
		}
	}

	bool isAdvertPlaying
	{
		get
		{
			return advertTimeout > 0;
		}
	}

	/// <summary>
	/// Returns true when an advert is due, which tells the caller to skip opening the channel.
	/// After one advert has finished, advertPlayed stays true and this always returns false. While
	/// an advert is playing, no second one is started. Random.Range with ints excludes its upper
	/// bound, so every advert index is valid.
	/// </summary>
	bool processAdvert()
	{
		if (advertPlayed)
			return false;

		if (isAdvertPlaying)
			return true;
		
		if (advertUrls.Length <= 0)
			return false;

		int index = UnityEngine.Random.Range(0, advertUrls.Length);
		
		openUrl(advertUrls[index]);
		advertTimeout = defaultAdvertTimeout;
		showAdvertIndicator(true);
		return true;
	}

	public void switchToChannel(int index, bool force = false)
	{
		// force lets the end of an advert reopen the same channel index.
		if (channelIndex == index && !force)
			return;

		// The index is stored before the advert check, so the countdown in Update can return to it
		// later.
		channelIndex = index;

		if (processAdvert())
			return;

		openUrl(channels[channelIndex].dataUrl);
		channelNameTimeout = defaultChannelNameTimeout;

		var channel = channels[channelIndex];
		if (!!channelNameDisplay)
		{
			if (!string.IsNullOrEmpty(channel.displayString))
				channelNameDisplay.text = channel.displayString;
			else
				channelNameDisplay.text = channel.name;
		}
		if (!!channelIndexDisplay)
		{
			if (channel.displayIndex < 0)
				channelIndexDisplay.text = "";
			else
				channelIndexDisplay.text = channel.displayIndex.ToString();
		}
	}

	void switchToPrevChannel()
	{
		if (channels.Length == 0)
			return;
		// Adding numChannels keeps the dividend non-negative, since C# % keeps the sign. With 4
		// channels, index 0 goes to 3 and next goes to 1. The start index -1 maps next to 0.
		switchToChannel((channelIndex + numChannels - 1) % numChannels, false);
	}
	void switchToNextChannel()
	{
		if (channels.Length == 0)
			return;
		switchToChannel((channelIndex + numChannels + 1) % numChannels, false);
	}

	void showAdvertIndicator(bool visible)
	{
		if (!!advertIndicator)
			advertIndicator.gameObject.SetActive(visible);
	}

	public void Update()
	{
		if (advertTimeout > 0)
		{
			advertTimeout -= Time.deltaTime;
			// The flag is set before the forced switch, so processAdvert declines and the channel
			// itself opens.
			if (advertTimeout <= 0)
			{
				advertPlayed = true;
				showAdvertIndicator(false);
				switchToChannel(channelIndex, true);
			}
		}

		if (channelNameTimeout > 0)
		{
			channelNameTimeout -= Time.deltaTime;
			// Both labels are cleared together, because a channel switch shows them together.
			if (channelNameTimeout <= 0)
			{
				if (!!channelNameDisplay)
					channelNameDisplay.text = "";
				if (!!channelIndexDisplay)
					channelIndexDisplay.text = "";
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// close current TV window and open program selector
			if (!!mediaPlayer)
				mediaPlayer.CloseVideo();
			if (!!programSelector)
				programSelector.gameObject.SetActive(true);
			gameObject.SetActive(false);
		}
		// Channel keys are ignored while an advert runs, so it cannot be skipped by switching.
		if (!isAdvertPlaying)
		{
			if (Input.GetKeyDown(KeyCode.KeypadMinus) || Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.PageUp))
			{
				switchToPrevChannel();
			}
			if (Input.GetKeyDown(KeyCode.KeypadPlus) || Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.PageDown))
			{
				switchToNextChannel();
			}
		}
	}
}
