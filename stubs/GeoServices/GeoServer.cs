// Small working replacement of the two web services that CountryDetection calls: the IP lookup
// (/json.gp) and the coordinates-to-country lookup (/countryCode). It listens on 127.0.0.1 and is
// reached as the program's HTTP proxy, so the program's own URLs stay as they are.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GeoServer
{
	readonly TcpListener listener;
	readonly List<(uint from, uint to, string code)> ranges = new List<(uint, uint, string)>();
	readonly List<string[]> countries;
	public readonly int port;

	/// <summary>ranges: "FIRST-LAST=CC", e.g. "127.0.0.0-127.255.255.255=DE"; port 0 takes a free one.</summary>
	public GeoServer(int port, IEnumerable<string> ranges)
	{
		foreach (var range in ranges)
		{
			var parts = range.Split('-', '=');
			this.ranges.Add((ToNumber(IPAddress.Parse(parts[0])), ToNumber(IPAddress.Parse(parts[1])), parts[2]));
		}
		countries = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "countryInfo.txt")).Select(l => l.Split('\t')).ToList();
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Stop(); }

	static uint ToNumber(IPAddress address)
	{
		var b = address.MapToIPv4().GetAddressBytes();
		return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
	}

	void Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (SocketException) { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(client));
		}
	}

	void Answer(TcpClient client)
	{
		using (client)
		{
			var stream = client.GetStream();
			var reader = new StreamReader(stream, Encoding.ASCII);
			var request = (reader.ReadLine() ?? "").Split(' ');
			while (!string.IsNullOrEmpty(reader.ReadLine())) { }
			var caller = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
			var (status, body) = request.Length > 1 ? Lookup(new Uri(new Uri("http://localhost/"), request[1]), caller) : ("400 Bad Request", "");
			Console.WriteLine("{0} {1} from {2}: {3}", request[0], request.ElementAtOrDefault(1), caller, status);
			var bytes = Encoding.UTF8.GetBytes(body);
			var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	(string, string) Lookup(Uri uri, IPAddress caller)
	{
		var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
		if (uri.AbsolutePath == "/json.gp")
		{
			uint number = ToNumber(caller);
			var range = ranges.FirstOrDefault(r => r.from <= number && number <= r.to);
			var country = countries.FirstOrDefault(c => c[0] == range.code);
			if (country == null) return ("404 Not Found", "no country for " + caller);
			return ("200 OK", string.Format("{{\"geoplugin_request\":\"{0}\",\"geoplugin_status\":200,\"geoplugin_countryCode\":\"{1}\",\"geoplugin_countryName\":\"{2}\","
				+ "\"geoplugin_continentName\":\"{3}\",\"geoplugin_latitude\":\"{4}\",\"geoplugin_longitude\":\"{5}\",\"geoplugin_currencyCode\":\"\"}}", caller, country[0], country[1], country[2], country[3], country[4]));
		}
		if (uri.AbsolutePath == "/countryCode"
			&& double.TryParse(query["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
			&& double.TryParse(query["lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
		{
			// The country whose centre is nearest, measured in degrees.
			var nearest = countries.OrderBy(c => Math.Pow(double.Parse(c[3], CultureInfo.InvariantCulture) - lat, 2) + Math.Pow(double.Parse(c[4], CultureInfo.InvariantCulture) - lng, 2)).First();
			return ("200 OK", nearest[0] + "\n");
		}
		return ("404 Not Found", "unknown request " + uri.PathAndQuery);
	}

	static void Main(string[] args)
	{
		int i = Array.IndexOf(args, "--port");
		var server = new GeoServer(i >= 0 ? int.Parse(args[i + 1]) : 8089, args.Where((a, n) => n > 0 && args[n - 1] == "--range"));
		Console.WriteLine("Geo services on 127.0.0.1:{0}; set http_proxy=http://127.0.0.1:{0}", server.port);
		Thread.Sleep(Timeout.Infinite);
	}
}
