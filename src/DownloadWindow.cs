/*
 * Pushes download status into optional UI widgets. setBytes shows a raw byte count, and
 * setProgress sends one percentage to both a formatted label and the progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadWindow : MonoBehaviour
{
	[SerializeField]
	Text textProgress = null;
	[SerializeField]
	Text bytesIndicator = null;
	[SerializeField]
	ProgressBar progressBar = null;

	public void setBytes(int numBytes)
	{
		// The double negation uses Unity's object-to-bool conversion, so an unassigned or
		// destroyed Text is skipped.
		if (!!bytesIndicator)
			bytesIndicator.text = numBytes.ToString();
	}

	public void setProgress(float progressPercent)
	{
		if (!!textProgress)
			textProgress.text = string.Format("{0:00.00}%", progressPercent);
		if (!!progressBar)
			progressBar.setProgress(progressPercent);
	}
}
