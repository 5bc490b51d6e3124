using System;
using System.Globalization;
using UnityEngine;

// Country facts for CountryDetection, loaded from Resources/countryInfo.txt: one country a line,
// tab-separated code, name, continent, latitude and longitude of its centre.
public class CountryData : MonoBehaviour
{
	[Serializable]
	public class CountryInfo
	{
		public string code;
		public string name;
		public string continent;
		public float lat;
		public float lng;
	}

	public string dataFile = "countryInfo";
	public CountryInfo[] countryInfo = new CountryInfo[0];

	void Awake()
	{
		TextAsset data = Resources.Load(dataFile, typeof(TextAsset)) as TextAsset;
		string[] lines = data.text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		countryInfo = new CountryInfo[lines.Length];
		for (int i = 0; i < lines.Length; i++)
		{
			string[] fields = lines[i].Split('\t');
			countryInfo[i] = new CountryInfo();
			countryInfo[i].code = fields[0];
			countryInfo[i].name = fields[1];
			countryInfo[i].continent = fields[2];
			countryInfo[i].lat = float.Parse(fields[3], CultureInfo.InvariantCulture);
			countryInfo[i].lng = float.Parse(fields[4], CultureInfo.InvariantCulture);
		}
	}

	// Returns -1 when the code is unknown
	public int GetCountryID(string code)
	{
		return Array.FindIndex(countryInfo, c => c.code == code);
	}

	public string GetCountryName(string code)
	{
		int id = GetCountryID(code);
		return id >= 0 ? countryInfo[id].name : "";
	}

	public string GetContinentName(string code)
	{
		int id = GetCountryID(code);
		return id >= 0 ? countryInfo[id].continent : "";
	}
}
