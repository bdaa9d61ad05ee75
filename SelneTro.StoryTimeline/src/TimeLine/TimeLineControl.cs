using System;
using System.Windows.Controls;
using System.Windows.Input;
using SelneTro.StoryTimeline.TimeLine.Media;

namespace SelneTro.StoryTimeline.TimeLine
{
    /// <summary>
    /// The timeline: a scrollable <see cref="Media.MediaPanel"/> holding the clips.
    /// </summary>
    public class TimeLineControl : UserControl
    {
        #region Constructor
        public TimeLineControl()
        {
            MediaPanel = new MediaPanel();
            Content = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = MediaPanel
            };
        }
        #endregion

        #region Properties
        /// <summary>
        /// The panel of the media clips.
        /// </summary>
        public MediaPanel MediaPanel { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Registers the timeline's command bindings for every element of <paramref name="ownerType"/>,
        /// so the commands also work when the focus is elsewhere in that view.
        /// </summary>
        public void RegisterCommand(Type ownerType)
        {
            foreach (CommandBinding binding in CommandBindings)
            {
                CommandManager.RegisterClassCommandBinding(ownerType, binding);
            }
        }
        #endregion
    }
}
