/*
 * Fills a Text with device, graphics, network, MAC and CPU details, refreshed once per second by a
 * coroutine started in Start. The MAC lookup tries the Android Wi-Fi service first, then falls
 * back to the system's interface list. The CPU reading compares /proc/stat counters with values
 * stored on the previous call, so each reading covers the interval since the last refresh.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System;

public class SysInfoDisplay : MonoBehaviour
{
	public Text sysInfoDisplay = null;

	string getWifiMacAddressAndroid()
	{
		try
		{
			AndroidJavaObject wifiManager = null;
			// Only the activity wrapper is disposed by using. Any failure, including calls off
			// Android, is caught and turns into "".
			using(AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
			{
				wifiManager = activity.Call<AndroidJavaObject>("getSystemService", "wifi");
			}
			AndroidJavaObject info = wifiManager.Call<AndroidJavaObject>("getConnectionInfo");
			return info.Call<string>("getMacAddress");
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("Exception caught while getting wifi mac address: {0}\n{1}", e.Message, e.StackTrace);
			return "";
		}
	}

	public string getMacAddress()
	{
		string mac = "";

		// An empty Android result falls through to the generic interface scan rather than
		// returning.
		if (Application.platform == RuntimePlatform.Android)
		{
			mac = getWifiMacAddressAndroid();
			if (!string.IsNullOrEmpty(mac))
				return mac;
		}

		// Returns the first interface whose address is neither empty nor all zeros, in the order
		// the system lists them. Returns "" when none qualifies.
		var networks = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
		foreach (var network in networks)
		{
			string macString = network.GetPhysicalAddress().ToString();
			if (macString.Trim('0') != "")
			{
				return macString;
			}
		}
		return "";
	}

	static readonly char[] statSeparators = {' '};

	/// <summary>
	/// Returns -1 off Android, on an empty file, on a first line with too few fields, or on any
	/// exception. Only user, nice, system and idle from the aggregate first line are counted, so
	/// iowait and irq time are left out of the total.
	/// </summary>
	public float getCpuStatsAndroid()
	{
		if (Application.platform != RuntimePlatform.Android)
			return -1;

		float retVal = -1;
		try
		{
			//cpu {Modifiers:User|Nice|System|Idle|Iowait|Irq|SoftIrq}
			//cpu0 {Modifiers:user|nice|system|idle|iowait|irq|softirq|steal|guest|guest_nice} [NumberOfCores: 4]
			//Ex line ==> cpu0 115758 11182 39925 801509 6521 0 431 0 0 0
			string[] lines = File.ReadAllLines("/proc/stat");
			if (lines.Length <= 0)
				return retVal;
			string firstLine = lines[0];
			string[] split = firstLine.Split(statSeparators, StringSplitOptions.RemoveEmptyEntries);
			if (split.Length < 5)
				return retVal;
			Int64 user = Convert.ToInt64(split[1]);
			Int64 nice = Convert.ToInt64(split[2]);
			Int64 system = Convert.ToInt64(split[3]);
			Int64 idle = Convert.ToInt64(split[4]);

			// The previous counters start at 0, so the first call measures the average since the
			// counters began. Later calls measure the interval since the last call.
			Int64 deltaUser = user - prevUser;
			Int64 deltaNice = nice - prevNice;
			Int64 deltaSystem = system - prevSystem;
			Int64 deltaIdle = idle - prevIdle;
			prevUser = user;
			prevNice = nice;
			prevSystem = system;
			prevIdle = idle;

			Int64 cpuAll = deltaUser + deltaNice + deltaSystem + deltaIdle;
			Int64 cpuUsed = deltaUser + deltaNice + deltaSystem;
			// Example: deltas of user 30, nice 0, system 20 and idle 150 give 50*100/200 = 25. If
			// the counters did not move, the float division yields NaN instead of throwing.
			retVal = cpuUsed * 100.0f / cpuAll;
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("Exceptio ncaught while reading cpu stats: {0}", e.Message);
		}

		return retVal;
	}

	/// <summary>
	/// These hold the counters from the last successful read, shared between calls to
	/// getCpuStatsAndroid.
	/// </summary>
	long prevIdle = 0;
	long prevUser = 0;
	long prevNice = 0;
	long prevSystem = 0;

	void updateStatsDisplay()
	{
		if (!sysInfoDisplay)
			return;

		var sb = new System.Text.StringBuilder();
		sb.AppendFormat("Device model: {0}\n ", SystemInfo.deviceModel);
		sb.AppendFormat("Device name: {0}\n ", SystemInfo.deviceName);
		sb.AppendFormat("Device type: {0}\n ", SystemInfo.deviceType);
		sb.AppendFormat("Device Id: {0}\n ", SystemInfo.deviceUniqueIdentifier);
		sb.AppendFormat("Graphics ID: {0}\n ", SystemInfo.graphicsDeviceID);
		sb.AppendFormat("Graphics Name: {0}\n ", SystemInfo.graphicsDeviceName);
		sb.AppendFormat("Graphics Type: {0}\n ", SystemInfo.graphicsDeviceType);
		sb.AppendFormat("Graphics Vendor: {0}\n ", SystemInfo.graphicsDeviceVendor);
		sb.AppendFormat("OS: {0}\n ", SystemInfo.operatingSystem);
		sb.AppendFormat("CPU count: {0}\n", SystemInfo.processorCount);
		sb.AppendFormat("CPU type: {0}\n", SystemInfo.processorType);
		sb.AppendFormat("language: {0}\n ", Application.systemLanguage);
		sb.AppendFormat("ExternalIP: {0}:{1}\n ", Network.player.externalIP, Network.player.externalPort);
		sb.AppendFormat("IP: {0}:{1}\n ", Network.player.ipAddress, Network.player.port);
		sb.AppendFormat("Mac: {0}\n ", getMacAddress());
		sb.AppendFormat("CPU: {0}\n", getCpuStatsAndroid());
		sb.AppendFormat("Mac addresses:\n");
		// Unlike getMacAddress, this lists every interface's address, including empty and all-zero
		// ones.
		var networks = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
		foreach (var network in networks)
		{
			sb.AppendFormat("{0} ", network.GetPhysicalAddress());
		}

		sysInfoDisplay.text = sb.ToString();
	}

	IEnumerator displayUpdateCoroutine()
	{
		while (true)
		{
			updateStatsDisplay();
			// StartCoroutine runs this loop up to the first yield immediately. After that it
			// repeats every second until the object is deactivated or destroyed.
			yield return new WaitForSeconds(1.0f);
		}
	}

	void Start()
	{
		updateStatsDisplay();
		StartCoroutine(displayUpdateCoroutine());
	}
}
