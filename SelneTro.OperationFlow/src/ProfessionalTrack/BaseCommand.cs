/*
 * Abstract base for track commands. Subclasses implement Execute and UnExecute, which each return
 * a CommandModel, plus two follow-up hooks. The base resolves its services from the application's
 * service container when an instance is built, and it starts with empty Selections and
 * PropertyEdits lists. Its protected helpers wrap UI updates in a ProfessionalTrackEventEntity and
 * pass it to the AfterExecCmd delegate given to the constructor. Most helpers await the delegate's
 * Task and fall back to a completed task when the delegate is null. PreviewSeek and
 * NotifyUiBeginEndTime call the delegate without awaiting it.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    /// <summary>
    /// 撤销重做
    /// </summary>
    public abstract class BaseCommand : IExecuteCommand, IDisposable
    {
        #region Fields
        // 发送cpp命令的标识
        public bool SendToCpp { get; set; } = true;

        #endregion

        #region Properties
        /// <summary>
        /// 当前命令执行类型
        /// </summary>
        protected CmdExecuteType CurrentCmdExecuteType { get; set; }
        /// <summary>
        /// 是否批量更新，批量更新之后不通知前端执行后处理
        /// </summary>
        public bool IsBatchUpdate { get; set; }
        /// <summary>
        /// 日志记录服务
        /// </summary>
        protected ILog Logger { get; } = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
        /// <summary>
        /// 用户操作json
        /// </summary>
        protected IUserOperateData UserOperate { get; } = ApplicationServiceExtensions.GetService<IUserOperateData>(Application.Current);
        /// <summary>
        /// ga服务
        /// </summary>
        protected IGAService GaService { get; } = ApplicationServiceExtensions.GetService<IGAService>(Application.Current);
        /// <summary>
        /// 工程管理
        /// </summary>
        protected IProjectManager ProjectManager { get; } = ApplicationServiceExtensions.GetService<IProjectManager>(Application.Current);

        /// <summary>
        /// 选中的元素
        /// </summary>
        internal List<SelectedOperEntity> Selections { get; set; }

        /// <summary>
        /// 执行命令后需要刷新属性面板的元素
        /// </summary>
        internal List<PropertyEditEntity> PropertyEdits { get; set; }

        /// <summary>
        /// 执行命令后预览头需要跳转的位置
        /// </summary>
        internal int SeekFrame { get; set; }

        /// <summary>
        /// 执行完逻辑业务后执行的委托方法
        /// </summary>
        protected Func<ProfessionalTrackEventEntity, Task> AfterExecCmd { get; }

        // 当前工程
        protected ProjectManagementModel CurrentProject
        {
            get
            {
                // This is null when the project manager could not be resolved or has no current
                // project. ProjectId and RefreshProject rely on that null instead of throwing.
                return ProjectManager?.CurrentProject;
            }
        }

        /// <summary>
        /// 工程id
        /// </summary>
        protected string ProjectId
        {
            get
            {
                return CurrentProject?.Id;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The delegate may be null, and every helper below then skips its notification. Both lists
        /// start empty, so subclasses can add to them without a null check.
        /// </summary>
        protected BaseCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AfterExecCmd = afterExecCmd;
            Selections = new List<SelectedOperEntity>();
            PropertyEdits = new List<PropertyEditEntity>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs after Execute to push UI follow-up. RestoreProjectCommand forwards it to its child
        /// commands.
        /// </summary>
        public abstract void AfterExecuteCmd();

        public abstract void AfterCPPCmd(string msg);

        /// <summary>
        /// Builds the CommandModel for this step. RestoreProjectCommand merges several of these
        /// with Combine.
        /// </summary>
        public abstract CommandModel Execute();

        public abstract CommandModel UnExecute();

        /// <summary>
        /// 通知工程改变
        /// </summary>
        protected void RefreshProject()
        {
            // Marks the project as changed only while one is open. With no current project this
            // does nothing.
            if (CurrentProject != null)
            {
                ProjectManager.SetProjectChanged(CurrentProject.Id, true);
            }
        }

        public void BeginTransaction()
        {
        }

        /// <summary>
        ///  变更属性编辑
        /// </summary>
        /// <param name="elements">轨道片段需要刷新属性编辑</param>
        /// <returns></returns>
        protected async Task UpdatePropertyEdit(List<PropertyEditEntity> elements, bool reloadEdit = true)
        {
            // ReloadEdit is passed through unchanged. EditItems gets only the entries that survive
            // the filter below, so a null elements list still sends a refresh with no items.
            var changeParams = new RefreshPropertyEditEntity() { ReloadEdit = reloadEdit, EditItems = new List<PropertyEditEntity>() };
            //过滤临时返回的clip
            if (elements != null)
            {
                foreach (var element in elements)
                {
                    var clip = element.Element;
                    if (clip != null)
                    {
                        // Example: given one clip whose RawModel.IsNotFound is set, one normal
                        // clip and one entry with a null Element, the refresh carries two items
                        // and drops the not-found clip.
                        if (clip.RawModel != null && clip.RawModel.IsNotFound)
                        {
                            //Clip临时返回的对象-不触发更新
                            continue;
                        }
                        changeParams.EditItems.Add(element);
                    }
                    else
                    {
                        // Entries without an Element are forwarded as they are, not dropped.
                        changeParams.EditItems.Add(element);
                    }
                }
            }
            // When AfterExecCmd is null, the notification is skipped. The same applies to every
            // await on AfterExecCmd in this class.
            await (this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.RefreshPropertyEdit, EventData = changeParams }) ?? Task.CompletedTask);
        }

        /// <summary>
        /// 更新文本
        /// </summary>
        protected async Task UpdatePreviewEdit(int frame, string editId = null, bool screenshot = false, bool reloadEdit = true)
        {
            // PreviewEditController receives AfterExecCmd so it can raise its own events through
            // the same delegate.
            await PreviewEditController.UpdatePreviewEdit(frame, this.AfterExecCmd, editId, screenshot, reloadEdit);
        }


        /// <summary>
        /// 切换封面和文本编辑区
        /// </summary>
        protected async Task SwitchPlayEditView(bool showPlayEdit = false)
        {
            // The flag travels as the EventData of a SwitchPlayAndEditView event.
            await (this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.SwitchPlayAndEditView, EventData = showPlayEdit }) ?? Task.CompletedTask);
        }

        /// <summary>
        /// 跳转
        /// 更新总时长
        /// </summary>
        protected void PreviewSeek(int seekTime, bool updateTotalTime = false, object tag = null)
        {
            // The returned Task is not awaited, so this returns as soon as the delegate has been
            // called. When updateTotalTime is true the event type is SetTotalTimeAndSeek,
            // otherwise SeekTime. Both carry the same PreviewSeekEntity.
            this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = updateTotalTime ? ProfessionalTrackEventType.SetTotalTimeAndSeek : ProfessionalTrackEventType.SeekTime,
                EventData = new PreviewSeekEntity()
                {
                    SeekTime = seekTime,
                    Tag = tag
                }
            });
        }

        /// <summary>
        /// 更新物件文本回显
        /// </summary>
        protected async Task RefreshHtmlObjectEdit(ContentBase content)
        {
            // The content object itself is sent as EventData.
            await (this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RefreshHTMLObjectEdit,
                EventData = content
            }) ?? Task.CompletedTask);
        }

        /// <summary>
        /// 追加轨道占位符
        /// </summary>
        /// <returns></returns>
        protected CommandModel AppendPlaceholder()
        {
            CommandModel commandModel;
            // MediaLogic is disposed as soon as the placeholder command is built. Only the
            // resulting CommandModel is kept.
            using (var mediaLogic = new MediaLogic())
            {
                commandModel = mediaLogic.AppendPlaceholder();
            }
            // Reports the total frame count after the placeholder is added. The Task is started
            // without being awaited, so the command is returned before that notification
            // completes.
            NotifyTotalFramesChanged();
            return commandModel;
        }

        /// <summary>
        /// 元素更新，通知UI层修改开始结束时间
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="elementType"></param>
        protected void NotifyUiBeginEndTime(ContentBase clipContent, TimeLineItemType elementType)
        {
            // The element and its timeline type go out together in one UpdateBeginEndTime event,
            // without awaiting.
            this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.UpdateBeginEndTime,
                EventData = new UpdateBeginEndTimeEntity() { Element = clipContent, ElementType = elementType }
            });
        }

        /// <summary>
        /// 工程总帧数变更
        /// </summary>
        /// <returns></returns>
        protected async Task NotifyTotalFramesChanged()
        {
            int totalTime = 0;
            using (var trackLogic = new TrackLogic())
            {
                // TrackLogic is used only to read the maximum time and is disposed right after.
                totalTime = trackLogic.GetMaxTime();
                // Adds one to a nonzero maximum, so 249 becomes 250. A maximum of 0 stays 0, so an
                // empty timeline reports no frames rather than one.
                totalTime = totalTime == 0 ? 0 : totalTime + 1;
            }
            await (this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.TotalTimeChanged, EventData = totalTime }) ?? Task.CompletedTask);
        }

        /// <summary>
        /// 更改封面截图时间
        /// </summary>
        /// <returns></returns>
        protected async Task TakePlayViewScreenshot(int? position)
        {
            // The position may be null and is sent as EventData unchanged.
            await (this.AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.PublishPlayViewScreenshot, EventData = position }) ?? Task.CompletedTask);
        }

        /// <summary>
        /// The base holds nothing to release. Subclasses override this to free their own resources.
        /// </summary>
        public virtual void Dispose() { }

        public void EndTransaction()
        {
        }

        #endregion
    }
}
