/*
 * Handles files dropped on the timeline. Paths are sorted by extension exactly as MaterialDrop
 * does. If anything matched, all of them are sent for import on the Messenger with the
 * AfterImportFiles token, together with a callback. When the receiver of that message invokes the
 * callback with the resulting materials, a second message, AddToTimeline, carries those materials
 * and the original drop point. Placement therefore goes through the messenger twice, and it
 * happens only after the import completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using WelteTra.Modules.StoryModule;
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.StoryTimeline.TimeLine.Media;
using SelneTro.UICommon.Dialog;
using MVVMLight.Messaging;

namespace WelteTra.DropCenter
{
    class TimeLineDrop
    {
        internal static void HandleDropFile(FrameworkElement target, string[] files, Point mediaPanelPoint)
        {
            var fileOpration = ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            var videoTypeList = fileOpration.VideoTypeList;
            var imageTypeList = fileOpration.ImageTypeList;
            var audiotypeList = fileOpration.AudioTypeList;

            List<string> lstVideo = new List<string>();
            List<string> lstImage = new List<string>();
            List<string> lstAudio = new List<string>();
            foreach (var file in files)
            {
                var extension = Path.GetExtension(file).ToLower();
                if (audiotypeList.Contains(extension))
                {
                    lstAudio.Add(file);
                }
                else if (imageTypeList.Contains(extension))
                {
                    lstImage.Add(file);
                }
                else if (videoTypeList.Contains(extension))
                {
                    lstVideo.Add(file);
                }
            }

            // Nothing is sent when no dropped file has a recognised extension.
            if (lstVideo.Any() || lstImage.Any() || lstAudio.Any())
            {
                AddMediaClip(fileOpration, lstVideo, lstImage, lstAudio, mediaPanelPoint);
            }
        }

        static void AddMediaClip(IFileOpration fileOpration, List<string> lstVideo, List<string> lstImage, List<string> lstAudio, Point mediaPanelPoint)
        {
            ThumbManager thumbManager = new ThumbManager(ApplicationServiceExtensions.GetService<ILog>(Application.Current), PathUtils.ThumbCachePath);

            var srvDialog = ApplicationServiceExtensions.GetService<IDialogService>(Application.Current);

            List<string> allFiles = new List<string>();
            // The sent list is ordered videos, then images, then audio, regardless of drop order.
            // Example: dropping [song.mp3, clip.mp4] sends [clip.mp4, song.mp3].
            allFiles.AddRange(lstVideo);
            allFiles.AddRange(lstImage);
            allFiles.AddRange(lstAudio);
            // The lambda captures mediaPanelPoint, so placement uses the drop position even though
            // it runs later, from the import receiver.
            Action<List<MaterialModel>> callback = (List<MaterialModel> materials) =>
            {
                AddToTimeLine(materials, mediaPanelPoint);
            };
            Messenger.Default.Send(Tuple.Create(allFiles, callback), MessageTokenType.AfterImportFiles);
        }

        static void AddToTimeLine(List<MaterialModel> materials, Point mediaPanelPoint)
        {
            Messenger.Default.Send(Tuple.Create(materials, mediaPanelPoint), MessageTokenType.AddToTimeline);
        }
    }
}
