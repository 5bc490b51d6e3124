/*
 * Displays one error message and tracks whether closing was requested. setError shows the text and
 * clears closeClicked, setClose sets it, and setFocusTo moves UI selection to the close button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ErrorWindow : MonoBehaviour
{
	[SerializeField]
	Text errorTextDisplay = null;
	[SerializeField]
	Button closeButton = null;

	public bool closeClicked = false;

	public void setError(string message)
	{
		if (!!errorTextDisplay)
			errorTextDisplay.text = message;
		// Cleared here so a close request from an earlier message does not carry over to the new
		// one.
		closeClicked = false;
	}

	public void setFocusTo()
	{
		if (!!closeButton)
			EventSystem.current.SetSelectedGameObject(closeButton.gameObject);
	}

	public void setClose()
	{
		closeClicked = true;
	}
}
