using UnityEngine;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// Channel list screen. A channel button calls selectChannel, which hands the channels, adverts and
/// player on to tvPlayer and switches to it.
/// </summary>
public class ProgramSelector : MonoBehaviour
{
	public TvChannel[] channels = new TvChannel[0];
	public string[] advertUrls = new string[0];
	public MediaPlayer mediaPlayer = null;
	public TvPlayer tvPlayer = null;

	public void selectChannel(int index)
	{
		tvPlayer.channels = channels;
		tvPlayer.advertUrls = advertUrls;
		tvPlayer.mediaPlayer = mediaPlayer;
		tvPlayer.programSelector = this;
		tvPlayer.resetTimers();
		tvPlayer.gameObject.SetActive(true);
		gameObject.SetActive(false);
		tvPlayer.switchToChannel(index, true);
	}
}
