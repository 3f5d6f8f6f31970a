// Stand-in for the game's server that UrlController posts its forms to: an HTTP server on 127.0.0.1
// that answers by the query's "a" and keeps what it is sent in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class GameServer
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, int> users = new Dictionary<string, int>();
    readonly Dictionary<string, List<string>> replays = new Dictionary<string, List<string>>();
    public readonly List<NameValueCollection> events = new List<NameValueCollection>();
    public int loseAdLevel = 5, winAdLevel = 4;

    /// <summary>The address to point UrlController at.</summary>
    public string address { get; }

    /// <summary>Listens on the port given, or on a free one for 0.</summary>
    public GameServer(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        address = $"http://127.0.0.1:{port}";
        listener.Prefixes.Add(address + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (true)
        {
            var context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] answer = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString["a"], HttpUtility.ParseQueryString(body)) ?? "");
            context.Response.OutputStream.Write(answer);
            context.Response.Close();
        }
    }

    string Answer(string action, NameValueCollection form)
    {
        lock (this)
            switch (action)
            {
                case "Get_game_user":
                    if (!users.TryGetValue(form["UserName"], out int id)) users[form["UserName"]] = id = users.Count + 1;
                    return id.ToString();
                case "UploadGameMoveDate":
                    events.Add(form);
                    Console.WriteLine($"[server] user {form["UserID"]}: {form["ModuleName"]} {form["EventName"]} {form["Param"]}");
                    return "";
                case "Get_Level_AD":
                    return $"{loseAdLevel}:{winAdLevel}";
                case "UserSaveReplay":
                    if (!replays.TryGetValue(form["Level"], out var saved)) replays[form["Level"]] = saved = new List<string>();
                    saved.Add(form["GameData"]);
                    return "";
                case "UserLoadReplay2":
                case "UserLoadRaceReplay":
                    return replays.TryGetValue(form["Level"], out var kept) && int.TryParse(form["Index"], out int i) && i >= 0 && i < kept.Count ? kept[i] : "";
                default:
                    return null;
            }
    }
}
