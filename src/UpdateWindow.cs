/*
 * Holds an update prompt's state as two flags. reset shows the offered version and clears both
 * flags, and acceptUpdate or rejectUpdate sets responseReceived with the chosen answer. setFocusTo
 * selects the OK button, or the cancel button if OK is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UpdateWindow : MonoBehaviour
{
	public Text versionComponent = null;

	public bool responseReceived = false;
	public bool updateAccepted = false;

	public Button okButton = null;
	public Button cancelButton = null;

	public void reset(string recentVersion)
	{
		// Both flags are cleared so an answer to an earlier prompt is not read as a response to
		// this one.
		responseReceived = false;
		updateAccepted = false;
		if (!!versionComponent)
			versionComponent.text = recentVersion;
	}

	public void setFocusTo()
	{
		var ev = EventSystem.current;
		if (!!okButton)
			ev.SetSelectedGameObject(okButton.gameObject);
		else if (!!cancelButton)
			ev.SetSelectedGameObject(cancelButton.gameObject);
	}

	public void acceptUpdate()
	{
		responseReceived = true;
		updateAccepted = true;
	}

	public void rejectUpdate()
	{
		responseReceived = true;
		updateAccepted = false;
	}
}
