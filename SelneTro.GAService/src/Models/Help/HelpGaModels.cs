namespace SelneTro.GAService.Models.Help
{
    /// <summary>Analytics event HelpCheckForUpdate.</summary>
    public class HelpCheckForUpdate { }

    /// <summary>Analytics event HelpFeedbackGAModel.</summary>
    public class HelpFeedbackGAModel { }

    /// <summary>Analytics event HelpManualGAModel.</summary>
    public class HelpManualGAModel { }

    /// <summary>Analytics event HelpVideoTutorialsGAModel.</summary>
    public class HelpVideoTutorialsGAModel { }

    /// <summary>Analytics event HelpWalkthroughGaModel.</summary>
    public class HelpWalkthroughGaModel { }
}
