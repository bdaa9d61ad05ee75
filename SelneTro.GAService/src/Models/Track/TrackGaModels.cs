namespace SelneTro.GAService.Models.Track
{
    /// <summary>Analytics event AddAudioTrackGaModel.</summary>
    public class AddAudioTrackGaModel { }

    /// <summary>Analytics event AddVideoTrackGaModel.</summary>
    public class AddVideoTrackGaModel { }

    /// <summary>Analytics event DeleteEmptyTrackGaModel.</summary>
    public class DeleteEmptyTrackGaModel { }

    /// <summary>Analytics event LockTrackGaModel.</summary>
    public class LockTrackGaModel { }

    /// <summary>Analytics event UnLockTrackGaModel.</summary>
    public class UnLockTrackGaModel { }

    /// <summary>Analytics event UseZoomtimeline.</summary>
    public class UseZoomtimeline { }
}
