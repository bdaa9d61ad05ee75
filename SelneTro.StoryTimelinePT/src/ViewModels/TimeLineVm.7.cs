using SelneTro.Translation;
using System;

namespace SelneTro.StoryTimelinePT.ViewModels {
    public partial class TimeLineVm : TranslationViewModel, IDisposable {
    }
}
