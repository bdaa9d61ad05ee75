// STAND-IN for the native render/preview engine "WelteTraServer" (C++, not part of this source).
// It renders nothing. It listens on 127.0.0.1:<port> (first argument, the EPort number), reads one
// JSON line {"port","command":{"actions":[{"action","content"}]}} per connection, answers one line
// {"result":"..."}, and keeps per player (the "port" name) the project length and play position so
// that play, pause, stop, seek, frame steps, status and export progress behave. Screenshots and
// exports write no file.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace WelteTraServer
{
    /// <summary>
    /// State of one player: length in frames, position and play clock.
    /// </summary>
    internal class Player
    {
        public int Length;
        public double Fps = 25;
        private int _position;
        private readonly Stopwatch _clock = new Stopwatch();

        public bool Playing => _clock.IsRunning && Position < LastFrame;
        public int LastFrame => Math.Max(Length - 1, 0);

        public int Position
        {
            get
            {
                var pos = _position + (_clock.IsRunning ? (int)(_clock.Elapsed.TotalSeconds * Fps) : 0);
                return Math.Min(pos, LastFrame);
            }
            set
            {
                _position = Math.Max(0, Math.Min(value, LastFrame));
                if (_clock.IsRunning)
                {
                    _clock.Restart();
                }
            }
        }

        public void Play()
        {
            if (Position >= LastFrame)
            {
                _position = 0;
            }
            _clock.Restart();
        }

        public void Pause()
        {
            _position = Position;
            _clock.Reset();
        }

        public string Status()
        {
            return JsonConvert.SerializeObject(new { frame = Position, total = LastFrame, playing = Playing });
        }

        /// <summary>
        /// The export runs at ten times real time and ends without a file.
        /// </summary>
        public readonly Stopwatch Export = new Stopwatch();

        public string ExportStatus()
        {
            var percent = Length == 0 ? 100 : Math.Min(100, Export.Elapsed.TotalSeconds * Fps * 10 * 100 / Length);
            var done = percent >= 100;
            return JsonConvert.SerializeObject(new { percent, done, error = done ? "the stand-in engine renders nothing: no file was written." : null, total = LastFrame });
        }
    }

    internal static class Program
    {
        private static readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();

        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 36001;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"WelteTraServer stand-in listening on 127.0.0.1:{port}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true })
            {
                string result, line = reader.ReadLine();
                bool exit = false;
                try
                {
                    var request = JObject.Parse(line ?? "{}");
                    var name = request.Value<string>("port") ?? "";
                    var actions = request["command"]?["actions"] as JArray ?? new JArray();
                    result = "true";
                    lock (Players)
                    {
                        if (!Players.TryGetValue(name, out var player))
                        {
                            Players[name] = player = new Player();
                        }
                        foreach (var action in actions)
                        {
                            var actionName = action.Value<string>("action");
                            exit |= actionName == "Exit";
                            result = Run(player, actionName, action["content"] as JObject ?? new JObject());
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = "false";
                    Console.WriteLine(ex.Message);
                }
                writer.WriteLine(JsonConvert.SerializeObject(new { result }));
                if (exit)
                {
                    Environment.Exit(0);
                }
            }
        }

        private static string Run(Player player, string action, JObject content)
        {
            Console.WriteLine($"{action} {content.ToString(Formatting.None)}");
            switch (action)
            {
                case "CheckOpenGlInfo":
                    return JsonConvert.SerializeObject(new { OpenGlVersionInfo = new { State = true } });
                case "GetDecodeAccelInfo":
                    return JsonConvert.SerializeObject(new { HwList = new object[0] });
                case "SnapPic":
                case "Screenshot":
                case "TakePalyerViewImage":
                    return "false";
                case "OpenMovie":
                    var profile = content.Value<string>("Profile") ?? "";
                    player.Fps = int.TryParse(profile.Split('_').Last(), out var fps) && fps > 0 ? fps : 25;
                    return "true";
                case "MovieReset":
                case "ClearProject":
                case "PreReset":
                    player.Pause();
                    player.Length = 0;
                    player.Position = 0;
                    return player.Status();
                case "LoadProject":
                    return Load(player, content.Value<string>("File"));
                case "SaveProject":
                    var file = content.Value<string>("File");
                    new XDocument(new XElement("mlt", new XAttribute("length", player.Length))).Save(file);
                    return "true";
                case "MoviePlay":
                case "Play":
                    player.Play();
                    return player.Status();
                case "MoviePause":
                case "Pause":
                case "DragStart":
                    player.Pause();
                    return player.Status();
                case "Stop":
                    player.Pause();
                    player.Position = 0;
                    return player.Status();
                case "Seek":
                case "PrePlay":
                    player.Position = content.Value<int?>("Frame") ?? 0;
                    if (content.Value<bool?>("AutoPlay") == true)
                    {
                        player.Play();
                    }
                    return player.Status();
                case "UpFrame":
                    player.Pause();
                    player.Position--;
                    return player.Status();
                case "NextFrame":
                    player.Pause();
                    player.Position++;
                    return player.Status();
                case "Export":
                    player.Export.Restart();
                    return "true";
                case "ExportStatus":
                    return player.ExportStatus();
                case "ExportCancel":
                    player.Export.Reset();
                    return "true";
                case "MovieGetCurrent":
                    return player.Position.ToString();
                case "GetStatus":
                    return player.Status();
                default:
                    // Any clip or track action: the project lasts at least to the clip's out frame.
                    foreach (var token in content.DescendantsAndSelf().OfType<JProperty>().Where(p => p.Name == "Out"))
                    {
                        if (int.TryParse(token.Value.ToString(), out var outFrame))
                        {
                            player.Length = Math.Max(player.Length, outFrame + 1);
                        }
                    }
                    return "true";
            }
        }

        /// <summary>
        /// Length of an MLT project file: its "length" attribute, else the largest out frame + 1.
        /// </summary>
        private static string Load(Player player, string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return "false";
            }
            var root = XDocument.Load(file).Root;
            var outs = root.DescendantsAndSelf().Select(e => (string)e.Attribute("out"))
                .Select(v => int.TryParse(v, out var o) ? o + 1 : 0);
            player.Pause();
            player.Length = (int?)root.Attribute("length") ?? outs.DefaultIfEmpty(0).Max();
            player.Position = 0;
            return player.Status();
        }
    }
}
