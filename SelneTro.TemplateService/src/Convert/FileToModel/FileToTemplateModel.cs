/*
 * Opens a packed template file and turns it into a TemplateModel. The constructor creates a
 * per-instance folder under PathUtils.ProjectTempCachPath. Convert then unpacks the file into that
 * folder and reads the JSON found there. It checks every "$type" name in that JSON against an
 * allow-list before deserializing with type names enabled. It then runs a fixed chain of
 * RestoreResource steps over the model. A failure in any stage is logged through the optional
 * logger and makes Convert return null.
 */
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.TemplateService.JsonExt;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    class FileToTemplateModel : IDisposable
    {
        /// <summary>
        /// A random GUID in "N" form (32 hex digits, no dashes) names this instance's unpack
        /// folder, so each instance's unpacked files stay apart.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");
        private string _templateFile;
        private ILog _logger;
        string _tempPath;

        /// <summary>
        /// Built only once a model exists, because every restorer is constructed with that model.
        /// </summary>
        private List<RestoreResource> _restoreServices;

        public FileToTemplateModel(string templateFile, ILog logger)
        {
            _logger = logger;
            _templateFile = templateFile;
            InitTempPath();
        }

        private void InitTempPath()
        {
            _tempPath = Path.Combine(PathUtils.ProjectTempCachPath, _id);
            if (!Directory.Exists(_tempPath))
            {
                Directory.CreateDirectory(_tempPath);
            }
        }

        /// <summary>
        /// Every restorer gets the same unpack folder, model and logger. The list order is the
        /// order in which RestoreResourcePath calls them.
        /// </summary>
        private void InitRestoreServer(TemplateModel templateModel)
        {
            _restoreServices = new List<RestoreResource>()
            {
                new RestoreVideoImageResource(_tempPath,templateModel,_logger),
                new RestoreAudioResource(_tempPath,templateModel,_logger),
                new RestoreAnimationResource(_tempPath,templateModel,_logger),
                new RestoreTextResource(_tempPath,templateModel,_logger),
                new RestoreTrackEffectResource(_tempPath,templateModel,_logger),
                new RestoreTrackFilterResource(_tempPath,templateModel,_logger),
                new RestoreTrackMotionResource(_tempPath,templateModel,_logger),
                new RestoreTransitionResource(_tempPath,templateModel,_logger)
            };
        }

        /// <summary>
        /// A model is returned only when unpacking, deserialization and every restore step all
        /// succeed. If unpacking fails, or deserialization yields null, the result is null. If any
        /// restorer reports false, the result is null as well.
        /// </summary>
        public TemplateModel Convert()
        {
            TemplateModel templateModel = null;
            if (UnZipTemplate())
            {
                templateModel = DeserializeTemplate();
                if(templateModel != null)
                {
                    if (!RestoreResourcePath(templateModel))
                    {
                        return null;
                    }
                }
            }
            return templateModel;
        }

        /// <summary>
        /// Exceptions from CompressUtl become false, so Convert can stop without throwing.
        /// </summary>
        private bool UnZipTemplate()
        {
            try
            {
                CompressUtl.DeCompressDirectory(_templateFile, _tempPath);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "UnZipTemplate Error:" + ex.Message, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The type check runs on the raw text before Json.NET sees it, because
        /// TypeNameHandling.All lets the serializer create whatever "$type" names. A rejected type
        /// throws JsonSerializationException. A missing JSON file makes ReadAllText throw on the
        /// null path. The catch below turns both into a logged null.
        /// </summary>
        private TemplateModel DeserializeTemplate()
        {
            try
            {
                var json = File.ReadAllText(FindProjectJsonFile(), Encoding.UTF8);
                EnsureTemplateTypes(json);
                return JsonConvert.DeserializeObject<TemplateModel>(json,new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    ContractResolver = new AllPropertiesResolver()
                });
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "DeserializeTemplate Error:" + ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// Walks every token of the whole document, including nested objects and arrays. Each
        /// "$type" property is followed by reading its value. A value that is not a string gives a
        /// null name and is rejected. Type.GetType with throwOnError false returns null for names
        /// it cannot resolve, so unknown types are rejected too.
        /// </summary>
        private static void EnsureTemplateTypes(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "$type")
                    {
                        reader.Read();
                        var typeName = reader.Value as string;
                        var type = typeName == null ? null : Type.GetType(typeName, false);
                        if (type == null || !IsTemplateType(type))
                        {
                            throw new JsonSerializationException("Type is not allowed in template: " + typeName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arrays are judged by their element type. Closed generics pass only if the definition and
        /// every argument pass. For example, List&lt;T&gt; of a SelneTro type passes: List`1 is
        /// public in System.Collections.Generic and the argument is in the SelneTro namespaces.
        /// </summary>
        private static bool IsTemplateType(Type type)
        {
            if (type.IsArray)
            {
                return IsTemplateType(type.GetElementType());
            }
            // Checked before the namespace rules, because public delegates such as those in System
            // would otherwise pass the System test below.
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                return IsTemplateType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsTemplateType);
            }
            // The trailing dot means a namespace like "SelneTroX" is not accepted. Any type in
            // SelneTro or its sub-namespaces passes whatever its visibility.
            if (type.Namespace != null && (type.Namespace == "SelneTro" || type.Namespace.StartsWith("SelneTro.")))
            {
                return true;
            }
            return (type.IsPublic || type.IsNestedPublic)
                && (type.Namespace == "System" || type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel");
        }

        /// <summary>
        /// Prefers the JSON named after the template file, e.g. "demo.tpl" gives
        /// "&lt;temp&gt;/demo.json". Otherwise it takes whichever top-level *.json GetFiles lists
        /// first. Null if there is none.
        /// </summary>
        private string FindProjectJsonFile()
        {
            string jsonName = Path.GetFileNameWithoutExtension(_templateFile);
            jsonName = Path.Combine(_tempPath, jsonName + ".json");
            if (!File.Exists(jsonName))
            {
                jsonName = Directory.GetFiles(_tempPath, "*.json").FirstOrDefault();
            }
            return jsonName;
        }

        /// <summary>
        /// Stops at the first restorer that returns false, so later ones never run. Steps already
        /// run have changed the model by then.
        /// </summary>
        private bool RestoreResourcePath(TemplateModel templateModel)
        {
            InitRestoreServer(templateModel);
            foreach (var item in _restoreServices)
            {
                if (!item.Restore())
                {
                    return false;
                }
            }
            return true;
        }

        public void Dispose()
        {
        }
    }
}
