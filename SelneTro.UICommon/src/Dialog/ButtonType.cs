namespace SelneTro.UICommon.Dialog
{
    /// <summary>
    /// The buttons of a message dialog, in the order shown. OK and Yes answer true, Cancel and No false.
    /// </summary>
    public enum ButtonType
    {
        OK,
        Ok = OK,
        OKCancel,
        OkCancel = OKCancel,
        CancelOkButton,
        Yes,
        YesNo
    }
}
