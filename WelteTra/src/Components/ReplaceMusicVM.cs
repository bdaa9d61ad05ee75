/*
 * Backs a dialog for choosing a project's background music: it lists an import placeholder,
 * bundled template tracks, the project's default track and user-imported tracks, and lets the user
 * import, preview, delete and pick one. The constructor reads the current and default audio from
 * the first operation log before it builds the list. Preview playback drives the player port
 * through a reset, track, clip and play sequence, then polls the current frame every 100 ms.
 * ReplaceMusicMethod turns the choice into delete commands for the old audio clips and transitions
 * plus add commands that repeat the new clip to cover totalProgress, sent on the
 * project-management port. SaveUserImportMusic writes the imported tracks back through the media
 * service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using WelteTra.Components.LoadingWait;
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.ElementsManager.ITF;
using SelneTro.ElementsManager.Impl;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using EnumType = SelneTro.Models.Model.EnumType;
using SelneTro.MVVM;
using MVVMLight.Messaging;

namespace WelteTra.Components
{
    /// <summary>
    /// ReplaceMusic控件的ViewModel类
    /// </summary>
    public class ReplaceMusicVM : ViewModelBase
    {
        /// <summary>
        /// Only the first log entry is read: its _Audios list holds the clip/transition pairs now
        /// on the audio track, and ReplaceMusicMethod empties and refills it, while its
        /// _DefaultAudio supplies defaultMusicPath.
        /// </summary>
        private OperationLogs operationLogs;
        /// <summary>
        /// The length, in the same unit as a model's FpsLength, that the new audio is laid out to
        /// cover. The constructor overwrites this int.MaxValue default.
        /// </summary>
        private int totalProgress = int.MaxValue;
        /// <summary>
        /// 媒体类库服务
        /// </summary>
        private IMediaService m_mediaService;

        #region 属性

        /// <summary>
        /// Index 0 holds the "Add music" placeholder (IsImport true). Each entry is cast to
        /// MaterialModelProxy throughout the class, so items of any other type would break those
        /// lookups.
        /// </summary>
        private ObservableCollection<IListBoxItemData> itemsInfo;
        /// <summary>
        /// 列表数据
        /// </summary>
        public ObservableCollection<IListBoxItemData> ItemsInfo
        {
            get { return itemsInfo; }
            set { this.SetProperty(ref this.itemsInfo, value); }
        }

        private IListBoxItemData selectedItemInfo;
        /// <summary>
        /// 选择项数据
        /// </summary>
        public IListBoxItemData SelectedItemInfo
        {
            get { return selectedItemInfo; }
            set { this.SetProperty(ref this.selectedItemInfo, value); }
        }

        /// <summary>
        /// 当前AC绝对路径
        /// </summary>
        private string currentMusicPath;
        /// <summary>
        /// Everything the media service loaded, of any category; SaveUserImportMusic rebuilds the
        /// stored data from it, so non-music entries survive a save.
        /// </summary>
        private List<MaterialModel> materialModels;

        /// <summary>
        /// Resource of the first log's default audio clip, used as the fallback when no music is
        /// chosen and when the selected track is deleted.
        /// </summary>
        private string defaultMusicPath;

        /// <summary>
        /// Replaced on each PlayMusic call; a timer left over from an earlier call stops itself on
        /// its next tick because its model is no longer marked as playing.
        /// </summary>
        private System.Timers.Timer m_timer;
        #endregion

        #region Command

        /// <summary>
        /// 导入Music数据的命令
        /// </summary>
        public ICommand ImportMusicCommand { get; private set; }

        /// <summary>
        /// 替换Music命令
        /// </summary>
        public ICommand ReplaceMusicCommand { get; private set; }

        /// <summary>
        /// 当SelectedItemInfo属性值发生改变时所执行的命令
        /// </summary>
        public ICommand ItemSelectedChangeCommand { get; private set; }
        #endregion

        /// <summary>
        /// Set to true after a replace or a delete, so callers can tell that the project's music or
        /// the library changed.
        /// </summary>
        private bool isReplaced;
        /// <summary>
        /// 是否完成替换
        /// </summary>
        public bool IsReplaced
        {
            get { return isReplaced; }
            private set
            {
                isReplaced = value;
            }
        }

        #region Method

        private ILog m_logger;

        private IUserOperateData m_userOperateData;

        private IFileOpration m_fileOpration;

        private IPCContainer m_ipcContainer;

        /// <summary>
        /// 初始化Command
        /// </summary>
        private void InitiCommand()
        {
            // Must run before the view binds the commands; the constructor calls it before the
            // list is built.
            ImportMusicCommand = new CommandBase(ImportMusicCommandExecute);
            ReplaceMusicCommand = new CommandBase(ReplaceMusicCommandExecute);
            ItemSelectedChangeCommand = new CommandBase(ItemSelectedChangeCommandExecute);
        }

        /// <summary>
        /// 响应导入Music数据的命令
        /// </summary>
        /// <param name="obj">obj</param>
        private void ImportMusicCommandExecute(object obj)
        {
            try
            {
                // The true argument and the result come from the file service; a null or empty
                // result means nothing was picked, and the method then does nothing.
                List<string> files = m_fileOpration.GetOnlyAudioFiles(true);
                if (files != null && files.Count > 0)
                {
                    // Reversing means the last file in the returned order is processed first.
                    files.Reverse();
                    LoadRawData loadRawData = new LoadRawData();
                    try
                    {
                        // The progress maximum is the file count, matching the index i passed to
                        // ReportProgress below.
                        loadRawData.SetMaxnum(files.Count);
                        StringBuilder errorFiles = new StringBuilder();
                        // The body runs on a BackgroundWorker while ShowDialog blocks, so list
                        // changes are marshalled to the UI dispatcher.
                        loadRawData.DoWork((sender, args) =>
                        {
                            try
                            {
                                ThumbManager thumbManager = new ThumbManager(m_logger, PathUtils.ThumbCachePath);
                                BackgroundWorker worker = sender as BackgroundWorker;
                                for (int i = 0; i < files.Count; i++)
                                {
                                    if (worker.CancellationPending)
                                    {
                                        break;
                                    }

                                    // 根据文件路径查询ItemsData中是否已经存在
                                    bool existItem = ItemsInfo.Any(a => (a as MaterialModelProxy).RealData.SourceFileAddress == files[i] && !(a as MaterialModelProxy).IsDeleted);
                                    if (!existItem)
                                    {
                                        // A null model means the file could not be read; its path
                                        // is recorded and the loop moves on without reporting
                                        // progress for it.
                                        MaterialModel modelItem = m_fileOpration.GetModelByFileImport(files[i], thumbManager, 0);
                                        if (modelItem == null)
                                        {
                                            errorFiles.AppendLine(files[i]);
                                            continue;
                                        }

                                        worker.ReportProgress(i, Path.GetFileName(modelItem.PreviewPath));

                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            // IsImportAdd marks entries added in this session, as
                                            // opposed to entries loaded from the media service.
                                            ItemsInfo.Add(new MaterialModelProxy(modelItem) { IsImportAdd = true });
                                        });

                                        this.m_userOperateData.SourceMateriaOperate(OperateCommand.Import, modelItem.DisplayName, modelItem.FileFormat, modelItem.FileSize.ToString(),
                                                         modelItem.Width.ToString() + "*" + modelItem.Height.ToString(), modelItem.FpsLength, "Import source material:", modelItem);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                m_logger.Log(LogType.Error, ex.StackTrace, ex);
                            }

                            // After the loop, the selection moves to the last list item, which is
                            // the most recently added import if any file succeeded; every other
                            // item is unselected first.
                            ItemsInfo.ToList().ForEach(t => {
                                t.IsSelected = false;
                            });
                            SelectedItemInfo = ItemsInfo.LastOrDefault();
                            if(SelectedItemInfo != null)
                                SelectedItemInfo.IsSelected = true;
                        });
                        loadRawData.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // Rethrown so the outer handler logs it; the finally block still closes
                        // the progress dialog.
                        throw ex;
                    }
                    finally
                    {
                        loadRawData.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        private void ItemSelectedChangeCommandExecute(object obj)
        {
            // Ignores null and any argument that is not a list item, leaving the selection
            // unchanged.
            if(obj != null && obj is IListBoxItemData)
            {
                SelectedItemInfo = obj as IListBoxItemData;
            }
        }

        /// <summary>
        /// Raised after a replace attempt finishes without an exception, so the owning view can
        /// close.
        /// </summary>
        public EventHandler OnRequestColse;

        private void ReplaceMusicCommandExecute(object obj)
        {
            m_logger.Log(LogType.Info, "start execute replace music");
            try
            {
                if (SelectedItemInfo != null)
                {
                    var model = SelectedItemInfo as MaterialModelProxy;
                    // A real, non-deleted track is applied only if it differs from the current
                    // music, compared case-insensitively. If it is the same, nothing is sent, but
                    // the close request below still fires.
                    if (!model.IsImport && !model.IsDeleted)
                    {
                        if (!model.RealData.SourceFileAddress.Equals(currentMusicPath, StringComparison.OrdinalIgnoreCase))
                        {
                            ReplaceMusicMethod(model.RealData.SourceFileAddress);
                        }
                    }
                    else
                    {
                        // The placeholder or a deleted item counts as "no choice"; the empty path
                        // makes ReplaceMusicMethod fall back to the project's default music.
                        ReplaceMusicMethod("");
                    }
                }
                else
                {
                    ReplaceMusicMethod("");
                }

                OnRequestColse?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }

            m_logger.Log(LogType.Info, "execute replace music end");
        }

        private void ReplaceMusicMethod(string sourceFullPath)
        {
            try
            {
                // An empty path becomes defaultMusicPath; if that is also empty, only the delete
                // commands for the existing audio are sent.
                if (string.IsNullOrWhiteSpace(sourceFullPath))
                {
                    sourceFullPath = defaultMusicPath;
                }

                // Every existing clip and its transition gets a delete command first. This puts
                // removal ahead of any add in the same batch.
                List<AudioClipContent> list = operationLogs?.FirstOrDefault()?._Audios;
                List<object> listAc = new List<object>();
                if (list?.Count > 0)
                {
                    foreach (var item in list)
                    {
                        AddClipContent clip = item.ClipData;
                        DeleteClipContent delClip = new DeleteClipContent
                        {
                            ClipID = clip.ID,
                            Index = -1,
                            TrackID = clip.TrackID,
                        };
                        listAc.Add(delClip);
                        AddTransitionContent tran = item.TranContent;
                        DeleteTransitionContent delTransition = new DeleteTransitionContent
                        {
                            TransitionID = tran.ID,
                            TrackID = tran.TrackID,
                            TrackType = tran.TrackType,
                        };
                        listAc.Add(delTransition);
                    }
                    // The tracked list is emptied here so that it ends up holding only the pairs
                    // added below.
                    operationLogs?.FirstOrDefault()?._Audios.Clear();
                }

                if (!string.IsNullOrWhiteSpace(sourceFullPath))
                {
                    // The clip data comes from the listed item whose path matches sourceFullPath.
                    // When no such item is listed, the method returns here without sending any
                    // command.
                    MaterialModel model = ItemsInfo.Select(t => t as MaterialModelProxy).FirstOrDefault(t => t != null && !t.IsImport && !t.IsDeleted && (t.RealData.SourceFileAddress == sourceFullPath || t.RealData.PreviewPath == sourceFullPath))?.RealData;
                    if (model == null)
                    {
                        return;
                    }
                    // Worked example with FpsLength 100 and totalProgress 250: dataFpsToIndex 99,
                    // audioOut 99, repeat 2, surplusNum 50. With totalProgress 60 instead:
                    // audioOut 60, repeat 0, surplusNum 60. A FpsLength of 0 throws
                    // DivideByZeroException at the next division, which the catch below logs.
                    int dataFpsToIndex = model.FpsLength - 1;
                    // Out is an inclusive last frame, capped at the clip's own last frame and at
                    // totalProgress when the project is shorter.
                    int audioOut = totalProgress < dataFpsToIndex ? totalProgress : dataFpsToIndex;

                    // repeat counts how many whole copies of the clip fit into totalProgress;
                    // surplusNum is the remainder.
                    int repeat = totalProgress / model.FpsLength;
                    int surplusNum = totalProgress - (model.FpsLength * repeat);
                    m_logger.Log(LogType.Info, $" >>>> ReplaceMusic AddClip _TotalProgress:{totalProgress} repeat:{repeat} surplusNum:{surplusNum} audioOut:{audioOut} dataFpsToIndex:{dataFpsToIndex}");

                    // The first clip covers frames 0 to audioOut and is repeated repeat times on
                    // AudioTrack0, so 250/100 gives In 0, Out 99, Repeat "2".
                    AddClipContent audioClip = new AddClipContent()
                    {
                        In = 0.ToString(),
                        Out = audioOut.ToString(),
                        Title = model.EffectName,
                        Type = ClipType.Video.ToString(),
                        MltService = "avformat",
                        Resource = model.PreviewPath,
                        TrackID = "AudioTrack0",
                        BlankLength = "0",
                        Index = 0,
                        RawModel = model,
                        Repeat = repeat.ToString()
                    };
                    listAc.Add(audioClip);
                    // 创建转场
                    Dictionary<object, object> properties = new Dictionary<object, object>();
                    properties.Add("start", "0.5");
                    properties.Add("end", "0.5");
                    // The mix transition joins the video track Track0 and AudioTrack0. Its Out is
                    // the end of the repeated span (2 × 100 = 200 in the example), or audioOut
                    // when no full copy fits.
                    AddTransitionContent addTransition = new AddTransitionContent
                    {
                        Index_A = 0,
                        Index_B = 0,
                        TrackID_A = "Track0",
                        TrackID_B = "AudioTrack0",
                        ID = Guid.NewGuid().ToString("n"),
                        In = 0.ToString(),
                        Out = repeat == 0 ? audioOut.ToString() : ((repeat * model.FpsLength)).ToString(),
                        TrackType = TransitionCategory.AudioCrossfadeProperty,
                        Property = properties,
                        Title = "mix"
                    };
                    listAc.Add(addTransition);

                    // The pair is recorded in the log's list so that the next replace can delete
                    // it.
                    list.Add(new AudioClipContent
                    {
                        ClipData = audioClip,
                        TranContent = addTransition
                    });

                    // A second, shorter clip fills the remainder only when at least one full copy
                    // fits and 3 or more frames are left. In the example it runs from 0 to 49,
                    // with BlankLength 201, and its transition spans 201 to 251. Smaller
                    // remainders are left uncovered.
                    if (repeat > 0 && surplusNum >= 3)
                    {
                        AddClipContent surplusClip = new AddClipContent()
                        {
                            In = 0.ToString(),
                            Out = (surplusNum - 1).ToString(),
                            Title = model.EffectName,
                            Type = ClipType.Video.ToString(),
                            MltService = "avformat",
                            Resource = model.PreviewPath,
                            TrackID = "AudioTrack0",
                            BlankLength = (model.FpsLength * repeat + 1).ToString(),
                            Index = 1,
                            RawModel = model,
                        };
                        listAc.Add(surplusClip);
                        // 创建转场
                        Dictionary<object, object> surplusProperties = new Dictionary<object, object>();
                        surplusProperties.Add("start", "0.5");
                        surplusProperties.Add("end", "0.5");
                        AddTransitionContent surplusTransition = new AddTransitionContent
                        {
                            Index_A = 0,
                            Index_B = 0,
                            TrackID_A = "Track0",
                            TrackID_B = "AudioTrack0",
                            ID = Guid.NewGuid().ToString("n"),
                            In = (model.FpsLength * repeat + 1).ToString(),
                            Out = (totalProgress + 1).ToString(),
                            TrackType = TransitionCategory.AudioCrossfadeProperty,
                            Property = surplusProperties,
                            Title = "mix"
                        };
                        listAc.Add(surplusTransition);

                        list.Add(new AudioClipContent
                        {
                            ClipData = surplusClip,
                            TranContent = surplusTransition
                        });
                    }
                }

                // All delete and add actions go out as one MovieReplaceAudio action in a single
                // multi-action command.
                JsonActionBase jsonBase = new JsonActionBase(MovieCommand.MovieReplaceAudio) { Content = listAc };
                m_logger.Log(LogType.Info, "start replace music");
                CommandModel vdCommand = m_ipcContainer.BuildMultActionCommand(new List<IAction>() { jsonBase }, false);
                m_logger.Log(LogType.Info, $"replace music end.{vdCommand}");
                m_ipcContainer.Send(EPort.ProjectManagePort, vdCommand);

                // Only reached when the send does not throw; an early return above for an unlisted
                // path leaves this unset.
                IsReplaced = true;
                m_logger.Log(LogType.Info, $"IsReplaced:{IsReplaced}");
                m_userOperateData.GeneralOperate("Replaced Music", "Replace Music", false);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        private void InitilDefaultMusic()
        {
            try
            {
                // The media service must exist before LoadData below and before
                // SaveUserImportMusic.
                m_mediaService = new MediaService(m_logger);
                // Assigned to the field directly, so no property-change notification is raised.
                itemsInfo = new ObservableCollection<IListBoxItemData>();
                MaterialModelProxy addData = new MaterialModelProxy(new MaterialModel()
                {
                    Category = "None",
                    DisplayName = "Add music",
                    ThumImagePath = Path.Combine(PathUtils.AppPath, "images/defult/lmport_big_nor.png")
                });

                // This placeholder is skipped by the replace, save and path lookups through its
                // IsImport flag.
                addData.IsImport = true;
                ItemsInfo.Add(addData);

                MusicLoader musicLoader = new MusicLoader(m_logger, m_fileOpration);
                string defaultMusicFolder = Path.Combine(PathUtils.AppPath, "Configs", "Templates", "Music");
                // 默认音乐
                var defaultData = musicLoader.LoadMultipleMaterial(defaultMusicFolder).ToList();
                if (defaultData != null && defaultData.Count != 0)
                {
                    // Bundled template tracks are shown in SortIndex order.
                    defaultData.OrderBy(a => a.SortIndex).ToList().ForEach(a =>
                    {
                        ItemsInfo.Add(new MaterialModelProxy(a));
                    });
                }

                // 当前视频工程中默认背景音乐
                if (!string.IsNullOrWhiteSpace(defaultMusicPath))
                {
                    var info = ItemsInfo.FirstOrDefault(t => (t as MaterialModelProxy).RealData.SourceFileAddress == defaultMusicPath);
                    if (info != null)
                    {
                        ItemsInfo.Remove(info);
                        // The project's default track is moved to position 1, right after the
                        // import placeholder.
                        itemsInfo.Insert(1, info);
                    }
                }

                // 用户导入的背景音乐
                materialModels = m_mediaService.LoadData();
                if (materialModels != null && materialModels.Count != 0)
                {
                    materialModels.ForEach(a =>
                    {
                        // The media service also holds other categories; only entries whose
                        // category is "music", compared case-insensitively, are listed here.
                        if (a.Category.Equals("music", StringComparison.OrdinalIgnoreCase))
                        {
                            MaterialModelProxy data = new MaterialModelProxy(a);
                            ItemsInfo.Add(data);
                        }
                    });
                }

                if (!string.IsNullOrWhiteSpace(currentMusicPath))
                {
                    // Matches on PreviewPath, because the current clip's Resource is filled from a
                    // model's PreviewPath when music is replaced.
                    var info = ItemsInfo.FirstOrDefault(t => (t as MaterialModelProxy).RealData.PreviewPath == currentMusicPath);
                    if (info != null)
                    {
                        SelectedItemInfo = info;
                        info.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 初始播放工程
        /// </summary>
        private void InitialPalyProject(MaterialModel model)
        {
            // The player project is reset and rebuilt with one video track before each preview, so
            // only one track plays at a time.
            var vdCommand = m_ipcContainer.BuildCommand(MovieCommand.MovieReset);
            m_ipcContainer.Send(EPort.PlayerPort, vdCommand);

            var addTrackData = new AddTrackContent(TrackType.Video, "Track0");
            vdCommand = m_ipcContainer.BuildCommand(MovieCommand.MovieTrackAdd, addTrackData);
            m_ipcContainer.Send(EPort.PlayerPort, vdCommand);

            string addClipSource = model.PreviewPath;
            string addClipMltSerice = "avformat";
            // Out is the last frame index, so a clip of 100 frames spans 0 to 99.
            string addClipOut = (model.FpsLength - 1).ToString();

            AddClipContent addClipActionContent = new AddClipContent()
            {
                In = 0.ToString(),
                Out = addClipOut,
                Index = 0,
                MltService = addClipMltSerice,
                Resource = addClipSource,
                Title = model.EffectName,
                Type = ClipType.Image.ToString(),
                TrackID = "Track0"
            };

            vdCommand = m_ipcContainer.BuildCommand(MovieCommand.MovieClipAdd, addClipActionContent);
            m_ipcContainer.Send(EPort.PlayerPort, vdCommand);
        }

        /// <summary>
        /// 更改播放进度条数值
        /// </summary>
        /// <param name="model"></param>
        private void UpdatePro(MaterialModelProxy model)
        {
            try
            {
                // Called from the timer thread; it queries the player synchronously and converts
                // the reply to a frame number.
                var vdCommand = m_ipcContainer.BuildCommand(MovieCommand.MovieGetCurrent);
                m_logger.Log(LogType.Info, string.Format("{0} -- UpdatePro {1}", nameof(ReplaceMusicVM), vdCommand));
                // get return current progress number frome project
                int currentFrame = m_ipcContainer.Send(EPort.PlayerPort, vdCommand).ToInt();
                model.CurrentFrameNo = currentFrame;
                m_logger.Log(LogType.Info, string.Format("{0} -- UpdatePro  CurrentFrameNo:{1}", nameof(ReplaceMusicVM), currentFrame));
                // Playback pauses only when the frame equals TotalFrameNo exactly; a poll that
                // misses that frame does not pause.
                if (model.TotalFrameNo == currentFrame && model.IsPlaying)
                {
                    PauseMusic(model);
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 删除用户导入的音乐
        /// </summary>
        public void DeleteUserImportMusic(MaterialModelProxy model)
        {
            try
            {
                if (model.IsPlaying)
                {
                    PauseMusic(model);
                }

                // Soft delete: the item stays in the list, and SaveUserImportMusic later drops it
                // and any stored music with the same PreviewPath.
                model.IsDeleted = true;
                // 如果删除的音乐是当前使用的音乐，那么替换为默认音乐
                if (model.IsSelected && !string.IsNullOrWhiteSpace(defaultMusicPath))
                {
                    var info = ItemsInfo.FirstOrDefault(t => (t as MaterialModelProxy).RealData.SourceFileAddress == defaultMusicPath);
                    if (info != null)
                    {
                        SelectedItemInfo = info;
                        info.IsSelected = true;
                    }
                }

                IsReplaced = true;
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void PlayMusic(MaterialModelProxy model)
        {
            // A second call for an already playing item is ignored, so no extra timer is created.
            if (model.IsPlaying)
            {
                return;
            }

            // Any other playing item is cleared, which also makes its old timer stop on its next
            // tick.
            ItemsInfo.Where(t => (t as MaterialModelProxy).IsPlaying).ToList().ForEach(a => {
                (a as MaterialModelProxy).IsPlaying = false;
            });
            model.IsPlaying = true;

            InitialPalyProject(model.RealData);
            // A 1×1 view size is requested, which suits an audio preview; autoplay starts at
            // position 0.
            RePlayContent replay = new RePlayContent
            {
                AutoPlay = true,
                Height = 1,
                Width = 1,
                Position = 0
            };

            var vdCommand = m_ipcContainer.BuildCommand(MovieCommand.MoviePlay, replay, true);
            m_ipcContainer.Send(EPort.PlayerPort, vdCommand);

            m_timer = new System.Timers.Timer();
            m_timer.Interval = 100d; // 0.1s/次
            // Elapsed runs on a thread-pool thread. When the model has stopped playing, the timer
            // stops but still makes one last UpdatePro call.
            m_timer.Elapsed += (s, e) =>
            {
                if (!model.IsPlaying)
                {
                    ((System.Timers.Timer)s).Stop();
                }

                UpdatePro(model);
            };
            m_timer.Start();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void PauseMusic(MaterialModelProxy model)
        {
            var vdCommand = m_ipcContainer.BuildCommand(MovieCommand.MoviePause, null, true);
            // The pause is sent without waiting for a reply, so the flag below changes at once; a
            // null model still sends the pause.
            m_ipcContainer.SendAsync(EPort.PlayerPort, vdCommand);
            m_logger.Log(LogType.Info, string.Format("{0} -- PauseMusic {1}", nameof(ReplaceMusicVM), vdCommand));

            if (model != null)
            {
                model.IsPlaying = false;
            }
        }

        /// <summary>
        /// 保存用户导入的背景音乐
        /// </summary>
        /// <param name="isSave">是否保存</param>
        public void SaveUserImportMusic(bool isSave)
        {
            // A false argument does nothing, so the stored data is left as it was.
            if (isSave)
            {
                // 先清空原数据库
                m_mediaService.Clear();
                List<MaterialModel> dataList = new List<MaterialModel>();
                // 删除数据库中背景音乐
                if (materialModels != null)
                {
                    foreach (MaterialModel item in materialModels)
                    {
                        if (item.Category.Equals("music", StringComparison.OrdinalIgnoreCase))
                        {
                            // 删除数据库中其他时间段导入加载的音乐
                            if (ItemsInfo.Any(t => (t as MaterialModelProxy).IsDeleted && (t as MaterialModelProxy).RealData.PreviewPath == item.PreviewPath))
                            {
                                continue;
                            }
                            else
                            {
                                dataList.Add(item);
                            }
                        }
                        else // 保存数据库中原有音效数据
                        {
                            dataList.Add(item);
                        }
                    }
                }

                foreach (MaterialModelProxy item in ItemsInfo)
                {
                    // 保持排除非用户导入的数据
                    if (!item.IsImport && !item.IsDeleted && !item.IsSystem)
                    {
                        // 如果退出时不保存，那么只保持原有数据
                        if (isSave == false && item.IsImportAdd == true)
                        {
                            continue;
                        }

                        // Deduplicated by PreviewPath, so list items already carried over from the
                        // store are not added twice.
                        if (dataList.Any(t => t.PreviewPath == item.RealData.PreviewPath))
                        {
                            continue;
                        }
                        else
                        {
                            dataList.Add(item.RealData);
                        }
                    }
                }

                m_mediaService.SaveData(dataList);
                // Tells listeners on the RefreshLib token to reload the media library.
                Messenger.Default.Send(string.Empty, EnumType.MessageTokenType.RefreshLib);
            }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="operationLogs">operationLogs</param>
        /// <param name="totalProgress">totalProgress</param>
        /// <param name="in_logger">in_logger</param>
        /// <param name="in_userOperateData">in_userOperateData</param>
        /// <param name="in_fileOpration">in_fileOpration</param>
        /// <param name="in_ipcContainer">in_ipcContainer</param>
        public ReplaceMusicVM(OperationLogs operationLogs,int totalProgress,ILog in_logger, IUserOperateData in_userOperateData, IFileOpration in_fileOpration, IPCContainer in_ipcContainer)
        {
            // The services are set outside the try so that the catch can log and later commands
            // have their dependencies even if setup fails.
            m_logger = in_logger;
            m_userOperateData = in_userOperateData;
            m_fileOpration = in_fileOpration;
            m_ipcContainer = in_ipcContainer;

            try
            {
                this.operationLogs = operationLogs;
                this.totalProgress = totalProgress;
                // Both paths must be read before InitilDefaultMusic, which uses them to order the
                // list and choose the first selection. A null operationLogs throws here and is
                // logged, leaving the list unbuilt.
                this.currentMusicPath = operationLogs.FirstOrDefault()?._Audios.FirstOrDefault()?.ClipData.Resource;
                this.defaultMusicPath = operationLogs.FirstOrDefault()?._DefaultAudio?.ClipData.Resource;
                this.InitiCommand();
                this.InitilDefaultMusic();
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed cleanup is conditional; the close event and the timer are released in
            // both cases.
            if (disposing)
            {
                if(itemsInfo != null)
                {
                    itemsInfo.Clear();
                    itemsInfo = null;
                }

                ImportMusicCommand = null;
                ReplaceMusicCommand = null;
                ItemSelectedChangeCommand = null;
            }

            OnRequestColse = null;
            // Stopping the timer ends the polling of the player; the timer is then disposed and
            // cleared.
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Dispose();
                m_timer = null;
            }

            base.Dispose(disposing);
        }
    }
}
