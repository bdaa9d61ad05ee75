/*
 * Sorts dropped files into video, image and audio lists by extension, then sends the ones that fit
 * the library's selected category to the shared ingest message. It acts only when the target's
 * view model shows the "Media" tab. No callback goes with the message.
 */
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model;
using SelneTro.UICommon.Dialog;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SelneTro.ProfessionalTrack.DropCenter
{
    internal class MaterialDrop
    {
        /// <summary>
        /// Files come from a drop on the library view. Each path lands in at most one list, and
        /// unrecognised extensions are silently ignored.
        /// </summary>
        internal static void HandleDropFile(FrameworkElement target, string[] files)
        {
            IFileOpration fileOpration = Application.Current.GetService<IFileOpration>();
            var videoTypeList = fileOpration.VideoTypeList;
            var imageTypeList = fileOpration.ImageTypeList;
            var audioTypeList = fileOpration.AudioTypeList;
            List<string>lstVideo=new List<string>();
            List<string>lstImage=new List<string>();
            List<string>lstAudio = new List<string >();
            foreach (string file in files)
            {
                // The extension keeps its leading dot and is lower-cased, so ".MP4" matches only
                // if the type lists hold lower-case, dotted entries.
                string extension=Path.GetExtension(file).ToLower();
                // The audio list is checked first, then image, then video. An extension found in
                // more than one list goes only to the first match.
                if (audioTypeList.Contains(extension))
                {
                    lstAudio.Add(file);
                }
                else if(imageTypeList.Contains(extension))
                {
                    lstImage.Add(file);
                }
                else if(videoTypeList.Contains(extension))
                {
                    lstVideo.Add(file);
                }
            }
            ImportMaterial(target, lstVideo, lstImage, lstAudio);
        }
        private static void ImportMaterial(FrameworkElement target, List<string> lstVideo, List<string> lstImage, List<string> lstAudio)
        {
            MaterialVM materialVM = target.DataContext as MaterialVM;
            // Drops onto any tab other than "Media", or onto a target without a MaterialVM, are
            // ignored.
            if(materialVM == null|| materialVM.CurrentMaterialItem.MaterialHeader!= "Media")
            {
                return;
            }
            ICategory category = (materialVM.CurrentMaterialItem.MaterialContent.DataContext as SelneTro.MaterialModule.MaterialListBoxViewModelBase).CurrentSelected;
            List<string> fileList = new List<string>();
            // "My_Album" accepts every kind. Videos, Pictures and Music each accept only their own
            // kind. For example, dropping a.mp4 and b.png with Pictures selected gives fileList =
            // [b.png].
            if(category.CategoryName==MediaType.My_Album
                || category.CategoryName == MediaType.Videos)
            {
                fileList.AddRange(lstVideo);
            }
            if (category.CategoryName == MediaType.My_Album 
                || category.CategoryName == MediaType.Pictures)
            {
                fileList.AddRange(lstImage);
            }
            if (category.CategoryName == MediaType.My_Album
                || category.CategoryName == MediaType.Music)
            {
                fileList.AddRange(lstAudio);
            }
            Action<List<MaterialModel>> funcCallback = null;
            Tuple<List<string>, Action<List<MaterialModel>>> tuple = Tuple.Create(fileList, funcCallback);
            // The message is sent even when fileList is empty, for example when Music is selected
            // and only images were dropped.
            Messenger.Default.Send(tuple,SelneTro.Models.Model.EnumType.MessageTokenType.IngestMaterialSharedItemFinish);
        }
    }
}
