using System;

[Serializable]
public class TvChannel
{
	public string name = "";
	public string displayString = "";
	public int displayIndex = -1;
	public string dataUrl = "";
}
