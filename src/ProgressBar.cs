/*
 * Stretches a RectTransform horizontally from its parent's left edge to a percentage of the
 * parent's width. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
	[SerializeField]
	RectTransform controlledRect = null;

	public void setProgress(float progressPercent)
	{
		if (!controlledRect)
			return;

		// The percentage becomes an anchor fraction, so 25 gives anchorMax.x 0.25. Zeroed offsets
		// make the rect match its anchors exactly.
		controlledRect.anchorMax = new Vector2(progressPercent / 100.0f, 1.0f);
		controlledRect.anchorMin = Vector2.zero;
		controlledRect.offsetMin = Vector2.zero;
		controlledRect.offsetMax = Vector2.zero;
	}
}
