using SelneTro.Models.JsonModels;
using System.Collections.Generic;

namespace SelneTro.ProjectService.TrackOper.Logic.Track
{
    /// <summary>
    /// What an edit does to a text/animation clip (the names used for one action are aliases).
    /// </summary>
    public enum TextAnimationAction
    {
        Delete = 0,
        DELETE = Delete,
        Remove = Delete,
        DeleteClip = Delete,
        DeleteTextAnimation = Delete,
        Trim = 1,
        Move = 2,
        Update = 3,
        UPDATE = Update,
        UpdateTime = Update,
        UPDATE_TIME = Update,
        AlterBeginEndTime = Update,
        UpdateBeginTimeEndTime = Update,
        UpdateBeginEndTime = Update,
        EditBeginEndTime = Update
    }

    /// <summary>
    /// A text/animation clip and its new begin/end after an edit.
    /// </summary>
    public class TextAnimationEntity
    {
        public AddClipContent ClipContent { get; set; }

        public TextAnimationAction Action { get; set; }

        public int BeginTime { get; set; }

        public int EndTime { get; set; }
    }

    /// <summary>
    /// Parts of a project restore.
    /// </summary>
    public static class RestoreEnum
    {
        public const string Video = "Video";
        public const string Audio = "Audio";
        public const string Text = "Text";
        public const string Track = "Track";
        public const string Trans = "Trans";
    }

    /// <summary>
    /// The UI events of one part of a project restore.
    /// </summary>
    public class RestoreProjectEntity
    {
        public string Type { get; set; }

        public List<object> ProjectOpers { get; set; } = new List<object>();
    }
}
