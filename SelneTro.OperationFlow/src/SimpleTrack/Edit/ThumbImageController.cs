/*
 * Writes a still image for the edit background to entity.ImageOutPath and returns a short status
 * string. Either method matches the thumbnail delegate that EditController takes. For pictures,
 * both methods copy the preview file, or the source file when there is no preview. FrameToImage
 * copies the preview of models marked not found and extracts any other frame through IFFmpeg.
 * GetBackgroundImage instead sends a SnapPic command to the FFmpeg server over IPC.
 */
using System.IO;
using System.Windows;
using System.Windows.Threading;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Edit
{
    public class ThumbImageController
    {
        private ILog _Logger;
        private IPCContainer _IPCContainer;
        private IFFmpeg _ffmpeg;

        public ThumbImageController()
        {
            _Logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current as Application);
            _IPCContainer = ApplicationServiceExtensions.GetService<IPCContainer>(Application.Current as Application);
            _ffmpeg = ApplicationServiceExtensions.GetService<IFFmpeg>(Application.Current as Application);
        }

        /// <summary>
        /// A picture with neither file on disk writes nothing and reports false. Exceptions from
        /// File.Copy or the FFmpeg call reach the caller, unlike in GetBackgroundImage.
        /// </summary>
        public string FrameToImage(EditBackgroundEntity entity)
        {
            var materialModel = entity.MaterialModel;
            var hasFile = false;
            if (materialModel.Category == MediaType.Pictures)
            {
                // The preview is preferred over the source file, and the copy overwrites any
                // existing output.
                if (File.Exists(materialModel.PreviewPath))
                {
                    File.Copy(materialModel.PreviewPath, entity.ImageOutPath, true);
                    hasFile = true;
                }
                else if (File.Exists(materialModel.SourceFileAddress))
                {
                    File.Copy(materialModel.SourceFileAddress, entity.ImageOutPath, true);
                    hasFile = true;
                }
            }
            else if (materialModel.IsNotFound)
            {
                File.Copy(materialModel.PreviewPath, entity.ImageOutPath, true);
                hasFile = true;
            }
            else
            {
                hasFile = _ffmpeg.FrameToImage(entity.MaterialModel?.PreviewPath,
                    entity.Position,
                    entity.ImageOutPath,
                    entity.Width,
                    entity.Height);
            }
            return
                    $"Position:{entity.Position} FileName:{entity.MaterialModel?.PreviewPath} return:{hasFile}";
        }

        /// <summary>
        /// Returns an empty string when the video preview file is missing or when any exception is
        /// caught, which is logged with its stack trace. There is no branch for models marked not
        /// found, so they go through the file check below.
        /// </summary>
        public string GetBackgroundImage(EditBackgroundEntity entity)
        {
            try
            {
                var materialModel = entity.MaterialModel;
                var hasFile = false;
                if (materialModel.Category == MediaType.Pictures)
                {
                    if (File.Exists(materialModel.PreviewPath))
                    {
                        File.Copy(materialModel.PreviewPath, entity.ImageOutPath, true);
                        hasFile = true;
                    }
                    else if (File.Exists(materialModel.SourceFileAddress))
                    {
                        File.Copy(materialModel.SourceFileAddress, entity.ImageOutPath, true);
                        hasFile = true;
                    }
                }
                else
                {
                    // The profile is fixed, and width and height are sent as strings.
                    var snapPicContent = new SnapPicContent()
                    {
                        FileName = entity.MaterialModel?.PreviewPath,
                        OutFile = entity.ImageOutPath,
                        Position = entity.Position,
                        Profile = "hdv_720_25p",
                        Width = $"{entity.Width}",
                        Height = $"{entity.Height}"
                    };
                    if (!File.Exists(snapPicContent.FileName))
                    {
                        _Logger.Log(LogType.正常流程, "Get Background Image Fail. File not exists. FileName:" + entity.MaterialModel?.PreviewPath);
                        return string.Empty;
                    }
                    else
                    {
                        _Logger.Log(LogType.正常流程,
                            $"Get Background Image Position:{entity.Position} FileName:{entity.MaterialModel?.PreviewPath}");
                    }
                    var snapCommand = _IPCContainer.BuildCommand(MovieCommand.SnapPic, snapPicContent, true);
                    // The server's reply is converted to a bool that reports whether the snapshot
                    // succeeded; 60000 is passed to Send with the command.
                    hasFile = _IPCContainer.Send(EPort.FFmpegServer, snapCommand, 60000).ToBoolean();
                }
               

                return
                    $"Position:{entity.Position} FileName:{entity.MaterialModel?.PreviewPath} return:{hasFile}";
            }
            catch (System.Exception ex)
            {
                _Logger.Log(LogType.尚未检查错误, ex.StackTrace, ex);
                return string.Empty;
            }
        }
    }
}
