/*
 * Imports files dropped on the material panel into the media library. HandleDropFile sorts the
 * paths by lower-cased extension into audio, image and video lists, using the type lists from the
 * IFileOpration service. A file matching none of the lists is ignored. ImportMaterial then keeps
 * only the kinds that the currently selected category accepts. It sends them on the Messenger with
 * the AfterImportFiles token and no callback, so the import is not followed by any timeline
 * placement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.MaterialModule;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using MVVMLight.Messaging;

namespace WelteTra.DropCenter
{
    class MaterialDrop
    {
		internal static void HandleDropFile(FrameworkElement target, string[] files)
        {
            var fileOpration = ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            var videoTypeList = fileOpration.VideoTypeList;
            var imageTypeList = fileOpration.ImageTypeList;
            var audiotypeList = fileOpration.AudioTypeList;

            List<string> lstVideo = new List<string>();
            List<string> lstImage = new List<string>();
            List<string> lstAudio = new List<string>();
            // Checks run in the order audio, image, video. An extension that appears in more than
            // one list lands only in the first match.
            foreach (var file in files)
            {
                // Lower-casing makes "Clip.MP4" compare as ".mp4".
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
            ImportMaterial(target, lstVideo, lstImage, lstAudio);
        }

        /// <summary>
        /// 添加素材到相应分类目录
        /// </summary>
        static void ImportMaterial(FrameworkElement target, List<string> lstVideo, List<string> lstImage,
            List<string> lstAudio)
        {
            var materialVM = target.DataContext as MaterialVM;

            // Returns without importing unless the target's DataContext is a MaterialVM whose
            // current tab header is exactly "Media".
            if (materialVM == null || materialVM.CurrentMaterialItem.MaterialHeader != "Media")
            {
                return;
            }

            var categoryVM = materialVM.CurrentMaterialItem.MaterialContent.DataContext as MaterialListBoxViewModelBase;
            ICategory currentCategory = categoryVM.CurrentSelected;

            List<string> allFiles = new List<string>();
            // My_Album accepts all three kinds, while Videos, Pictures and Music each accept only
            // their own. Example: dropping a.mp4 and b.png onto Pictures imports only b.png. For
            // any other category the list stays empty.
            if (currentCategory.CategoryName == MediaType.My_Album || currentCategory.CategoryName == MediaType.Videos)
            {
                allFiles.AddRange(lstVideo);
            }
            if (currentCategory.CategoryName == MediaType.My_Album || currentCategory.CategoryName == MediaType.Pictures)
            {
                allFiles.AddRange(lstImage);
            }
            if (currentCategory.CategoryName == MediaType.My_Album || currentCategory.CategoryName == MediaType.Music)
            {
                allFiles.AddRange(lstAudio);
            }

            // A null callback is sent, whereas TimeLineDrop passes one that places the imported
            // materials. The message is sent even when allFiles is empty.
            Messenger.Default.Send(Tuple.Create(allFiles, (Action<List<MaterialModel>>)null), MessageTokenType.AfterImportFiles);
        }
    }
}
