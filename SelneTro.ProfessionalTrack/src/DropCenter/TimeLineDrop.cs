/*
 * Sorts dropped files into video, image and audio lists by extension and, if any were recognised,
 * forwards them with the caller's callback to the shared ingest message. The handler of that
 * message later hands the created materials to the callback.
 */
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.UICommon.Dialog;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.ProfessionalTrack.DropCenter
{
    internal class TimeLineDrop
    {
        /// <summary>
        /// The callback is passed through unchanged; this method never invokes it itself.
        /// </summary>
        internal static void HandleDropFile(string[] files, Action<List<MaterialModel>> funcCallback)
        {
            IFileOpration fileOpration = Application.Current.GetService<IFileOpration>();
            var videoTypeList = fileOpration.VideoTypeList;
            var imageTypeList = fileOpration.ImageTypeList;
            var audioTypeList = fileOpration.AudioTypeList;
            List<string> lstVideos = new List<string>();            
            List<string> lstImage = new List<string>();
            List<string> lstAudio = new List<string>();          
            foreach (string file in files)
            {
                // Matching is by lower-cased, dotted extension. Audio is tested before image and
                // image before video, so an extension listed twice goes to the earlier list.
                string extension = System.IO.Path.GetExtension(file).ToLower();
                if (audioTypeList.Contains(extension))
                {
                    lstAudio.Add(file);
                }
                else if (imageTypeList.Contains(extension))
                {
                    lstImage.Add(file);
                }
                else if (videoTypeList.Contains(extension))
                {
                    lstVideos.Add(file);
                }
            }
            // When no file has a known extension, nothing is sent and the callback is never
            // reached.
            if (!( lstVideos.Any() || lstImage.Any() || lstAudio.Any()))
            {
                return;
            }
            AddMediaClip(fileOpration,lstVideos, lstImage, lstAudio,funcCallback);
        }
        private static void AddMediaClip(IFileOpration fileOpration,List<string> lstVideo, List<string> lstImage, List<string> lstAudio,Action<List<MaterialModel>> funcCallback)
        {
            List<MaterialModel> materialModels = new List<MaterialModel>();
            ThumbManager thumbManager = new ThumbManager(Application.Current.GetService<ILog>(), PathUtils.ThumbCachePath);
            var iDialogService = Application.Current.GetService<IDialogService>();
            List<string> fileList = new List<string>();
            // The combined list is ordered videos, then images, then audio, whatever the drop
            // order was. For example, dropping [x.wav, y.mp4] sends [y.mp4, x.wav].
            fileList.AddRange(lstVideo);
            fileList.AddRange(lstImage);
            fileList.AddRange(lstAudio);
            Tuple<List<string>, Action<List<MaterialModel>>> tuple = Tuple.Create(fileList, funcCallback);
            // This uses the same token as the library drop. The difference is that this path
            // supplies a real callback rather than null.
            Messenger.Default.Send(tuple, SelneTro.Models.Model.EnumType.MessageTokenType.IngestMaterialSharedItemFinish);
            
        }
        
    }
}
