/*
 * Inserts a material at a timeline index as a media clip plus a text item spanning that clip. The
 * constructor first works out the begin frame from the clips around the index, then builds the
 * media add command. The text command is created lazily on the first Execute because it needs the
 * media duration, and the same object is reused on redo. UnExecute removes the text before the
 * media, and SeekFrame reports where the playhead should go after each run.
 */
using SelneTro.Communication;
using SelneTro.GAService;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class TitleCerditsAddCommand : BaseCommand
    {
        #region 变量
        private MaterialModel _stMaterial;

        private int _index;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        /// <summary>
        /// 媒体Command
        /// </summary>
        private MedisAddCommand _medisAddCommand;

        /// <summary>
        /// Text Command
        /// </summary>
        private TextAddCommand _textAddCommand;


        /// <summary>
        /// Frame to seek to after undo: the begin time of the clip found at the index, or of the
        /// clip before it.
        /// </summary>
        private int _upFrame;

        /// <summary>
        /// Frame where the new clip and its text start, computed in SetTitleCerditsIndex; it stays
        /// 0 when no neighbouring clip is found.
        /// </summary>
        private int _beginTime;

        private int _seekFrame;
        /// <summary>
        /// Reads 0 until Execute or UnExecute has run.
        /// </summary>
        public int SeekFrame
        {
            get { return this._seekFrame; }
        }

        /// <summary>
        /// Returns 0 when no media command exists.
        /// </summary>
        public int Duration
        {
            get
            {
                int duration = 0;
                if (this._medisAddCommand != null)
                {
                    duration = this._medisAddCommand.Duration;
                }
                return duration;
            }
        }

        public AddClipContent Selection
        {
            get
            {
                return this._medisAddCommand.Selection;
            }
        }
        #endregion


        public TitleCerditsAddCommand(MaterialModel stMaterial, int index, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stMaterial = stMaterial;
            this._index = index;
            this._afterExecCmd = afterExecCmd;
            this.InitCommand();
        }


        #region override 方法
        /// <summary>
        /// Notifies media first, then text, for both redo and undo; the text command is null until
        /// the first Execute, which the null-conditional covers.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            this._medisAddCommand?.AfterExecuteCmd();
            this._textAddCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
            this._medisAddCommand?.AfterCPPCmd(msg);
            this._textAddCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel commandModel = new CommandModel();
            if (_medisAddCommand != null)
            {
                CommandModel execRet = _medisAddCommand.Execute();
                commandModel.Combine(execRet);
            }
            //初始化Text
            this.InItTextCommand();
            if (_textAddCommand != null)
            {
                CommandModel execRet = _textAddCommand.Execute();
                commandModel.Combine(execRet);
            }
            this._seekFrame = this._beginTime;
            return commandModel;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel commandModel = new CommandModel();
            if (_textAddCommand != null)
            {
                CommandModel execRet = _textAddCommand.UnExecute();
                commandModel.Combine(execRet);
            }
            if (_medisAddCommand != null)
            {
                CommandModel execRet = _medisAddCommand.UnExecute();
                commandModel.Combine(execRet);
            }
            this._seekFrame = this._upFrame;
            return commandModel;
        }
        #endregion


        #region 方法
        /// <summary>
        /// SetTitleCerditsIndex runs first so _beginTime and _upFrame are set before any Execute
        /// uses them.
        /// </summary>
        private void InitCommand()
        {
            this.SetTitleCerditsIndex();
            this._medisAddCommand = new MedisAddCommand(this._afterExecCmd, this._stMaterial, this._index);
        }

        /// <summary>
        /// Builds the text command only once, spanning from _beginTime for the media duration.
        /// </summary>
        private void InItTextCommand()
        {
            if (this._textAddCommand == null)
            {
                this._textAddCommand = new TextAddCommand(this._stMaterial, this._beginTime, this._medisAddCommand.Duration, 1, this._afterExecCmd, true);
            }
        }

        /// <summary>
        /// 计算片头片尾位置
        /// </summary>
        private void SetTitleCerditsIndex()
        {
            // If a clip already sits at the index, the new item takes its begin time; otherwise,
            // if a clip sits just before it, the item starts one frame after that clip ends, e.g.
            // a previous clip spanning 0 to 299 gives begin 300 and undo frame 0.
            using (MediaLogic hander = new MediaLogic())
            {
                var clip = hander.FindByIndex(this._index);
                if (clip != null)
                {
                    this._beginTime = clip.BeginTime;
                    this._upFrame = this._beginTime;
                    return;
                }
                clip = hander.FindByIndex(this._index - 1);
                if (clip != null)
                {
                    this._beginTime = clip.EndTime + 1;
                    this._upFrame = clip.BeginTime;
                }
            }
        }
        #endregion
    }
}
