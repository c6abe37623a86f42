// Stand-in for the two house-ad servers (the banner server ads.example and the fullscreen server
// houseads.example): one small HTTP server on 127.0.0.1 that the game's WWW requests reach through
// http_proxy. It answers from its own list of ads, in the formats the game reads; images are a
// blank PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

public class HouseAdServer
{
    // Each ad: the advertised app's package, its link and the minutes before the next fullscreen ad.
    public static readonly string[][] Ads =
    {
        new[] { "com.example.nightpatrol", "https://apps.example/nightpatrol", "30" },
        new[] { "com.example.towtruck", "https://apps.example/towtruck", "60" },
        new[] { "com.example.skyline", "market://details?id=com.example.skyline", "30" },
    };

    static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

    /// <summary>Every request's URL, in order.</summary>
    public readonly List<string> requests = new List<string>();
    readonly TcpListener listener;

    public HouseAdServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public int port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    /// <summary>The ad the banner server gives a publication code.</summary>
    public static int BannerAdFor(string code) { return code.Sum(c => c) % Ads.Length; }

    void Serve()
    {
        while (true)
        {
            try
            {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string url = requestLine.Split(' ').Length > 1 ? requestLine.Split(' ')[1] : "/";
                lock (requests) requests.Add(url);
                byte[] body = Answer(new Uri(url, UriKind.Absolute));
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            }
            catch (Exception e) { Console.WriteLine("House-ad server: " + e.Message); }
        }
    }

    static byte[] Answer(Uri uri)
    {
        Dictionary<string, string> q = uri.Query.TrimStart('?').Split('&').Where(p => p.Length > 0)
            .Select(p => p.Split('=')).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First().Length > 1 ? Uri.UnescapeDataString(g.First()[1]) : "");
        string text = "ok";
        if (uri.AbsolutePath.EndsWith(".png")) return BlankPng;
        if (uri.AbsolutePath == "/md.request.php")
        {
            int ad = BannerAdFor(q["s"]);
            text = "banner-vg-http://ads.example/click.php?ad=" + ad + "-vg-http://ads.example/banner" + ad + ".png";
        }
        // The link comes as a line of text, its newline included.
        else if (uri.AbsolutePath == "/click.php" && q.ContainsKey("givelink"))
            text = Ads[int.Parse(q["ad"])][1] + "\n";
        else if (uri.AbsolutePath == "/loadbanner.php" && q.ContainsKey("load"))
        {
            // Ads for the asking app itself are left out; past the list's end the answer is "zero".
            List<string[]> ads = Ads.Where(a => a[0] != q["bid"]).ToList();
            int load = int.Parse(q["load"]);
            text = load >= ads.Count ? "<banner><packed>zero</packed></banner>"
                : "<banner><packed>" + ads[load][0] + "</packed><image>http://houseads.example/fullscreen" + load + ".png</image><spotid>"
                  + SecurityElement.Escape(q["spotid"]) + "</spotid><adid>" + (Array.IndexOf(Ads, ads[load]) + 1) + "</adid><link>"
                  + SecurityElement.Escape(ads[load][1]) + "</link><showtimeout>" + ads[load][2] + "</showtimeout></banner>";
        }
        return Encoding.UTF8.GetBytes(text);
    }
}
