using System;

namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// Raised when an item finished rotating.
    /// </summary>
    public class RotateCompletedEventArgs : EventArgs
    {
    }
}
