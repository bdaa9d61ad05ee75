// Stand-in for the online material server: materials/index lists one config per material type,
// materials/configs/<file> holds one downloadable placeholder material per kind of that list,
// materials/files/<id>.zip serves it and materials/trending answers an empty trending list.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace OutsideServer
{
    internal static class MaterialsStandIn
    {
        // The kind (_Type) each list's placeholders carry, under which the library files them and the
        // timeline adds them; visual_effect.json holds the filters and the motions.
        private static readonly Dictionary<string, string[]> Configs = new Dictionary<string, string[]>
        {
            ["effect"] = new[] { "Effect" },
            ["elements"] = new[] { "Element" },
            ["music"] = new[] { "Audio" },
            ["text"] = new[] { "Text" },
            ["transition"] = new[] { "Transition" },
            ["visual_effect"] = new[] { "Filter", "Motion" },
            ["BubbleText"] = new[] { "TextBubble" },
        };

        public static void Handle(HttpListenerContext context, string action)
        {
            string root = $"http://{context.Request.Url.Authority}/materials/";
            if (action == "index")
            {
                var types = new StringBuilder();
                foreach (var name in Configs.Keys)
                {
                    types.Append(types.Length > 0 ? "," : "")
                        .Append($"{{\"Name\":\"{name}\",\"Config\":\"{name}.json\",\"Url\":\"{root}configs/{name}.json\",\"Version\":\"1\"}}");
                }
                Program.WriteJson(context.Response, "{\"Types\":[" + types + "]}");
            }
            else if (action.StartsWith("configs/") && Configs.TryGetValue(Path.GetFileNameWithoutExtension(action), out var kinds))
            {
                var name = Path.GetFileNameWithoutExtension(action);
                Program.WriteJson(context.Response, "[{\"Name\":\"Online\",\"Materials\":[" + string.Join(",", kinds.Select(kind =>
                    $"{{\"ID\":\"online_{name}_{kind}\",\"DisplayName\":\"Online {name} {kind}\",\"_Type\":\"{kind}\"," +
                    $"\"FileName\":\"{name}_{kind}.json\",\"MaterialDownLoadUrl\":\"{root}files/online_{name}_{kind}.zip\"}}")) + "]}]");
            }
            else if (action.StartsWith("files/"))
            {
                Program.Write(context.Response, "application/zip", Zip(Path.GetFileNameWithoutExtension(action).Replace("online_", "") + ".json"));
            }
            else if (action == "trending")
            {
                Program.WriteJson(context.Response, "[]");
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private static byte[] Zip(string entryName)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry(entryName).Open()))
                {
                    writer.Write("{}");
                }
                return memory.ToArray();
            }
        }
    }
}
