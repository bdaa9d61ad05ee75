/*
 * Copies a set of tracks, pastes them with a bool result, clears the copy, and reports whether one
 * exists.
 */
using System.Collections.ObjectModel;
using SelneTro.StoryTimelinePT.Models.Track;


namespace SelneTro.StoryTimelinePT.Service.Track
{
    /// <summary>
    /// 复制粘贴服务
    /// </summary>
    public interface ICopyPasteService
    {
        bool Paste();
        void Copy(ObservableCollection<TrackBaseModel> Tracks);

		void ClearCopyPaste();

        bool ExistsCopy();
    }
}
