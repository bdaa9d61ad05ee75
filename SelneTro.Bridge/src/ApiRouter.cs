/*
 * Maps string paths to handlers that take one untyped argument and return an untyped result. Each
 * handler casts its argument to the request type its path expects, so a path called with another
 * type throws InvalidCastException. Controllers are created lazily by the properties at the end;
 * the disposable ones are collected in lists that Exit walks. Edits go through Run onto the undo
 * stack, which is the template editor's while it is open and the main one otherwise. Back-end
 * events go through TrackEvent or EditEvent, which first move a player to any requested seek and
 * then forward the event to the handler the UI registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.Preview;
using SelneTro.Common.Base;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.ExportService;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Effect;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Filter;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Image;
using SelneTro.Models.OperationFlow.ProfessionalEntity.keyFrame;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Project;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Track;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Transition;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Video;
using SelneTro.OperationFlow.AppStart;
using SelneTro.OperationFlow.Export;
using SelneTro.OperationFlow.Material;
using SelneTro.OperationFlow.Material.Animation;
using SelneTro.OperationFlow.Material.Audio;
using SelneTro.OperationFlow.Material.BubbleText;
using SelneTro.OperationFlow.Material.Effect;
using SelneTro.OperationFlow.Material.Filter;
using SelneTro.OperationFlow.Material.Media;
using SelneTro.OperationFlow.Material.Motion;
using SelneTro.OperationFlow.Material.Text;
using SelneTro.OperationFlow.Material.Transition;
using SelneTro.OperationFlow.ProfessionalTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.Template;
using SelneTro.OperationFlow.Ratio;
using SelneTro.OperationFlow.Register;
using SelneTro.OperationFlow.SimpleTrack.ModulesStatus;
using SelneTro.OperationFlow.SimpleTrack.ProjectManage;
using SelneTro.OperationFlow.Update;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using PTAspectRatioOper = SelneTro.OperationFlow.ProfessionalTrack.Project.AspectRatio.AspectRatioOper;
using PTProjectFileController = SelneTro.OperationFlow.ProfessionalTrack.Project.ProjectFileController;
using STMedisOper = SelneTro.OperationFlow.SimpleTrack.Project.Media.MedisOper;
using STAspectRatioOper = SelneTro.OperationFlow.SimpleTrack.Project.AspectRatio.AspectRatioOper;
using STProjectFileController = SelneTro.OperationFlow.SimpleTrack.Project.ProjectFileController;

namespace SelneTro.Bridge
{
    /// <summary>
    /// The table from each "Module.Action" path to the back-end handler that serves it. It holds
    /// each controller once, creates the ones that need the back end's services after the start
    /// has registered them, and disposes them all on AppStart.Exit.
    /// </summary>
    internal class ApiRouter
    {
        #region Fields
        /// <summary>
        /// The port of the main player (002 PlayerMainVM's): PTProject edits read the current frame there.
        /// </summary>
        private const EPort MainPreviewPort = EPort.Player1;

        /// <summary>
        /// Created by the AppStart property and kept out of the disposal lists, because Exit
        /// disposes it itself after every other controller.
        /// </summary>
        private AppStartController _appStart;
        /// <summary>
        /// Keyed by the port's name. The dictionary is also the lock object, since Player is
        /// reached from the pool thread that OpenProject starts as well as from the calling thread.
        /// </summary>
        private readonly Dictionary<string, PreviewController> _players = new Dictionary<string, PreviewController>();
        /// <summary>
        /// Each Material.SetMaterialEvent call appends a new set without removing the old one, and
        /// MaterialOf takes the last match, so the newest set answers while older ones stay in the
        /// list until Exit.
        /// </summary>
        private readonly List<MaterialController> _materials = new List<MaterialController>();
        /// <summary>
        /// Null until Material.SetMaterialEvent runs. The import, delete and save material paths
        /// dereference it without a check, so those paths need that event to have run first.
        /// </summary>
        private MediaController _media;
        /// <summary>
        /// Holds both kinds of status controller. RemoveStatusEvent takes out the most recent
        /// controller of one kind.
        /// </summary>
        private readonly List<IDisposable> _statusControllers = new List<IDisposable>();
        /// <summary>
        /// Holds the controllers passed through Keep, plus each LostOnlineMaterialController that
        /// the download path creates.
        /// </summary>
        private readonly List<IDisposable> _controllers = new List<IDisposable>();
        /// <summary>
        /// Set by PTProject.ProfessionalTrackEvent, and each call replaces the previous handler.
        /// While it is null, Raise, TrackEvent and EditEvent deliver nothing and report a completed
        /// task.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> _trackEvent;
        /// <summary>
        /// Set by PTProject.SetTemplateTrackEvent and cleared by PTProject.ExitTemplateModel. While
        /// it is set, EditEvent sends events to this handler instead of the main one.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> _templateEvent;
        /// <summary>
        /// The undo stack of the template editor's edits, on its player's port, while it is open.
        /// </summary>
        private IURControl _templateUndoRedo;
        /// <summary>
        /// Backing fields of the lazy properties in the Controllers region; each stays null until
        /// its property is first read.
        /// </summary>
        private AspectRatioController _aspectRatio;
        private PTProjectFileController _projectFile;
        private STProjectFileController _simpleProjectFile;
        private RestoreProjectController _restoreProject;
        private TemplateController _template;
        private PropertyEditController _propertyEdit;
        private UpdateController _update;
        private RegisterController _register;
        private ExportController _export;
        private RecentlyProjectController _recentProject;
        private ProjectManageController _projectManage;
        #endregion

        #region Register
        /// <summary>
        /// Fills <paramref name="routes"/> with every path the UI calls.
        /// </summary>
        public void Register(Dictionary<string, Func<object, object>> routes)
        {
            // Each Register method writes its own keys through the indexer, so a later write to
            // the same key silently replaces the earlier handler instead of throwing.
            RegisterAppStart(routes);
            RegisterPreview(routes);
            RegisterProject(routes);
            RegisterEdit(routes);
            RegisterServices(routes);
        }
        #endregion

        #region AppStart, AspectRatio
        private void RegisterAppStart(Dictionary<string, Func<object, object>> routes)
        {
            routes["AppStart.InitRunEnvironment"] = d => { AppStart.InitRunEnvironment(); return null; };
            routes["AppStart.StartResourceTask"] = d => { AppStart.StartResourceTask(); return null; };
            // The argument is the caller's callback for adding services to the collection, and the
            // result of the initialisation is returned as is.
            routes["AppStart.LoadingData"] = d => AppStart.InitSoftwareParamter((Action<IServiceCollection>)d);
            routes["AppStart.CheckOnlineResult"] = d => AppStart.GetCheckOnlineResult();
            // A new SystemController is made for each call and is not kept.
            routes["AppStart.CheckOpenGLVersion"] = d => new SystemController().CheckOpenGlVersion();
            routes["AppStart.StartCppService"] = d => { AppStart.StartService((EPort)d); return null; };
            routes["AppStart.StopCppService"] = d => { AppStart.StopService((EPort)d); return null; };
            // This path returns true instead of null, unlike the other void actions here.
            routes["AppStart.StopAllCppProcess"] = d => { AppStart.StopAllCppProcess(); return true; };
            routes["AppStart.Exit"] = d => { Exit(); return null; };

            // ToList materialises the sequence, so the caller gets a list rather than a deferred
            // query.
            routes["AspectRatio.GetAspectRatioModelList"] = d => AspectRatio.GetAspectRatioModelList().ToList();
            routes["AspectRatio.GetAspectRatioModel"] = d => AspectRatio.GetAspectRatioModel((Size)d);
            // The request's width and height pairs are copied into System.Windows.Size values; the
            // resolution path below builds them in the same way.
            routes["AspectRatio.ConvertSize"] = d => { var e = (RatioResolutionRequestEntity)d; return AspectRatio.ConvertSize(new Size(e.SrcSize.Width, e.SrcSize.Height), new Size(e.RatioSize.Width, e.RatioSize.Height)); };
            routes["AspectRatio.ConvertResolution"] = d => { var e = (RatioResolutionRequestEntity)d; return AspectRatio.ConvertResolution(new Size(e.SrcSize.Width, e.SrcSize.Height), new Size(e.RatioSize.Width, e.RatioSize.Height)); };
        }

        /// <summary>
        /// Disposes every controller, then the back end's services.
        /// </summary>
        private void Exit()
        {
            // Cast to IDisposable gives all four sequences one element type for Concat. Players
            // are disposed first, then material controllers, status controllers and the kept
            // controllers.
            foreach (var disposable in _players.Values.Cast<IDisposable>().Concat(_materials).Concat(_statusControllers).Concat(_controllers))
            {
                disposable.Dispose();
            }
            // Emptied after disposal, so Player or MaterialOf cannot return a disposed controller;
            // a later Player call would create a fresh player.
            _players.Clear();
            _materials.Clear();
            _statusControllers.Clear();
            _controllers.Clear();
            // The back end's services are disposed and exited only after every controller that may
            // use them.
            AppStart.Dispose();
            AppStart.Exit();
        }
        #endregion

        #region Preview
        private void RegisterPreview(Dictionary<string, Func<object, object>> routes)
        {
            // Creates the port's player if needed and returns the port's name, which is the player
            // id that the string-keyed paths take.
            routes["Preview.Create"] = d => { Player((EPort)d); return ((EPort)d).ToString(); };
            routes["Preview.OpenMovie"] = d => { var e = (PreviewOpenMovieRequestEntity)d; return Player(e.PlayerId).OpenMovie(e.WndHanle, e.ViewSize, e.FullScreenBound, e.Profile); };
            routes["Preview.AddPreviewEvent"] = d => { var e = (AddPreviewEvent)d; Player(e.PlayerId).AddPreviewEvent(e.Source, e.StatusChange, e.ProgressChanged, e.CommandCompleted); return null; };
            routes["Preview.RemovePreviewEvent"] = d => { var e = (RemovePreviewEvent)d; Player(e.PlayerId).RemovePreviewEvent(e.Source); return null; };
            routes["Preview.ClearProject"] = d => { var e = (ClearProjectEntity)d; return Player(e.PlayerId).ClearProject(e.AudioTrack, e.AttachTrackCount, e.Halign, e.Valign, e.Replay); };
            routes["Preview.PrePlay"] = d => { var e = (PrePlayEntity)d; return Player(e.PlayerId).PrePlay(e.Width, e.Height, e.Position, e.AutoPlay); };
            routes["Preview.PreReset"] = d => Player(((PreResetRequestEntity)d).PlayerId).PreReset();
            // Paths such as this one take the bare player id string, while others take a request
            // entity that carries PlayerId.
            routes["Preview.Play"] = d => { Player((string)d).Play(); return null; };
            routes["Preview.Pause"] = d => { var e = (PauseRequestEntity)d; return Player(e.PlayerId).Pause(e.NotifyStatus, e.ExecFinish); };
            // Always acts on the main player, whatever argument is passed.
            routes["Preview.PauseMainPreview"] = d => Player(MainPreviewPort).Pause();
            // Accepts either a StopRequestEntity, whose ExecFinish is passed on, or a bare player
            // id string.
            routes["Preview.Stop"] = d => d is StopRequestEntity e ? Player(e.PlayerId).Stop(e.ExecFinish) : Player((string)d).Stop();
            routes["Preview.Seek"] = d =>
            {
                var e = (PreviewSeekRequestEntity)d;
                // The seek request's fields are copied into a SeekModel, and the path returns null
                // instead of the player's result.
                Player(e.PlayerId).Seek(new SeekModel { Frame = e.Frame, Source = e.Source, ForcRefresh = e.ForcRefresh, Complete = e.Complete });
                return null;
            };
            routes["Preview.DragStart"] = d => { Player((string)d).DragStart(); return null; };
            routes["Preview.DragStartMainPreview"] = d => { Player(MainPreviewPort).DragStart(); return null; };
            routes["Preview.UpFrame"] = d => { var e = (UpFrameRequestEntity)d; return Player(e.PlayerId).UpFrame(e.ExecFinish); };
            routes["Preview.NextFrame"] = d => { var e = (NextFrameRequestEntity)d; return Player(e.PlayerId).NextFrame(e.ExecFinish); };
            routes["Preview.SetVolume"] = d => { var e = (PreviewVolumeRequestEntity)d; return Player(e.PlayerId).SetVolume(e.Volume); };
            routes["Preview.SetAspectRatio"] = d => { var e = (SetAspectRatioEntity)d; return Player(e.PlayerId).SetAspectRatio(e.Width, e.Height, (int)e.RatioX, (int)e.RatioY); };
            routes["Preview.ResizeWin"] = d => { var e = (PreviewResizeRequestEntity)d; return Player(e.PlayerId).ResizeWin(e.Width, e.Height, e.ForcRefresh); };
            routes["Preview.SendFullScreenBound"] = d => { var e = (FullScreenBoundEntity)d; return Player(e.PlayerId).SendFullScreenBound(e.Width, e.Height); };
            routes["Preview.SwitchFullScreen"] = d =>
            {
                var e = (PreviewFullScreenRequestEntity)d;
                var switched = Player(e.PlayerId).SwitchFullScreen(e.WndHanle, e.Width, e.Height, e.Frame);
                // Code is Sucess or Fail according to the switch, and Data repeats the same bool.
                return new ResponseEntity { Code = (int)(switched ? ResponseCode.Sucess : ResponseCode.Fail), Data = switched };
            };
            routes["Preview.Screenshot"] = d => { var e = (ProducersScreenshotEntity)d; return Player(e.PlayerId).Screenshot(e.Info); };
            routes["Preview.TakePalyerViewImage"] = d => { var e = (PreviewScreenshotEntity)d; return Player(e.PlayerId).TakePalyerViewImage(e.Info); };
            routes["Preview.GetTotalFrame"] = d => Player((string)d).GetTotalFrame();
            routes["Preview.UpdateTotalFrame"] = d => { var e = (PreviewUpdateTotalFrameEntity)d; Player(e.PlayerId).UpdateTotalFrame(e.SeekFrame); return null; };
            routes["Preview.GetCurrentFrameIndex"] = d => Player((string)d).GetCurrentFrame();
            routes["Preview.GetCppCurrentFrame"] = d => Player((string)d).GetCppCurrentFrame();
            // Returns the player's Status value as is.
            routes["Preview.PlayerStatus"] = d => Player((string)d).Status;
            routes["Preview.IsCommandComplete"] = d => Player((string)d).IsCommandComplete();
            routes["Preview.PreviewMaterial"] = d => { var e = (PreviewMaterialEntity)d; Player(e.PlayerId).PreviewMaterial(e.Material); return null; };
        }

        /// <summary>
        /// The player of a port, created on first use; its id is the port's name, and the names of
        /// one port reach one player.
        /// </summary>
        private PreviewController Player(EPort ePort)
        {
            // Example: EPort.Player1 gives the key "Player1", which is also the id returned by
            // Preview.Create for that port.
            var playerId = ePort.ToString();
            lock (_players)
            {
                // The lookup and the insert run under one lock, so two threads asking for a new
                // port create only one player.
                if (!_players.TryGetValue(playerId, out var player))
                {
                    player = new PreviewController(ePort);
                    _players[playerId] = player;
                }
                return player;
            }
        }

        private PreviewController Player(string playerId)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name. A
            // numeric string also parses, and it reaches the same player, because the key is
            // rebuilt with ToString.
            return Player((EPort)Enum.Parse(typeof(EPort), playerId));
        }

        /// <summary>
        /// The frame the main player shows, where the edits of the timeline apply.
        /// </summary>
        private int CurrentFrame => Player(MainPreviewPort).GetCurrentFrame();
        #endregion

        #region Project
        private void RegisterProject(Dictionary<string, Func<object, object>> routes)
        {
            // The handler is replaced rather than combined with the previous one.
            routes["PTProject.ProfessionalTrackEvent"] = d => { _trackEvent = ((RegisterProfessionalTrackEventEntity)d).OnTrackEvent; return null; };
            routes["PTProject.SetTemplateTrackEvent"] = d => { _templateEvent = ((RegisterProfessionalTrackEventEntity)d).OnTrackEvent; return null; };
            routes["PTProject.CreateProject"] = d =>
            {
                // False from the file controller skips the whole reset below and is returned to
                // the caller.
                var created = ProjectFile.CreateProject((AspectRatioModel)d);
                if (created)
                {
                    // As after an open, the media library starts from the new project's materials and
                    // the project is restored, into an emptied engine: the restore's events empty the
                    // timeline and bring its tracks, the ratio, an empty property panel and the seek.
                    _media?.RestExtMaterial(ProjectMaterials);
                    Player(MainPreviewPort).ClearProject(true);
                    // UndoRedo is the template editor's stack while that editor is open, so it is
                    // that stack that gets emptied here.
                    UndoRedo.Clear();
                    // Restores whatever project the project manager holds as current after
                    // CreateProject.
                    RestoreProject.RestoreProject(Application.Current.GetService<IProjectManager>().CurrentProject);
                }
                return created;
            };
            // Returns a Task of ResponseEntity that the caller must await; the route itself never
            // blocks on the load.
            routes["PTProject.OpenProject"] = d => OpenProject((OpenProjectEntity)d);
            routes["PTProject.IsNewProject"] = d => ProjectFile.IsNewProject();
            routes["PTProject.ProjectChanged"] = d => ProjectFile.ProjectChanged();
            routes["PTProject.GetProjectInfo"] = d => ProjectFile.GetProjectInfo();
            routes["PTProject.GetClipContentById"] = d => ProjectFile.GetClipContent((string)d);
            // The save paths write LibraryMaterials, so materials imported since the open are
            // saved with the project.
            routes["PTProject.SaveProject"] = d => ProjectFile.SaveProject((string)d, LibraryMaterials);
            routes["PTProject.SaveAsProject"] = d => ProjectFile.SaveAsProject((string)d, LibraryMaterials);
            routes["PTProject.AutoSaveProject"] = d => ProjectFile.AutoSaveProject(LibraryMaterials);
            routes["Project.DeleteProjectFile"] = d => { ProjectFile.DeleteProjectFile(); return null; };
            // Project paths without the PT prefix go to the simple-track file controller and write
            // the project's own materials.
            routes["Project.AutoSaveProject"] = d => SimpleProjectFile.AutoSaveProject(ProjectMaterials);
            routes["Project.CreateProject"] = d => SimpleProjectFile.CreateProject((AspectRatioModel)d);
            // Both aspect-ratio edits go through Run, so both land on the undo stack; the
            // simple-track one gets no event handler.
            routes["Project.SetAspectRatio"] = d => Run(STAspectRatioOper.SetAspectRatio((AspectRatioModel)d, null));
            routes["PTProject.SetAspectRatio"] = d => Run(PTAspectRatioOper.SetAspectRatio((AspectRatioModel)d, TrackEvent));
            // A new AspectRatioLogic is created and disposed for each call.
            routes["PTProject.GetAspectRatio"] = d => { using (var logic = new ProjectService.ProfessionalTrack.Logic.AspectRatio.AspectRatioLogic()) { return logic.CurrentAspectRatio(); } };
            routes["ProjectManage.CheckTemplateProject"] = d => ProjectManage.CheckTemplateProject((string)d);
            routes["RecentProject.LoadRecentProject"] = d => RecentProject.GetRecentlyData();

            routes["PTProject.EnterTemplateModel"] = d =>
            {
                Template.EnterTemplateModel();
                // Each entry makes a new, empty stack on the template player's port; by
                // URControl's rule, a timeout of -1 waits for the engine's answer without limit.
                // The stack is set only after EnterTemplateModel returns, so if that call throws,
                // edits stay on the main stack.
                _templateUndoRedo = new URControl(Application.Current.GetService<Communication.ITF.IPCContainer>(), EPort.TemplateService, -1);
                return null;
            };
            // Clearing both fields sends edits and events back to the main window's stack and
            // handler. The template's undo history is dropped with the stack.
            routes["PTProject.ExitTemplateModel"] = d => { Template.ExitTemplateModel(); _templateEvent = null; _templateUndoRedo = null; return null; };
            routes["PTProject.OpenTemplate"] = d => Template.OpenTemplate((string)d);
            routes["PTProject.SaveAsTemplate"] = d => Template.SaveAsTemplate((string)d);
            routes["PTProject.LoadTemplateMaterialCategory"] = d => { Template.LoadTemplateMaterialCategory((MaterialCategoryType)d); return null; };
            routes["PTProject.LoadTemplateMaterialCategoryItems"] = d => { var e = (LoadCategoryItemsEntity)d; Template.LoadTemplateMaterialCategoryItems(e.Type, e.CategoryName); return null; };
            routes["PTProject.LoadTemplateMediaTextSegments"] = d => Template.LoadTemplateMediaTextSegments();
            // Run returns true when the factory gave a command and false when it gave null.
            routes["PTProject.ReplaceTemplateMedia"] = d => { var e = (ReplaceTemplateMediaEntity)d; return Run(Template.ReplaceTemplateMedia(e.Id, e.Material, e.TrimLeft, e.TrimRight)); };
            routes["PTProject.TrimTemplateMedia"] = d => { var e = (TrimTemplateMediaEntity)d; return Run(Template.TrimTemplateMedia(e.ClipId, e.TrackId, e.InVal, e.Duration)); };
        }

        /// <summary>
        /// Opens a project file and restores it on the timeline; the task answers when it is loaded.
        /// </summary>
        private Task<ResponseEntity> OpenProject(OpenProjectEntity entity)
        {
            // Read before Task.Run, so the controller is created, if needed, on the calling
            // thread, and the task works on that single instance.
            var restore = RestoreProject;
            return Task.Run(async () =>
            {
                // A null project from the restore controller means the open failed, and the file
                // name is reported in Msg.
                var project = await restore.OpenProject(entity.FileName, entity.IsAutoSave);
                if (project == null)
                {
                    return new ResponseEntity { Code = (int)ResponseCode.Fail, Msg = "Open project failed: " + entity.FileName };
                }
                // The order is fixed: make the project current, empty the engine, empty the undo
                // stack, restore the timeline, then hand the project's materials to the media
                // library.
                restore.SetCurrentProject(project.Id);
                // The restore adds the project's tracks and clips, so the engine is emptied first.
                Player(MainPreviewPort).ClearProject(true);
                UndoRedo.Clear();
                restore.RestoreProject(project);
                _media?.RestExtMaterial(project.MaterialModelList);
                // On success, Data carries the opened project's id.
                return new ResponseEntity { Code = (int)ProjectReponseCodeType.Success, Data = project.Id };
            });
        }

        /// <summary>
        /// The materials of the current project, which the media library restores and the older
        /// editor's auto-save writes.
        /// </summary>
        private List<Models.MaterialModel> ProjectMaterials => Application.Current.GetService<IProjectManager>()?.CurrentProject?.MaterialModelList;

        /// <summary>
        /// The materials of the media library (restored with the project or imported since), which
        /// the save paths write with the project; the project's own until the library has registered.
        /// </summary>
        private List<Models.MaterialModel> LibraryMaterials => _media?.GetAllMediaExtMaterial() ?? ProjectMaterials;
        #endregion

        #region Edit
        private void RegisterEdit(Dictionary<string, Func<object, object>> routes)
        {
            // Undo and redo act on the template stack while the editor is open, and on the main
            // stack otherwise.
            routes["PTProject.Undo"] = d => { UndoRedo.Undo(); return null; };
            routes["PTProject.Redo"] = d => { UndoRedo.Redo(); return null; };
            routes["PTProject.CanUndo"] = d => UndoRedo.CanUndo;
            routes["PTProject.CanRedo"] = d => UndoRedo.CanRedo;

            // Each edit path builds a command with a factory, passes TrackEvent for the events it
            // raises, and returns Run's bool.
            routes["PTProject.AddMediaTrack"] = d => Run(TrackOper.AddMediaTrack(TrackEvent));
            routes["PTProject.AddAudioTrack"] = d => Run(TrackOper.AddAudioTrack(TrackEvent));
            // The argument is the array of track ids to check.
            routes["PTProject.DeleteEmptyTrack"] = d => Run(TrackOper.DeleteEmptyTrack((string[])d, TrackEvent));
            routes["PTProject.DeleteSelectedTrack"] = d => Run(TrackOper.DeleteSelectedTrack((string)d, TrackEvent));
            // CurrentFrame is read from the main player when the request arrives, so the command
            // applies at the frame shown at that moment.
            routes["PTProject.LockTrack"] = d => { var e = (LockTrackEntity)d; return Run(TrackOper.LockTrack(CurrentFrame, e.TrackId, e.IsLocked, TrackEvent)); };
            // A TrackLogic is created and disposed for each query; the two maximum counts below
            // are static and need no instance.
            routes["PTProject.CanDeleteEmptyTrack"] = d => { using (var logic = new ProjectService.ProfessionalTrack.Logic.Track.TrackLogic()) return logic.CanDeleteEmptyTrack(); };
            routes["PTProject.GetAudioTrackMaxCount"] = d => ProjectService.ProfessionalTrack.Logic.Track.TrackLogic.GetAudioTrackMaxCount();
            routes["PTProject.GetMaterialTrackMaxCount"] = d => ProjectService.ProfessionalTrack.Logic.Track.TrackLogic.GetMaterialTrackMaxCount();
            routes["PTProject.GetSliceRelational"] = d => Unitity.GetSliceRelational();
            // The flag is stored on the shared SystemTempConfig instance and read back by
            // GetSliceRelational.
            routes["PTProject.SetSliceRelational"] = d => { SingletonBase<SystemTempConfig>.Instance.SetSliceRelational((bool)d); return null; };

            routes["PTProject.MaterialAddFromMaterial"] = d => Run(Unitity.MaterialAddFromMaterial((MaterialsAddEntity)d, TrackEvent));
            // The command is always built, but it is handed to Run only when it has something to
            // do; otherwise Run receives null and the path returns false with nothing pushed.
            routes["PTProject.CopyPaste"] = d => { var paste = new CopyPasteCommand(CurrentFrame, (List<CopyPasteContent>)d, TrackEvent); return Run(paste.HasCommand ? paste : null); };
            routes["PTProject.BatchDelete"] = d => Run(Unitity.BatchDelete((List<DeleteClipEntity>)d, CurrentFrame, TrackEvent));
            routes["PTProject.BatchSplit"] = d => Run(Unitity.BatchSplit((BatchSplitClipEntity)d, TrackEvent));
            routes["PTProject.CanShowSplit"] = d => Unitity.CanShowSplit((int)d);
            routes["PTProject.CanSpeed"] = d => { var e = (CanSpeedEntity)d; return Unitity.CanSpeed(e.ID, e.TrackId, e.Speed); };
            // The timeline (TrackCommandService) reads Code 0 as "the clip may leave the main track"
            // and shows the Msg of any other code.
            routes["PTProject.CheckMainTrackCanMoveToAttachTrack"] = d =>
            {
                var e = (ClipMoveEntity)d;
                // Only Code is set here; Msg is left at its default.
                return new ResponseEntity { Code = Unitity.CheckMainTrackCanMoveToAttachTrack(e.ID, e.Time, e.DesTrackId) ? 0 : 1 };
            };

            routes["PTProject.MoveMainTrackMedia"] = d => { var e = (ClipMoveEntity)d; return Run(MainTrackOper.MoveMedia(e.ID, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.TrimMainTrackMedia"] = d => { var e = (ClipTrimEntity)d; return Run(MainTrackOper.TrimMainTrackMedia(e.ID, e.TrimLeft, e.TrimRight, TrackEvent)); };
            routes["PTProject.MediaMove"] = d => { var e = (ClipMoveEntity)d; return Run(MedisOper.MediaMove(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.MediaTrim"] = d => { var e = (ClipTrimEntity)d; return Run(MedisOper.MediaTrim(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };
            routes["PTProject.MediaCropEdit"] = d => Run(MedisOper.MedisCropEdit((CropEditEntity)d, CurrentFrame, TrackEvent));
            routes["PTProject.SetMediaMute"] = d => { var e = (ClipMuteEntity)d; return Run(MedisOper.SetMediaMute(e.ID, e.TrackId, e.Mute, TrackEvent)); };
            routes["PTProject.SetMediaSpeed"] = d =>
            {
                var e = (ClipSpeedEditEntity)d;
                // A clip on the track whose id equals LogicBase.MainTrackId is handled by
                // MainTrackOper, and a clip on any other track by MedisOper; the reverse paths
                // below split in the same way.
                return Run(e.TrackId == LogicBase.MainTrackId ? MainTrackOper.SetMediaSpeed(e.ID, e.TrackId, e.Speed, TrackEvent) : MedisOper.SetMediaSpeed(e.ID, e.TrackId, e.Speed, TrackEvent));
            };
            routes["PTProject.SetMediaReverse"] = d =>
            {
                var e = (ClipReverseEditEntity)d;
                return Run(e.TrackId == LogicBase.MainTrackId ? MainTrackOper.SetMediaReverse(e.ID, e.TrackId, TrackEvent) : MedisOper.SetMediaReverse(e.ID, e.TrackId, TrackEvent));
            };
            routes["PTProject.SetMediaSpeedReverse"] = d =>
            {
                var e = (ClipSpeedReverseEditEntity)d;
                return Run(e.TrackId == LogicBase.MainTrackId ? MainTrackOper.SetMediaSpeedReverse(e.ID, e.TrackId, e.Speed, e.Reverse, TrackEvent) : MedisOper.SetMediaSpeedReverse(e.ID, e.TrackId, e.Speed, e.Reverse, TrackEvent));
            };
            routes["PTProject.SetMedisLocationScale"] = d => { var e = (MedisLocationScaleEntity)d; return Run(MedisOper.SetMedisLocationScale(e.ClipContent, e.SrcPropertiesModel, e.ChangePropertiesModel, TrackEvent, CurrentFrame)); };
            routes["PTProject.SetClipAudioProperties"] = d => { var e = (ClipAudioEditEntity)d; return Run(MedisOper.SetClipAudioProperties(e.ClipContent, e.SrcPropertiesModel, e.ChangePropertiesModel, TrackEvent)); };
            routes["PTProject.SetMainMediaPicBscEffect"] = d =>
            {
                var e = (MedisBscEffectEntity)d;
                // Uses the simple-track media operation, which takes neither an event handler nor
                // the current frame.
                return Run(STMedisOper.SetMediaPicBscEffect(e.ClipContent, e.SrcPropertiesModel, e.ChangePropertiesModel));
            };
            routes["PTProject.AudioMove"] = d => { var e = (ClipMoveEntity)d; return Run(AudioOper.AudioMove(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.AudioTrim"] = d => { var e = (ClipTrimEntity)d; return Run(AudioOper.AudioTrim(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };
            routes["PTProject.AudioEdit"] = d =>
            {
                // The property panel sends a sound effect's clip audio here in the clip-audio form.
                if (d is ClipAudioEditEntity clipAudio)
                {
                    return Run(AudioOper.AudioEdit(clipAudio.ClipContent, clipAudio.SrcPropertiesModel, clipAudio.ChangePropertiesModel, TrackEvent));
                }
                var e = (AudioEditEntity)d;
                // In the older form, the clip is looked up again by id from the project. The as
                // cast yields null when the clip is not an AddClipContent, and that null is passed
                // on to AudioEdit.
                return Run(AudioOper.AudioEdit(ProjectFile.GetClipContent(e.ClipContent.ID) as AddClipContent, e.SrcEditProperties, e.DesEditProperties, TrackEvent));
            };
            routes["PTProject.SetAudioSpeed"] = d => { var e = (ClipSpeedEditEntity)d; return Run(AudioOper.SetAudioSpeed(e.ID, e.TrackId, e.Speed, TrackEvent)); };
            routes["PTProject.SetAudioReverse"] = d => { var e = (ClipReverseEditEntity)d; return Run(AudioOper.SetAudioReverse(e.ID, e.TrackId, TrackEvent)); };

            // Text edits raise their events through EditEvent, so they reach the template editor
            // while it is open; the other text paths use the main handler.
            routes["PTProject.TextEdit"] = d => { var e = (TextEditEntity)d; return Run(TextOper.TextEdit(e.ClipContent, e.SrcEditProperties, e.DesEditProperties, EditEvent, CurrentFrame)); };
            routes["PTProject.ResetText"] = d => { var e = (TextEditEntity)d; return Run(TextOper.ResetText(CurrentFrame, e.ClipContent, e.SrcEditProperties, e.DesEditProperties, TrackEvent)); };
            routes["PTProject.TextMove"] = d => { var e = (ClipMoveEntity)d; return Run(TextOper.TextMove(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.MainTrackTextMove"] = d => { var e = (ClipMoveEntity)d; return Run(TextOper.MainTrackTextMove(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.TextTrim"] = d => { var e = (ClipTrimEntity)d; return Run(TextOper.TextTrim(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };
            // Shares the handler object stored for TrimMainTrackMedia above. That line must
            // therefore run first, or the indexer read throws KeyNotFoundException.
            routes["PTProject.MainTrackTextTrim"] = routes["PTProject.TrimMainTrackMedia"];
            routes["PTProject.SetTextLocationScale"] = d => { var e = (MedisLocationScaleEntity)d; return Run(TextOper.SetTextLocationScale(e.ClipContent, e.SrcPropertiesModel, e.ChangePropertiesModel, TrackEvent, CurrentFrame)); };

            routes["PTProject.AnimationMove"] = d => { var e = (ClipMoveEntity)d; return Run(AnimationOper.AnimationMove(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.AnimationTrim"] = d => { var e = (ClipTrimEntity)d; return Run(AnimationOper.AnimationTrim(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };
            routes["PTProject.SetAnimationLocationScale"] = d => { var e = (MedisLocationScaleEntity)d; return Run(AnimationOper.SetAnimationLocationScale(e.ClipContent, e.SrcPropertiesModel, e.ChangePropertiesModel, TrackEvent, CurrentFrame)); };

            routes["PTProject.MoveTrackEffect"] = d => { var e = (ClipMoveEntity)d; return Run(EffectOper.MoveTrackEffect(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.TrimTrackEffect"] = d => { var e = (ClipTrimEntity)d; return Run(EffectOper.TrimTrackEffect(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };
            routes["PTProject.EffectApplyToSelected"] = d =>
            {
                var e = (EffectApplyToSelectedEntity)d;
                // The effect request is repackaged as a filter request, so effects and filters are
                // applied by the same factory method.
                return Run(EffectCommandFactory.BuildEffectApplyToSelectedCmd(new FilterApplyToSelectedEntity { ClipIds = e.ClipIds, Material = e.Material }, TrackEvent));
            };
            routes["PTProject.MoveTrackFilter"] = d => { var e = (ClipMoveEntity)d; return Run(FilterOper.MoveTrackFilter(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.TrimTrackFilter"] = d => { var e = (ClipTrimEntity)d; return Run(FilterOper.TrimTrackFilter(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };
            routes["PTProject.FilterApplyToAll"] = d => Run(EffectCommandFactory.BuildEffectApplyToAllCmd((FilterApplyToAllEntity)d, TrackEvent));
            routes["PTProject.FilterApplyToSelected"] = d => Run(EffectCommandFactory.BuildEffectApplyToSelectedCmd((FilterApplyToSelectedEntity)d, TrackEvent));
            routes["PTProject.MoveTrackMotion"] = d => { var e = (ClipMoveEntity)d; return Run(MotionOper.MoveTrackMotion(e.ID, e.TrackId, e.Time, e.DesTrackId, TrackEvent)); };
            routes["PTProject.TrimTrackMotion"] = d => { var e = (ClipTrimEntity)d; return Run(MotionOper.TrimTrackMotion(e.ID, e.TrackId, e.TrimLeft, e.TrimRight, TrackEvent)); };

            routes["PTProject.TransitionEdit"] = d => { var e = (TransitionEditEntity)d; return Run(TransOper.TransitionEdit(e.ClipContent, e.SrcEditProperties, e.DestEditProperties, TrackEvent)); };
            routes["PTProject.TransitionMove"] = d => Run(TransOper.TransitionMove((MoveTransitionEntity)d, TrackEvent));
            routes["PTProject.TransitionApplyToAll"] = d => Run(TransitionCommandFactory.BuildTransitionApplyToAllCmd((TransitionApplyToAllEntity)d, TrackEvent));
            routes["PTProject.TransitionApplyToSelected"] = d => Run(TransitionCommandFactory.BuildTransitionApplyToSelectedCmd((TransitionApplyToSelectedEntity)d, TrackEvent));

            routes["PTProject.SetVideoBasicProperties"] = d => { var e = (EditVideoBasicPropertiesEntity)d; return Run(VideoCommandFactory.BuildEditVideoBasicPropertiesCmd(CurrentFrame, e.ClipContent, e.SrcProperties, e.DestProperties, TrackEvent)); };
            routes["PTProject.SetVideoColorProperties"] = d => { var e = (EditVideoColorPropertiesEntity)d; return Run(VideoCommandFactory.BuildEditVideoColorPropertiesCmd(CurrentFrame, e.ClipContent, e.SrcProperties, e.DestProperties, TrackEvent)); };
            routes["PTProject.SetMainImageBasicProperties"] = d => { var e = (EditImageBasicPropertiesEntity)d; return Run(ImageCommandFactory.BuildEditMainTrackImageBasicPropertiesCmd(CurrentFrame, e.ClipContent, e.SrcProperties, e.DestProperties, TrackEvent)); };
            routes["PTProject.SetAttachImageBasicProperties"] = d => { var e = (EditImageBasicPropertiesEntity)d; return Run(ImageCommandFactory.BuildEditAttachTrackImageBasicPropertiesCmd(CurrentFrame, e.ClipContent, e.SrcProperties, e.DestProperties, TrackEvent)); };
            routes["PTProject.SetImageColorProperties"] = d => { var e = (EditImageColorPropertiesEntity)d; return Run(ImageCommandFactory.BuildEditImageColorPropertiesCmd(CurrentFrame, e.ClipContent, e.SrcProperties, e.DestProperties, TrackEvent)); };
            routes["PTProject.SetCustomAnimationKeyFrame"] = d => { var e = (EditCustomAnimationKeyFrameEntity)d; return Run(CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(CurrentFrame, e.ClipContent, e.SrcProperties, e.DestProperties, TrackEvent)); };

            // Pushes the changed property values to the property-edit controller without creating
            // an undoable command.
            routes["PTProject.UpdatePropertyEdit"] = d => { PropertyEdit.UpdatePropertyEdit((List<NotifyPropertyEditEntity>)d); return null; };
            // The preview-edit events are not waited for: the windows handle them on the UI thread,
            // from which these paths are called, so a wait here would never end.
            routes["PTProject.SwitchPreviewEditView"] = d => { PreviewEditController.SwitchPreviewEditView((bool)d, TrackEvent); return true; };
            routes["PTProject.UpdatePreviewEdit"] = d =>
            {
                var e = (PtUpdatePreviewEditEntity)d;
                // Uses EditEvent, so in the template editor the update goes to the template's
                // handler.
                PreviewEditController.UpdatePreviewEdit(e.CurrentFrameIndex, EditEvent, e.SingleSelectedId, e.Screenshot);
                return null;
            };
            routes["PTProject.UpdateSwitchPreviewEditView"] = d =>
            {
                var e = (PtUpdatePreviewEditEntity)d;
                // The constant true and the request's ShowEditView are passed on together with the
                // frame and the selected id.
                PreviewEditController.UpdateSwitchPreviewEditView(e.CurrentFrameIndex, TrackEvent, e.SingleSelectedId, e.Screenshot, true, e.ShowEditView);
                return null;
            };
            // These three paths only forward a notification to the main window's handler; no
            // engine command or undo entry is made.
            routes["PTProject.ClearPropertyEditCacheEditPreview"] = d => Raise(ProfessionalTrackEventType.EditUpdate, null);
            routes["PTProject.ShadowControlBringToFront"] = d => Raise(ProfessionalTrackEventType.PlayMainShadow, (bool)d);
            routes["PTProject.TakePlayViewScreenshot"] = d => Raise(ProfessionalTrackEventType.PlayScreenShot, null);
        }

        /// <summary>
        /// Runs an edit through the undo stack, so that it reaches the engine and can be undone;
        /// a factory's null (nothing to do) is skipped.
        /// </summary>
        private object Run(IExecuteCommand command)
        {
            if (command != null)
            {
                // Execute on the stack runs the command, sends its engine command and waits for
                // the answer before pushing it, so this call blocks for that round trip.
                UndoRedo.Execute(command);
            }
            // The bool is boxed into the route's object result.
            return command != null;
        }

        /// <summary>
        /// Sends a back-end event to the main window's handler.
        /// </summary>
        private object Raise(ProfessionalTrackEventType eventType, object eventData)
        {
            // The handler's task is not awaited. Raise goes to _trackEvent directly, so no player
            // seek is made first.
            _trackEvent?.Invoke(new ProfessionalTrackEventEntity { EventType = eventType, EventData = eventData });
            return null;
        }

        /// <summary>
        /// The main window's handler of the back-end events. The seek a command asks of the preview
        /// (SeekTime, SetTotalTimeAndSeek) is made on the main player first, which reads the new
        /// length and reports the frame, with the command's tag, to the player and the timeline.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> TrackEvent => e =>
        {
            // Only an event whose data is a PreviewSeekEntity moves the player first; every other
            // event is forwarded unchanged.
            if (e.EventData is ProjectService.ProfessionalTrack.Logic.Media.PreviewSeekEntity seek)
            {
                // The main player takes the new length and seek before the window's handler runs,
                // so the handler sees the updated frame.
                Player(MainPreviewPort).UpdateTotalFrame(seek.SeekTime, seek.Tag);
            }
            // With no handler registered, a completed task is returned so callers can await it.
            return _trackEvent?.Invoke(e) ?? Task.CompletedTask;
        };

        /// <summary>
        /// The template editor's handler while it is open, else the main window's: text and preview
        /// edits are made in both. In the editor the seek a command asks of the preview is made on
        /// the template's player first, as TrackEvent makes it on the main player.
        /// </summary>
        private Func<ProfessionalTrackEventEntity, Task> EditEvent => e =>
        {
            // The template player is moved only while a template handler is registered.
            if (_templateEvent != null && e.EventData is ProjectService.ProfessionalTrack.Logic.Media.PreviewSeekEntity seek)
            {
                Player(EPort.TemplateService).UpdateTotalFrame(seek.SeekTime, seek.Tag);
            }
            // The template handler takes precedence; when neither handler is set, a completed task
            // is returned.
            return (_templateEvent ?? _trackEvent)?.Invoke(e) ?? Task.CompletedTask;
        };

        /// <summary>
        /// The template editor's undo stack while it is open, so that its edits reach its player and
        /// leave the main project's stack alone; else the main window's.
        /// </summary>
        private IURControl UndoRedo => _templateUndoRedo ?? Application.Current.GetService<IURControl>();
        #endregion

        #region Material, ModulesStatus, Register, Update, Export
        private void RegisterServices(Dictionary<string, Func<object, object>> routes)
        {
            // Builds one controller for each material category, all sharing the same event
            // handler, and returns the media controller's result for the current project's
            // materials.
            routes["Material.SetMaterialEvent"] = d =>
            {
                var materialEvent = ((SetMaterialEventEntity)d).MaterialEvent;
                _media = new MediaController(materialEvent);
                // Eight controllers are appended, with the media controller first; a repeated call
                // appends another eight.
                _materials.AddRange(new MaterialController[] { _media, new AudioController(materialEvent), new TextController(materialEvent), new AnimationController(materialEvent),
                    new FilterController(materialEvent), new EffectController(materialEvent), new MotionController(materialEvent), new TransitionController(materialEvent) });
                return _media.RestExtMaterial(ProjectMaterials);
            };
            // Throws NullReferenceException while _media is null, that is, before
            // Material.SetMaterialEvent.
            routes["Material.ImportMaterial"] = d => _media.ImportMaterial((Models.MaterialModel)d);
            routes["Material.DeleteMaterial"] = d => _media.DeleteMaterial((List<Models.MaterialModel>)d);
            routes["Material.SaveMaterial"] = d => { _media.SaveMaterial(null); return null; };
            // The new bubble-text controller is both kept for disposal and returned to the caller.
            routes["Material.SetBubbleTextMaterialEvent"] = d => Add(_materials, new BubbleTextController(((SetMaterialEventEntity)d).MaterialEvent));
            // Returns null when no controller has the requested category type.
            routes["Material.LoadCategory"] = d => MaterialOf(m => m.CategoryType == ((LoadCategoryEntity)d).Type)?.LoadCategory();
            routes["Material.LoadCategoryItems"] = d =>
            {
                var e = (LoadCategoryItemsEntity)d;
                // The media controller lists its items with the sort, the others by category only:
                // each overrides one of the two forms and leaves the other empty.
                var controller = MaterialOf(m => m.CategoryType == e.Type);
                // Both overloads are called, and each controller acts only in the one it
                // overrides.
                controller?.LoadCategoryItems(e.CategoryName);
                controller?.LoadCategoryItems(e.CategoryName, e.SortField, e.SortWay);
                return null;
            };
            routes["Material.SetDownLoadProgressUp"] = d =>
            {
                var e = (DownLoadProgressUpdateSetingEntity)d;
                // Download paths match controllers by ResourceType, whereas category paths match
                // by CategoryType.
                MaterialOf(m => m.ResourceType == e.Type)?.SetDownLoadProgressUpdate(e.DownLoadProgressUpdate);
                return null;
            };
            // Returns the controller's download task, or null when no controller has that resource
            // type.
            routes["Material.Download"] = d => { var e = (MaterialDownloadEntity)d; return MaterialOf(m => m.ResourceType == e.Type)?.MultipleDownloadAsync(e.DnldItems); };
            routes["Material.DownloadLostOnlineResources"] = d =>
            {
                var e = (LostOnlineMaterialDownloadEntity)d;
                // A new controller is made for each call and kept until Exit.
                var controller = (LostOnlineMaterialController)Add(_controllers, new LostOnlineMaterialController());
                // The check window closes when the whole queue is done; a cancelled queue (the window
                // closed) is not.
                return controller.Download(e.LostOnlineMaterials, e.DownloadEventHandle, null, e.Token)
                    .ContinueWith(t => e.DownloadQueueCompletionHandle?.Invoke(), e.Token);
            };

            // The exact string "Edit" selects an edit status controller, and any other value
            // selects a preview one; the new controller is returned.
            routes["ModulesStatus.AddStatusEvent"] = d =>
            {
                var e = (AddStatusEventEntity)d;
                return Add(_statusControllers, e.Modules == "Edit" ? (IDisposable)new EditStatusController(e.ModulesEvent) : new PreviewStatusController(e.ModulesEvent));
            };
            routes["ModulesStatus.RemoveStatusEvent"] = d =>
            {
                // Picks the most recently added controller of the requested kind. When there is
                // none, the null skips Dispose, and Remove finds nothing to remove.
                var controller = (IDisposable)(((RemoveStatusEventEntity)d).Modules == "Edit" ? _statusControllers.OfType<EditStatusController>().LastOrDefault() : (object)_statusControllers.OfType<PreviewStatusController>().LastOrDefault());
                controller?.Dispose();
                _statusControllers.Remove(controller);
                return null;
            };

            routes["Register.IsRegister"] = d => RegisterService.IsRegister();
            routes["Register.OnlineRegister"] = d => { RegisterService.OnlineRegister((Permission.OnlineRegisterRequestEntity)d); return null; };

            // The update controller is created lazily on first use, with the logger taken from the
            // services.
            routes["Update.Register"] = d => { UpdateService.Register((UpdateRequestEntity)d); return null; };
            routes["Update.Ungister"] = d => { UpdateService.Ungister(); return null; };
            // The argument must be a Version.
            routes["Update.CheckUpdate"] = d => UpdateService.CheckUpdate((Version)d);
            routes["Update.StartDownload"] = d => { UpdateService.StartDownload(); return null; };
            routes["Update.CancelDownload"] = d => { UpdateService.CancelDownload(); return null; };
            routes["Update.ClearUp"] = d => { UpdateService.ClearUp(); return null; };

            routes["Export.StartConsumer"] = d => Export.StartConsumer((EPort)d);
            routes["Export.StopConsumer"] = d => Export.StopConsumer((EPort)d);
            routes["Export.LoadExportConfig"] = d => Export.LoadExportConfig((AspectRatioModel)d);
            // Each request is a dictionary keyed by name; a missing key throws
            // KeyNotFoundException.
            routes["Export.CalcExportSize"] = d => { var e = (Dictionary<string, object>)d; return Export.CalcExportSize((TypeItem)e["platFormTypeItem"], (string)e["duration"]); };
            routes["Export.SetExportEvent"] = d =>
            {
                var e = (Dictionary<string, object>)d;
                Export.SetExportEvent((Action<bool>)e["exportComplete"], (Action<string>)e["exportErrorAction"], (Action<double>)e["exportPercentageAction"], (Action<string>)e["exportTakeTimeAction"]);
                return null;
            };
            routes["Export.ExportAsync"] = d =>
            {
                var e = (Dictionary<string, object>)d;
                // Unboxing needs the exact stored type: exportSize must have been boxed as a
                // double, since a boxed int throws InvalidCastException.
                return Export.ExportAsync((string)e["savePath"], (ExportConfigPlatformType)e["platformType"], (TypeItem)e["platFormTypeItem"], (ExportConfigAudioDecoder)e["audioDecoder"],
                    (ExportConfigDecoderItem)e["videoDecoderItem"], (double)e["exportSize"], (string)e["exportDuration"], (bool)e["isTemplateExport"], (bool)e["isVideo"],
                    (EPort)e["ePort"], (AspectRatioModel)e["aspectRatio"], (bool)e["isTrimAudio"]);
            };
            routes["Export.CancelExport"] = d => { Export.CancelExport(); return null; };
            // A new LimitRuleController is made for each call and is not kept.
            routes["LimitRule.CheckingExportComplete"] = d => { new LimitRuleController().CheckingExportComplete(); return null; };
        }

        /// <summary>
        /// The material controller that <paramref name="match"/> picks among those created.
        /// </summary>
        private MaterialController MaterialOf(Func<MaterialController, bool> match)
        {
            // LastOrDefault makes the most recently created controller win, and returns null when
            // none matches.
            return _materials.LastOrDefault(match);
        }

        /// <summary>
        /// Returns the item with its own type T while storing it in a list of the base type, so
        /// callers can keep using the specific controller.
        /// </summary>
        private static T Add<T, TItem>(List<TItem> list, T item) where T : TItem
        {
            list.Add(item);
            return item;
        }
        #endregion

        #region Controllers
        /// <summary>
        /// Not passed to Keep, because Exit disposes it after all the other controllers.
        /// </summary>
        private AppStartController AppStart => _appStart ?? (_appStart = new AppStartController());
        private AspectRatioController AspectRatio => _aspectRatio ?? (_aspectRatio = Keep(new AspectRatioController()));
        /// <summary>
        /// The lazy properties use ?? without a lock, so each controller is created on whichever
        /// thread first reads it.
        /// </summary>
        private PTProjectFileController ProjectFile => _projectFile ?? (_projectFile = Keep(new PTProjectFileController(TrackEvent)));
        private STProjectFileController SimpleProjectFile => _simpleProjectFile ?? (_simpleProjectFile = Keep(new STProjectFileController(null)));
        /// <summary>
        /// The restore and template controllers are created without Keep, so Exit's loop does not
        /// include them.
        /// </summary>
        private RestoreProjectController RestoreProject => _restoreProject ?? (_restoreProject = new RestoreProjectController(TrackEvent));
        /// <summary>
        /// Given EditEvent, so its events go to the template's handler while one is registered.
        /// </summary>
        private TemplateController Template => _template ?? (_template = new TemplateController(EditEvent));
        private PropertyEditController PropertyEdit => _propertyEdit ?? (_propertyEdit = Keep(new PropertyEditController(TrackEvent)));
        /// <summary>
        /// The update controller receives the logger registered in the application's services.
        /// </summary>
        private UpdateController UpdateService => _update ?? (_update = Keep(new UpdateController(Application.Current.GetService<LogFactory.ITF.ILog>())));
        private RegisterController RegisterService => _register ?? (_register = Keep(new RegisterController()));
        private ExportController Export => _export ?? (_export = Keep(new ExportController()));
        private RecentlyProjectController RecentProject => _recentProject ?? (_recentProject = Keep(new RecentlyProjectController()));
        private ProjectManageController ProjectManage => _projectManage ?? (_projectManage = Keep(new ProjectManageController()));

        /// <summary>
        /// Keeps a controller so that AppStart.Exit disposes it.
        /// </summary>
        private T Keep<T>(T controller) where T : IDisposable
        {
            // Everything added here is disposed, in order of addition, after the players, material
            // and status controllers.
            _controllers.Add(controller);
            return controller;
        }
        #endregion
    }
}
