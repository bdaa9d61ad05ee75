using SelneTro.Communication;
using SelneTro.Models;
using System.Collections.Generic;

namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// File dialogs, supported media types and media probing for the import of user files.
    /// </summary>
    public interface IFileOpration
    {
        #region Properties
        /// <summary>
        /// Extensions (".mp4" ...) importable as video.
        /// </summary>
        List<string> VideoTypeList { get; }

        List<string> ImageTypeList { get; }

        List<string> AudioTypeList { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Open-file dialog; the chosen files, empty when cancelled.
        /// </summary>
        List<string> GetFilesByCommDialog(string filter, bool multiselect);

        /// <summary>
        /// Open-file dialog limited to audio files.
        /// </summary>
        List<string> GetOnlyAudioFiles(bool multiselect);

        /// <summary>
        /// Save-file dialog; the chosen path, null when cancelled.
        /// </summary>
        string SaveFileByCommDialog(string initialDirectory, string filter, string title, string defaultName, string defaultExt);

        /// <summary>
        /// Probes a media file through the engine's ffmpeg port.
        /// </summary>
        PropertiesInfo GetVideoProperties(string filePath, string format, int index);

        /// <summary>
        /// Probes a media file through <paramref name="port"/>.
        /// </summary>
        PropertiesInfo GetProperties(EPort port, string filePath, string format);

        /// <summary>
        /// Writes frame <paramref name="frameIndex"/> of a video to <paramref name="imagePath"/>.
        /// </summary>
        void GetCurrentPicture(EPort port, string filePath, string imagePath, int frameIndex);

        /// <summary>
        /// A material for an imported file with its preview and thumbnail; null when it can't be read.
        /// </summary>
        MaterialModel GetModelByFileImport(string filePath, ThumbManager thumbManager, int index = 0);

        /// <summary>
        /// Preview image of a picture file; <paramref name="thumbFileName"/> gets its thumbnail.
        /// </summary>
        string GetPicturePreviewPath(string filePath, ThumbManager thumbManager, out string thumbFileName);

        /// <summary>
        /// Writes the waveform data of an audio file to <paramref name="dataFile"/>.
        /// </summary>
        bool GetAudioImageData(string filePath, string dataFile);
        #endregion
    }
}
