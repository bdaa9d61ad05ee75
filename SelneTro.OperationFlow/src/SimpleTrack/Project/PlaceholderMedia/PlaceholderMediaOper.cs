/*
 * Compares the placeholder media's current duration with MediaLogic's computed duration to decide
 * whether to delete, add, alter or leave it. CheckCanUpdatePlaceholderMedia only reports whether a
 * change is needed. UpdatePlaceholderMedia builds the matching command from the same cases, so a
 * true check always comes with a command.
 */
using System;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.OperationFlow;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia
{
    internal class PlaceholderMediaOper
    {
        /// <summary>
        /// 判断是否可以更新占位符
        /// </summary>
        /// <returns></returns>
        internal static bool CheckCanUpdatePlaceholderMedia()
        {
            AddClipContent clipPlaceholder = null;
            int placeholderDur = 0;
            using (MediaLogic logic = new MediaLogic())
            {
                placeholderDur = logic.CalcPlaceholderDuration();
                clipPlaceholder = logic.GetPlaceholder();
            }
            // A computed value of 0 with a placeholder present calls for removal. A computed value
            // of 0 with no placeholder, or a negative value, needs no change.
            if (placeholderDur == 0)
            {
                if (clipPlaceholder != null)
                    return true;
            }
            else if (placeholderDur > 0)
            {
                var placeholderDurNew = TimeConverter.GetFPSLength(placeholderDur);
                if (clipPlaceholder == null)
                    return true;
                else  //占位符时长与计算值不一致
                {
                    // The check compares against the computed value.
                    // UpdatePlaceholderMedia compares the same way, so the two methods
                    // agree.
                    if (clipPlaceholder.Duration != placeholderDur)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 更新占位符媒体
        /// </summary>
        /// <param name="afterExecCmd">独立更新则传入执行该命令后的回调事件</param>
        /// <returns></returns>
        public static BaseCommand UpdatePlaceholderMedia(Action<ProjectOperEntity> afterExecCmd)
        {
            AddClipContent clipPlaceholder = null;
            int placeholderDur = 0;
            using (MediaLogic logic = new MediaLogic())
            {
                placeholderDur = logic.CalcPlaceholderDuration();
                clipPlaceholder = logic.GetPlaceholder();
            }
            // The cases are: computed 0 with a placeholder gives delete; computed above 0 with
            // none gives add; computed above 0 with a different length gives alter. Example:
            // computed 120 against an existing 90 alters it to 120.
            if (placeholderDur == 0)
            {
                if (clipPlaceholder != null)
                   return new DeletePlaceholderMediaCommand(afterExecCmd,false);
            }
            else if (placeholderDur > 0)
            {
                if (clipPlaceholder == null)
                    return new AddPlaceholderMediaCommand(placeholderDur, afterExecCmd, false);
                else
                {
                    if (clipPlaceholder.Duration != placeholderDur)
                        return new AlterPlaceholderMediaCommand(placeholderDur, afterExecCmd, false);
                }
            }

            // Null tells the caller there is no command to run.
            return null;
        }
    }
}
