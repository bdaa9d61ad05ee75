/*
 * Base for the restore steps that rewrite absolute resource paths stored in a template so they
 * point into this machine's folders. A path is matched by a marker segment: "Configs/Templates/",
 * or "AppData/Local/" together with "ElementsDirectory/" or "TempFiles/". The part from the marker
 * onward is kept and re-rooted under PathUtils.AppPath, LocalConfigsPath or CachePath. A leading
 * colon-separated prefix is split off first and put back afterwards.
 */
using SelneTro.Common.Utls;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    class LocalOnlinePathBase
    {
        private const string _localElementPath = "Configs/Templates/";
        private const string _onlineElementPath = "ElementsDirectory/";
        private const string _tempFilesPath = "TempFiles/";
        private const string _appDataLocal = "AppData/Local/";

        protected const string MediaFolder = "Video";
        protected const string AudioFolder = "Audio";
        protected const string TextFolder = "Html";

        protected bool IsFilePath(string resource)
        {
            var sps = resource.Split(':');
            if(sps.Length == 2 && sps[0].Length == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null material is skipped. Null or empty fields pass through ReplaceResourcePath
        /// unchanged.
        /// </summary>
        protected virtual void ReplaceMaterialModel(MaterialModel material)
        {
            if(material == null)
            {
                return;
            }
            material.MaterialPath = ReplaceResourcePath(material.MaterialPath);
            material.PreviewPath = ReplaceResourcePath(material.PreviewPath);
            material.SourceFileAddress = ReplaceResourcePath(material.SourceFileAddress);
            material.ThumImagePath = ReplaceResourcePath(material.ThumImagePath);
            material.EditUrl = ReplaceResourcePath(material.EditUrl);
            material.FullScreenUrl = ReplaceResourcePath(material.FullScreenUrl);
            material.PlayUrl = ReplaceResourcePath(material.PlayUrl);
            material.TextVideoPath = ReplaceResourcePath(material.TextVideoPath);
            ReplaceEffectJson(material.EffectJson);
        }

        /// <summary>
        /// Keys are copied to a list first, because assigning through the indexer while enumerating
        /// Keys would break the enumeration. Only values that pass IsFilePath are rewritten, so
        /// plain settings stay as they are.
        /// </summary>
        private void ReplaceEffectJson(Dictionary<string,string> effectJson)
        {
            if(effectJson != null)
            {
                var keys = effectJson.Keys.ToList();
                for(int i = 0; i < keys.Count; i++)
                {
                    var key = keys[i];
                    var value = effectJson[key];
                    if (IsFilePath(value))
                    {
                        effectJson[key] = ReplaceResourcePath(value);
                    }
                }
            }
        }

        /// <summary>
        /// Values are tested through ToString. A rewritten value is stored back as a string,
        /// replacing the original object.
        /// </summary>
        protected void ReplaceEffectJson(Dictionary<object, object> effectJson)
        {
            if (effectJson != null)
            {
                var keys = effectJson.Keys.ToList();
                for (int i = 0; i < keys.Count; i++)
                {
                    var key = keys[i];
                    var value = effectJson[key].ToString();
                    if (IsFilePath(value))
                    {
                        effectJson[key] = ReplaceResourcePath(value);
                    }
                }
            }
        }

        protected virtual string ReplaceResourcePath(string resource)
        {
            if (!string.IsNullOrEmpty(resource))
            {
                resource = resource.Replace("\\", "/");
                GetResourceHeader(resource, out string header, out resource);
                var index = resource.IndexOf(_localElementPath);
                // The test is index > 0, not >= 0, so a path that starts with the marker, i.e. a
                // relative one, is left unchanged.
                if (index > 0)
                {
                    resource = ReplaceLocalPath(resource, index);
                }
                else if(resource.IndexOf(_appDataLocal)>0)
                {
                    index = resource.IndexOf(_onlineElementPath);
                    if (index > 0)
                    {
                        resource = ReplaceOnlinePath(resource, index);
                    }
                    else
                    {
                        index = resource.IndexOf(_tempFilesPath);
                        if(index>0)
                        {
                            resource = ReplaceTempFilesPath(resource, index);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(header))
                {
                    resource = header + resource;
                }
            }
            return resource;
        }

        /// <summary>
        /// The marker itself is kept, so "Configs/Templates/x" ends up under AppPath as
        /// AppPath/Configs/Templates/x.
        /// </summary>
        private string ReplaceLocalPath(string resource,int index)
        {
            resource = resource.Substring(index);
            resource = Path.Combine(PathUtils.AppPath, resource);
            return resource;
        }

        private string ReplaceOnlinePath(string resource,int index)
        {
            resource = resource.Substring(index);
            resource = Path.Combine(PathUtils.LocalConfigsPath, resource);
            return resource;
        }

        private string ReplaceTempFilesPath(string resource, int index)
        {
            resource = resource.Substring(index);
            resource = Path.Combine(PathUtils.CachePath, resource);
            return resource;
        }

        /// <summary>
        /// Only a three-part split counts as prefixed: "p:D:/a" gives header "p:" and resource
        /// "D:/a". "D:/a" or a four-part string is returned whole, with an empty header.
        /// </summary>
        protected void GetResourceHeader(string speedResource, out string header, out string resource)
        {
            header = "";
            var spArr = speedResource.Split(':');
            if (spArr.Length == 3)
            {
                header = spArr[0] + ":";
                resource = spArr[1] + ":" + spArr[2];
            }
            else
            {
                resource = speedResource;
            }
        }
    }
}
