using UnityEngine;
using System.Collections;

// Use CountryDetection component to Locate and place a Locator object on a sphere/globe

public class PlaceLocatorOnGlobe : MonoBehaviour
{
	public CountryDetection countryDetection = null;
	public bool updateAutomatically = false;
	public bool smoothMovement = false; // not tested for very long

	private float savedLng = 0;
	private float savedLat = 0;
	private Vector3 targetEulerAngles = Vector3.zero;
	private Vector3 currentEulerAngles = Vector3.zero;
	
	/// <summary>
	/// Start runs as a coroutine so it can wait for detection to finish.
	/// </summary>
	private IEnumerator Start()
	{
		currentEulerAngles = transform.localEulerAngles;
		// wait until done
		while(!countryDetection.done)
				yield return null;

		Debug.Log ("PlaceLocator: Country Detected, Rotating Locator!");

		// place at start after loc is guaranteed to have been found
		if(countryDetection.lat!=0 && countryDetection.lng!=0)
		{
			PlaceAt(countryDetection.lng, countryDetection.lat);
		}
	}
	
	public void PlaceAt(float lng, float lat)
	{
		// Pitches by -lat and yaws by -lng. For example, lat 51.5, lng -0.1 gives (-51.5, 0.1, 0).
		targetEulerAngles = new Vector3(-lat, -lng, 0);
		if (!smoothMovement)
		{
			transform.localEulerAngles = targetEulerAngles;
			// Turns the locator to face its parent, the globe centre.
			transform.LookAt(transform.parent);
		}
		
		savedLat = lat;
		savedLng = lng;
	}
	
	void Update()
	{
		// rotate automatically if countryDetection finds new position
		if (updateAutomatically)
		{
			// Comparing with the last placed position avoids re-placing it every frame.
			if(savedLat != countryDetection.lat || savedLng != countryDetection.lng)
			{
				PlaceAt(countryDetection.lng, countryDetection.lat);
			}
		}
		
		if (smoothMovement)
			if ((transform.localEulerAngles - targetEulerAngles).sqrMagnitude > 10f)
			{
				currentEulerAngles = new Vector3(Mathf.Lerp(currentEulerAngles.x, targetEulerAngles.x, 2.0f*Time.smoothDeltaTime), Mathf.Lerp(currentEulerAngles.y, targetEulerAngles.y, 2.0f*Time.smoothDeltaTime), 0);
				transform.localEulerAngles = currentEulerAngles;
				transform.LookAt(transform.parent);
			}
	}
	
}
