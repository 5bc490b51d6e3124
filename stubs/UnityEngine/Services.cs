// Stand-in for the Unity engine: application, screen, input, immediate GUI (printed to the console),
// resources from disk, WWW over real transfers, PlayerPrefs in a file, device info and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = Folder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game"));
		public static string temporaryCachePath = Folder(Path.Combine(Path.GetTempPath(), "Game"));

		static string Folder(string path) { Directory.CreateDirectory(path); return path; }

		public static string version
		{
			get { return Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? ""; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown; }
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
			Host.openedUrls.Add(url);
		}

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			Host.quitRequested = true;
		}
	}

	public static class Screen
	{
		public static int width = 960, height = 540;
		public static float dpi = 0;
	}

	public struct LocationInfo
	{
		public float latitude, longitude, altitude, horizontalAccuracy;
		public double timestamp;
	}

	/// <summary>The device fix is set by the host; without one, location is not enabled.</summary>
	public class LocationService
	{
		internal LocationInfo? fix;
		public LocationServiceStatus status = LocationServiceStatus.Stopped;
		public bool isEnabledByUser { get { return fix.HasValue; } }
		public LocationInfo lastData { get { return fix ?? new LocationInfo(); } }
		public void Start() { status = fix.HasValue ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public static class Input
	{
		public static LocationService location = new LocationService();
		public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key); }
	}

	public class Event
	{
		public static Event current = new Event();
		public KeyCode keyCode { get { return Host.keys.FirstOrDefault(); } }
	}

	public class TouchScreenKeyboard
	{
		public string text = "";
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false)
		{
			return Host.keyboard = new TouchScreenKeyboard { text = text };
		}
	}

	public class GUIStyle { public static GUIStyle none = new GUIStyle(); }
	public class GUIContent { public static GUIContent none = new GUIContent(); }

	/// <summary>Draws nothing: each frame's textures (by name) and labels are collected and printed by Host.</summary>
	public static class GUI
	{
		internal static List<string> drawn = new List<string>();
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image) drawn.Add("[" + image.name + "]");
		}
		public static void Label(Rect position, string text) { drawn.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { drawn.Add(text); }

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			if (Host.click == null) return false;
			var p = matrix.inverse.MultiplyPoint3x4(new Vector3(Host.click.Value.x, Host.click.Value.y, 0));
			return position.Contains(new Vector2(p.x, p.y));
		}

		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	/// <summary>Loads from the Resources folder beside the binaries; a .prefab file gives its component on a new GameObject.</summary>
	public static class Resources
	{
		public static Object Load(string path, Type type)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(Component).IsAssignableFrom(type))
				return File.Exists(full + ".prefab") ? new GameObject(Path.GetFileName(path), type).components.Last() : null;
			var dir = Path.GetDirectoryName(full);
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".prefab")) : null;
			if (file == null) return null;
			var bytes = File.ReadAllBytes(file);
			Object o = file.EndsWith(".png") ? new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20)) : new TextAsset { bytes = bytes };
			o.name = Path.GetFileName(path);
			return type.IsInstanceOfType(o) ? o : null;
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	}

	/// <summary>A real transfer with WebClient on a background thread; http goes through the proxy that http_proxy names.</summary>
	public class WWW
	{
		volatile bool done;
		float fraction;
		byte[] data;
		public string error;

		public WWW(string url)
		{
			var client = new WebClient();
			var proxy = Environment.GetEnvironmentVariable("http_proxy");
			client.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy, true);
			client.DownloadProgressChanged += (s, e) => fraction = e.TotalBytesToReceive > 0 ? (float)e.BytesReceived / e.TotalBytesToReceive : 0;
			client.DownloadDataCompleted += (s, e) =>
			{
				if (e.Error != null) error = e.Error.Message;
				else data = e.Result;
				done = true;
				client.Dispose();
			};
			try
			{
				client.DownloadDataAsync(new Uri(url));
			}
			catch (Exception e)
			{
				error = e.Message;
				done = true;
			}
		}

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1 : fraction; } }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	/// <summary>Kept as key=value lines in a file in Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Read()
		{
			return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
		}

		public static bool HasKey(string key) { return Read().ContainsKey(key); }
		public static string GetString(string key) { return Read().TryGetValue(key, out var v) ? v : ""; }

		public static void SetString(string key, string value)
		{
			var prefs = Read();
			prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	/// <summary>This machine's values where .NET gives them, else "n/a".</summary>
	public static class SystemInfo
	{
		static string Read(string file, string fallback = "n/a") { return File.Exists(file) ? File.ReadAllText(file).Trim() : fallback; }

		public static string deviceModel { get { return Read("/sys/devices/virtual/dmi/id/product_name"); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceUniqueIdentifier { get { return Read("/etc/machine-id"); } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
		public static string graphicsDeviceVendor { get { return "n/a"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }

		public static string processorType
		{
			get
			{
				var line = Read("/proc/cpuinfo", "").Split('\n').FirstOrDefault(l => l.StartsWith("model name"));
				return line != null ? line.Split(':', 2)[1].Trim() : RuntimeInformation.ProcessArchitecture.ToString();
			}
		}
	}

	public class NetworkPlayer
	{
		public string externalIP { get { return "UNASSIGNED_SYSTEM_ADDRESS"; } }
		public int externalPort { get { return 0; } }
		public int port { get { return 0; } }

		public string ipAddress
		{
			get
			{
				var address = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
					.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
				return (address ?? IPAddress.Loopback).ToString();
			}
		}
	}

	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}
}
