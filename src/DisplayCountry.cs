/*
 * Drives a CountryDetection object from the GUI. Awake shows the loading indicator over the flag
 * area and starts Locate, and OnGUI checks countryDetection.done on every GUI pass. Once done is
 * set, it draws the flag and "country, continent", or the status message if the name is empty.
 * Clicking the flag switches to manual entry; ProcessManualInput then passes the typed code back
 * to Locate, which resets done until it finishes.
 */
using System;
using UnityEngine;

// Demo script to demonstrate how to use CountryDetection

public class DisplayCountry : MonoBehaviour
{
	public SingleGUIStyle labelStyle;
	public SingleGUIStyle inputfieldStyle;
	public Texture2D vignette;

	public TouchScreenKeyboard keyboard;
	public CountryDetection countryDetection = null;
	public LoadingIndicator loadingIndicator = null;
	private bool inputManually = false;
	private String inputCC = "";
	public Vector2 offset = new Vector2(10, 10);

	void Awake ()
	{
		// Centres the indicator on the flag: with offset (10,10) and a 56x42 flag it is placed at
		// (38,31).
		loadingIndicator.Show( new Vector2(offset.x + 0.5f*countryDetection.flagDimensions.x,offset.y + 0.5f*countryDetection.flagDimensions.y) );
		StartCoroutine(countryDetection.Locate());
	}

	// Use this for initialization
	void Start ()
	{
		// Swaps the inspector styles for same-named assets under the resource path, so both fields
		// must be assigned beforehand or reading .name fails.
		labelStyle = Resources.Load(ScreenCtrl.instance.ResourcePath + labelStyle.name, typeof(SingleGUIStyle)) as SingleGUIStyle;
		inputfieldStyle = Resources.Load(ScreenCtrl.instance.ResourcePath + inputfieldStyle.name, typeof(SingleGUIStyle)) as SingleGUIStyle;
	}

	/// <summary>
	/// Only the first two characters are used, upper-cased: "de" becomes "DE". Shorter input sends
	/// "XX", which makes Locate try the IP lookup.
	/// </summary>
	void ProcessManualInput()
	{
		Debug.Log ("ProcessManualInput");

		loadingIndicator.Show( new Vector2(offset.x + 0.5f*countryDetection.flagDimensions.x,offset.y + 0.5f*countryDetection.flagDimensions.y) );

		if (inputCC.Length >= 2)
		{
			StartCoroutine(countryDetection.Locate( inputCC.Substring(0,2).ToUpper() ));
		}
		else
		{
			StartCoroutine(countryDetection.Locate("XX"));
		}
		// Leaving manual mode lets the next pass draw the new result once done is set again.
		inputManually = false;
	}

	void OnGUI()
	{
		GUI.matrix = ScreenCtrl.instance.matrix;

		GUI.DrawTexture( ScreenCtrl.instance.FullScreenRect(), vignette ); // background decoration

		// Display info, done searching for country
		if (countryDetection.done)
		{
			// Hide Loading dot
			if (loadingIndicator.on)
				loadingIndicator.Hide();

			if (!inputManually)
			{
				if (countryDetection.flagTexture != null)
					GUI.DrawTexture( ScreenCtrl.instance.ScaledRectTopLeft( offset.x, offset.y, countryDetection.flagDimensions.x, countryDetection.flagDimensions.y ), countryDetection.flagTexture );

				if (countryDetection.countryName != "")
					GUI.Label( ScreenCtrl.instance.ScaledRectTopLeft( offset.x + countryDetection.flagDimensions.x + 5, offset.y, 400, countryDetection.flagDimensions.y ), countryDetection.countryName + ", " + countryDetection.continentName, labelStyle.style);
				else
					GUI.Label( ScreenCtrl.instance.ScaledRectTopLeft( offset.x + countryDetection.flagDimensions.x + 5, offset.y, 400, countryDetection.flagDimensions.y ), countryDetection.statusMessage, labelStyle.style);

				// An invisible button over the flag turns the flag into the way into manual entry
				// and opens the touch keyboard.
				if (GUI.Button(ScreenCtrl.instance.ScaledRectTopLeft( offset.x, offset.y, countryDetection.flagDimensions.x, countryDetection.flagDimensions.y ), GUIContent.none, GUIStyle.none))
				{
					inputManually = true;
					inputCC = "";
					keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false);
				}
			}
			else // manual input
			{
				if( keyboard != null )
				{
					// Keyboard text is copied on every pass. When the keyboard reports done, it is
					// dropped and the input is submitted.
					inputCC = keyboard.text;
					if( keyboard.done )
					{
						inputCC = keyboard.text;
						keyboard = null;
						ProcessManualInput();
					}
				}

				// Return also submits. The text field is only drawn on passes without it.
				if (Event.current.keyCode == KeyCode.Return) // Carriage Return: 13
				{
					ProcessManualInput();
				}
				else
				{
					GUI.SetNextControlName( "CCField" );
					inputCC = GUI.TextField( ScreenCtrl.instance.ScaledRectTopLeft( offset.x, offset.y, countryDetection.flagDimensions.x, countryDetection.flagDimensions.y ), inputCC, inputfieldStyle.style);
					// Keeps the field at two characters to match the code length
					// ProcessManualInput uses.
					if (inputCC.Length > 2) inputCC = inputCC.Substring(0,2);
					GUI.FocusControl("CCField");


					GUI.Label( ScreenCtrl.instance.ScaledRectTopLeft( offset.x + countryDetection.flagDimensions.x + 5, offset.y, 400, countryDetection.flagDimensions.y ), "Enter Country Code", labelStyle.style);
				}
			}
		}
		else // still locating, show indicator
		{
			// If done is cleared by a new Locate, the indicator comes back at (0,-20) rather than
			// over the flag.
			if (!loadingIndicator.on)
			loadingIndicator.Show( new Vector2(0, -20) );
		}
	}
}
