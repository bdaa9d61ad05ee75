using System;

namespace SelneTro.RegistModule.ITF
{
    /// <summary>
    /// Applies the free edition's limits for the UI and shows their dialogs.
    /// </summary>
    public interface ILimitRuleDialogService
    {
        /// <summary>
        /// Checks an export of totalFrame frames; callback gets true when the limit stops it (its
        /// dialog has then been shown), false when the export may go on.
        /// </summary>
        void CheckingExport(int totalFrame, Action<bool> callback);

        /// <summary>Checks an edit of the timeline; shows the time-limit dialog when it is over the limit.</summary>
        void CheckingOperate(CheckingOperateRequestEntity entity);
    }
}
