using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

[RequireComponent(typeof(CountryData))]
public class CountryDetection : MonoBehaviour
{
	public CountryData countryData;

	public string geonamesUsername = "";
	public bool autoStart = false;
	public bool saveCountryCode = false;

	public string countryCode = "";
	public string countryName = "";
	public string continentName = "";

	public float lng = 0;
	public float lat = 0;

	public string flagPath = "flags/";
	public Vector2 flagDimensions = new Vector2(56,42);

	public Texture2D flagTexture = null;
	public string statusMessage = "";

	public bool done = false; // Marks when script is finished
	public bool success = false; // Detection successful or not

	private void Awake ()
	{
		if (countryData==null) countryData = gameObject.GetComponent<CountryData>();

		if(autoStart)
			StartCoroutine(Locate());
	}

	public void LocateNow()
	{
		StartCoroutine(Locate("",true));
	}

	public IEnumerator Locate()
	{
		yield return StartCoroutine(Locate("",true));
	}

	public IEnumerator Locate(string useCountryCode)
	{
		yield return StartCoroutine(Locate(useCountryCode,false));
	}

	// Try to find user's country, if useCountryCode is set then don't use GPS/IP but go straight to loadingData
	public IEnumerator Locate(string useCountryCode, bool loadSavedData)
	{
		Debug.Log("Locate: " + (!String.IsNullOrEmpty(countryCode) ? countryCode : "Current Location") + ", " + ((!loadSavedData) ? "ignoring saved data" : "allowed to load saved location") );

		statusMessage = "Locating...";
		countryCode = useCountryCode;
		countryName = "";
		continentName = "";
		flagTexture = null;
		statusMessage = "";
		done = false;
		success = false;

		// see if we can get lat/lon
		if (!String.IsNullOrEmpty(countryCode))
		{
			if (countryCode == "UK") countryCode = "GB"; // 'UK' is in data file, but the flag is 'GB'

			int countryID = countryData.GetCountryID(countryCode);
			if (countryID >= 0)
			{
				lng = countryData.countryInfo[countryID].lng;
				lat = countryData.countryInfo[countryID].lat;
			}
		}

		// try to load country code
		bool goDirectly = false;
		if (loadSavedData && LoadSavedCountryCode())
		{
			if (!String.IsNullOrEmpty(useCountryCode))
			{
				// go directly to loadingData
				goDirectly = true;
			}
		}

		// Whether countryCode was passed in or loaded from PlayerPrefs, a non-empty value here
		// skips the GPS and IP lookups.
		if (!goDirectly)
		{
			// Try to get GPS position
			if(countryCode=="") {
				yield return StartCoroutine( GetCountryCodeViaGPS());
			}

			// GPS sets "XX" when its request fails, so "XX" also means the IP service is tried
			// next.
			if (countryCode=="" || countryCode=="XX") // if no GPS, go with IP Service
			{
				yield return StartCoroutine(GetCountryCodeViaIP());
			}

			if (countryCode=="" || countryCode == "XX")
			{
				statusMessage = "Could not determine Location";
				// "XX" is the fallback code, so LoadData still finds the XX flag.
				countryCode = "XX";
			}
		}

		// This runs even after a failure, so the flag and labels always have something to show.
		success = LoadData(countryCode); // so that there is always something to display

		// done is set only after LoadData, so anything polling done sees the name, continent and
		// flag already filled in.
		done = true;
		Debug.Log("CountryDetection.Locate: "+ (!success ? "Could not locate." : "Located!")+" - "+countryCode+", "+countryName+", "+continentName);

		// Save
		if (success && saveCountryCode)
		{
			// Only a successful result is stored, so "XX" is never saved.
			PlayerPrefs.SetString("CountryCode",countryCode);
		}

	}

	// Try to load country code from previous session
	public bool LoadSavedCountryCode()
	{
		// With saveCountryCode off, an earlier saved value is ignored.
		if (!saveCountryCode) return false;
		if (PlayerPrefs.HasKey("CountryCode"))
		{
			countryCode = PlayerPrefs.GetString("CountryCode");
			return true;
		}
		return false;
	}

	// load data: returns false if countrycode unknown or invalid, falls back to the XX flag
	// Country data must have been initialized!
	public bool LoadData(string useCountryCode)
	{
		countryCode = useCountryCode;

		// load data
		continentName = countryData.GetContinentName(useCountryCode);
		countryName = countryData.GetCountryName(useCountryCode);
		// load flag
		flagTexture = LoadFlag(useCountryCode);
		if (flagTexture == null)
			flagTexture = LoadFlag("XX");


		// "XX" always counts as failure, even though its flag loads.
		if (continentName != "" && countryName != "" && countryCode != "" && countryCode != "XX")
			return true;

		return false;
	}

	// Loads a flag texture and returns it (doesn't assign it) Essentially a shortcut
	private Texture2D LoadFlag(string cc)
	{
		return Resources.Load(ScreenCtrl.instance.ResourcePath + flagPath + cc, typeof(Texture2D)) as Texture2D;
	}

	private IEnumerator GetCountryCodeViaGPS()
	{
		if (Input.location.isEnabledByUser)
		{
			Input.location.Start();
			// This waits at most 20 one-second polls for the service to leave Initializing.
			int maxWait = 20;
			while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
			{
				yield return new WaitForSeconds(1);
				maxWait--;
			}

			if (maxWait < 1)
			{
				Debug.Log("LocationService timed out");
				Input.location.Stop();
				yield break;
			}

			if (Input.location.status == LocationServiceStatus.Failed)
			{
				Debug.Log("Unable to determine device location");
				Input.location.Stop();
				yield break;
			}

			Debug.Log("Location found: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp);

			// save lat/lng
			lng = Input.location.lastData.longitude;
			lat = Input.location.lastData.latitude;
			Input.location.Stop();

			// load automatically
			if (lng != 0 || lat != 0)
			{
				// get countrycode from geonames.org
				Debug.Log("lng: " + lng + ", lat: " + lat);

				string url = "http://ws.geonames.org/countryCode?lat=" + Mathf.Clamp(lat,-90f,90f).ToString(CultureInfo.InvariantCulture) + "&lng=" + Mathf.Clamp(lng,-180f,180f).ToString(CultureInfo.InvariantCulture);
				if (geonamesUsername.Length > 0)
					url += "&username=" + geonamesUsername;
				Debug.Log(url);

				WWW www = new WWW(url);
				// elapsedTime holds the start time. Polling every 0.2 s, the loop gives up after 8
				// s or on the first error.
				float elapsedTime = Time.time;

				while (!www.isDone)
				{
					if (www.error != null || ((Time.time - elapsedTime) > 8f)) break;
					yield return new WaitForSeconds(0.2f);
				}

				if (www.error != null) Debug.Log(www.error);

				// If the request timed out, isDone is false and the code becomes "XX".
				if (www.isDone && www.error == null && www.text != null)
				{
					if (www.text.Length >= 2)
					{
						// The first two characters are taken as the country code.
						countryCode = www.text.Substring(0, 2);
						if (countryCode == "<!") // we get this if something went wrong with the service/server
						{
							Debug.Log(www.text);
							countryCode = "XX";
						}
					}
					else countryCode = "XX";
				}
				else
				{
					countryCode = "XX";
				}
			}
		}
		else Debug.Log("Location services not enabled by user.");
	}

	// Tries to determine Country Code from User's IP address
	public IEnumerator GetCountryCodeViaIP()
	{
		string url = "http://www.geoplugin.net/json.gp";
		WWW www = new WWW(url);
		float elapsedTime = Time.time;

		while (!www.isDone)
		{
			if (www.error != null || ((Time.time - elapsedTime) > 8f)) break;
			yield return new WaitForSeconds(0.2f);
		}

		if (www.error != null) Debug.Log(www.error);

		if (www.isDone && www.error == null && www.text != null)
		{
			try
			{
				// Assumes the reply holds "countryCode" followed by exactly three characters before
				// the value, so the value starts 11 + 3 characters after the key. Only two characters
				// are read.
				countryCode = www.text.Substring(www.text.IndexOf("countryCode") + 11 + 3, 2);
				Debug.Log("CountryCode from IP: "+countryCode);

				// n1 skips "longitude" (9 characters) and three more. n2 stops one character before
				// the next comma, which drops the closing quote. For example, "longitude":"-0.12",
				// gives -0.12.
				int n1 = www.text.IndexOf("longitude") + 9 + 3;
				int n2 = www.text.IndexOf(',', n1) - 1;

				// The invariant culture means a '.' decimal point parses the same whatever the device
				// locale is. If parsing fails, the value becomes 0, which the globe treats as no
				// position.
				if (!float.TryParse(www.text.Substring(n1, n2 - n1), NumberStyles.Any, CultureInfo.InvariantCulture, out lng))
					lng = 0;

				n1 = www.text.IndexOf("latitude") + 8 + 3;
				n2 = www.text.IndexOf(',', n1) - 1;

				if (!float.TryParse(www.text.Substring(n1, n2 - n1), NumberStyles.Any, CultureInfo.InvariantCulture, out lat))
					lat = 0;
			}
			catch (ArgumentOutOfRangeException)
			{
				// A reply without these keys or commas, such as an error or portal page, gives no
				// country.
				countryCode = "XX";
			}
		}
		else
		{
			countryCode = "XX";
		}
	}
}
