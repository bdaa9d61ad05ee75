/*
 * Saves a TemplateModel as a packed file. Save copies media and HTML files into Video, Audio and
 * Html subfolders of a per-instance temp folder. It then records online and media materials on the
 * model, writes the model as JSON, and compresses the folder into projectFile. Save stops at the
 * first failing stage. Dispose deletes the temp folder, so it belongs after Save.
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

namespace SelneTro.TemplateService.Convert.ModelToFile
{
    class TemplateModelToFile : IDisposable
    {
        private ILog _logger;
        private string _projectFile;

        private TemplateModel _template;

        private string _id;
        private string _tempPath;
        private string _videoPath;
        private string _audioPath;
        private string _htmlPath;

        private List<CopyResource> _copyResources;

        public TemplateModelToFile(string projectFile,TemplateModel template,ILog logger)
        {
            _logger = logger;
            _projectFile = projectFile;
            _template = template;
            // A fresh GUID in "N" form names the temp folder, so this instance's files stay apart
            // from any other.
            _id = System.Guid.NewGuid().ToString("N");
            InitTempPath();
            InitServer();
        }

        private void InitTempPath()
        {
            _tempPath = Path.Combine(PathUtils.ProjectTempCachPath, _id);
            if (!Directory.Exists(_tempPath))
            {
                Directory.CreateDirectory(_tempPath);
            }
            // Only the paths are set here. Each subfolder is created by the CopyResource built
            // with it.
            _videoPath = Path.Combine(_tempPath, "Video");
            _audioPath = Path.Combine(_tempPath, "Audio");
            _htmlPath = Path.Combine(_tempPath, "Html");
        }

        private void InitServer()
        {
            InitCopyResourceServer();
        }

        private void InitCopyResourceServer()
        {
            _copyResources = new List<CopyResource>()
            {
                new CopyVideoImageResource(_videoPath,_template,_logger),
                new CopyAudioResource(_audioPath,_template,_logger),
                new CopyHtmlResource(_htmlPath,_template,_logger)
            };
        }

        private bool CopyResource()
        {
            foreach (var item in _copyResources)
            {
                if (!item.Copy())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Changes _template in place. It must run before SerializeTemplate for the two material
        /// lists to reach the JSON.
        /// </summary>
        private void GenerateOnlineResource()
        {
            var converter = new ConvertMaterialResource(_template, _logger);
            converter.Convert();
        }

        private bool SerializeTemplate()
        {
            try
            {
                // The same settings are used when opening, so each "$type" written here must fall
                // within the namespaces the opening side allows.
                var jsonSer = JsonConvert.SerializeObject(_template, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    ContractResolver = new AllPropertiesResolver()
                });
                // Given "C:/out/demo.tpl", this writes "demo.json" at the temp folder root. That
                // is the name FindProjectJsonFile tries first.
                File.WriteAllText(Path.Combine(_tempPath, Path.GetFileNameWithoutExtension(_projectFile) + ".json"), jsonSer, Encoding.UTF8);
            }
            catch(Exception ex)
            {
                _logger?.Log(LogType.Error, "SerializeTemplate Error:" + ex.Message, ex);
                return false;
            }
            return true;
        }

        private bool ZipTemplate()
        {
            try
            {
                CompressUtl.CompressDirectory(_tempPath, _projectFile);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "ZipTemplate Error:" + ex.Message, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Order matters: copy files, record materials, serialize, then zip. Returns false at the
        /// first stage that reports failure.
        /// </summary>
        public bool Save()
        {
            if (!CopyResource())
            {
                return false;
            }
            GenerateOnlineResource();
            if (!SerializeTemplate())
            {
                return false;
            }
            if (!ZipTemplate())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the whole temp folder, copies and JSON included, after the archive is written.
        /// The copy steps are disposed afterwards.
        /// </summary>
        public void Dispose()
        {
            if(!string.IsNullOrEmpty(_tempPath)&&Directory.Exists(_tempPath))
            {
                Directory.Delete(_tempPath,true);
            }
            _copyResources?.ForEach(t => { t?.Dispose(); });
        }
    }
}
