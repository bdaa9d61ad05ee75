namespace SelneTro.GAService.Models.EditProperty
{
    /// <summary>Analytics event EditAudioFadeInPropertyGaModel.</summary>
    public class EditAudioFadeInPropertyGaModel { }

    /// <summary>Analytics event EditAudioFadeOutPropertyGaModel.</summary>
    public class EditAudioFadeOutPropertyGaModel { }

    /// <summary>Analytics event EditRotatePropertyGaModel.</summary>
    public class EditRotatePropertyGaModel { }

    /// <summary>Analytics event EditScalePropertyGaModel.</summary>
    public class EditScalePropertyGaModel { }

    /// <summary>Analytics event EditTextColorPropertyGaModel.</summary>
    public class EditTextColorPropertyGaModel { }

    /// <summary>Analytics event EditTextHighLightColorPropertyGaModel.</summary>
    public class EditTextHighLightColorPropertyGaModel { }

    /// <summary>Analytics event MoreColorsGaModel.</summary>
    public class MoreColorsGaModel { }
}
