namespace SelneTro.GAService.Models.App
{
    /// <summary>Analytics event AppLaunchGaModel.</summary>
    public class AppLaunchGaModel { }

    /// <summary>Analytics event FullScreenGaModel.</summary>
    public class FullScreenGaModel { }

    /// <summary>Analytics event RegisterMenuClick.</summary>
    public class RegisterMenuClick { }

    /// <summary>Analytics event RegisterSuccess.</summary>
    public class RegisterSuccess { }

    /// <summary>Analytics event Visitonlinestore.</summary>
    public class Visitonlinestore { }
}
