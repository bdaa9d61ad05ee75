// Stand-in for the online material server: materials/index lists one config per material type,
// materials/configs/<file> holds one downloadable placeholder material, materials/files/<id>.zip
// serves it and materials/trending answers an empty trending list.
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace OutsideServer
{
    internal static class MaterialsStandIn
    {
        private static readonly string[] Configs = { "effect", "elements", "music", "text", "transition", "visual_effect", "BubbleText" };

        public static void Handle(HttpListenerContext context, string action)
        {
            string root = $"http://{context.Request.Url.Authority}/materials/";
            if (action == "index")
            {
                var types = new StringBuilder();
                foreach (var name in Configs)
                {
                    types.Append(types.Length > 0 ? "," : "")
                        .Append($"{{\"Name\":\"{name}\",\"Config\":\"{name}.json\",\"Url\":\"{root}configs/{name}.json\",\"Version\":\"1\"}}");
                }
                Program.WriteJson(context.Response, "{\"Types\":[" + types + "]}");
            }
            else if (action.StartsWith("configs/"))
            {
                var name = Path.GetFileNameWithoutExtension(action);
                Program.WriteJson(context.Response,
                    $"[{{\"Name\":\"Online\",\"Materials\":[{{\"ID\":\"online_{name}\",\"DisplayName\":\"Online {name}\"," +
                    $"\"FileName\":\"{name}.json\",\"MaterialDownLoadUrl\":\"{root}files/online_{name}.zip\"}}]}}]");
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
