/*
 * Wraps the preview player, project, aspect-ratio and export operations as requests sent through
 * one dispatcher, Entry.Instance. Each static method builds a RequestEntity whose Path names an
 * operation and whose Data carries a payload, then sends it with CallApi, or awaits CallApiAsync.
 * Methods that return something compare the response Code with ResponseCode.Sucess and cast Data;
 * on any other code they return a fixed fallback such as an empty string, an empty list,
 * AspectRatioModel.Empty, Size.Empty, false or -1. Caller callbacks for status, progress,
 * completion and finish are wrapped so they run on the WPF dispatcher thread. CreatePreview yields
 * a player id string, and most Preview methods take such a string as playerID.
 */
using SelneTro.Bridge;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using EPort = SelneTro.Communication.EPort;
using ResponseCode = SelneTro.Bridge.ResponseCode;

namespace SelneTro.PlayerModulePT
{
    /// <summary>
    /// Holds no fields, so each method is a self-contained request. Any ordering between calls,
    /// such as opening a movie before seeking, is left to the callers.
    /// </summary>
    internal class ApiClient
    {
        /// <summary>
        /// 清空播放器显示
        /// </summary>
        public static void ClearProject(string playerID, bool audioTrack = false, int attachTrackCount = 0, string halign = "", string valign = "")
        {
            // Replay is always sent as false, whatever the caller passes. Empty halign and valign
            // strings are forwarded unchanged, not replaced by defaults.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.ClearProject",
                Data = new ClearProjectEntity() { PlayerId = playerID, AudioTrack = audioTrack, AttachTrackCount = attachTrackCount, Halign = halign, Valign = valign, Replay = false }
            };

            // The response is discarded, so a failed clear is not reported to the caller.
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 预览
        /// </summary>
        public static void PrePlay(string playerID, int width, int height, bool autoPlay)
        {
            // Position is always sent as 0; only the size and the autoPlay flag come from the
            // caller.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.PrePlay",
                Data = new PrePlayEntity() { PlayerId = playerID, Width = width, Height = height, Position = 0, AutoPlay = autoPlay }
            };

            // The response is ignored, as in the other void methods.
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// PrePlay重置
        /// </summary>
        public static void PreReset(string playerID)
        {
            // Sends only the player id, wrapped in a PreResetRequestEntity rather than as a bare
            // string.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.PreReset",
                Data = new PreResetRequestEntity() { PlayerId = playerID }
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 创建项目
        /// </summary>
        public static async Task CreateProject(AspectRatioModel ratioModel = null)
        {
            // A null ratioModel is replaced with a default-constructed AspectRatioModel, so the
            // request always carries a payload.
            if (ratioModel == null)
            {
                ratioModel = new AspectRatioModel();
            }
            var requestEntity = new RequestEntity()
            {
                Path = $"PTProject.CreateProject",
                Data = ratioModel
            };

            // Awaited so callers can sequence later calls after creation, but the response is
            // discarded and failure is not surfaced.
            await Entry.Instance.CallApiAsync(requestEntity);
        }

        /// <summary>
        /// 播放
        /// </summary>
        public static void Play(string playerID)
        {
            // Unlike most preview calls, Data here is the bare playerID string rather than a
            // request entity.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.Play",
                Data = playerID
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 预览界面
        /// </summary>
        public static string CreatePreview(EPort ePort = EPort.Preview)
        {
            // The empty string is the failure value, so callers must test the result for emptiness
            // before using it as a player id.
            string playerID = string.Empty;

            //创建预览界面
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.Create",
                Data = ePort
            };
            // The ePort value selects which port the preview is created for; it defaults to
            // EPort.Preview.
            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            if (respRes.Code == (int)ResponseCode.Sucess)
            {
                // On success the id is whatever Data renders as through ToString.
                playerID = respRes.Data.ToString();
            }

            return playerID;
        }

        /// <summary>
        /// 打开时间线
        /// </summary>
        public static void OpenMovie(string playerID, int playhandle, System.Drawing.Size viewSize, System.Drawing.Size fullScreenBound, string profile = "atsc_450p_25")
        {
            // playhandle is sent as WndHanle. The profile string is forwarded verbatim and
            // defaults to "atsc_450p_25" when omitted.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.OpenMovie",
                Data = new PreviewOpenMovieRequestEntity() { PlayerId = playerID, WndHanle = playhandle, ViewSize = viewSize, FullScreenBound = fullScreenBound, Profile = profile }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 添加预览事件
        /// </summary>
        public static void AddPreviewPlayerEvent(string playerID, Action<PlayStatus> statusChange, Action<PlayProgressInfo> progressChanged, string source, Action commandCompleted = null)
        {
            // Each callback is wrapped before sending. statusChange and progressChanged are called
            // without a null check, so callers must pass non-null delegates, while
            // commandCompleted may be null.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.AddPreviewEvent",
                Data = new AddPreviewEvent()
                {
                    PlayerId = playerID,
                    Source = source,
                    StatusChange = status =>
                    {
                        //Cpp回调非UI线程，此处切换线程
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            // CheckAccess is true when the callback already runs on the UI thread,
                            // so the handler is called directly and no dispatcher round trip is
                            // made.
                            statusChange(status);
                        }
                        else
                        {
                            // Dispatcher.Invoke is synchronous, so the calling thread blocks until
                            // the UI-thread handler returns.
                            Application.Current.Dispatcher.Invoke(() => statusChange(status));
                        }
                    },
                    ProgressChanged = progress =>
                    {
                        //Cpp回调非UI线程，此处切换线程
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            // Same marshalling as the status callback. Progress updates therefore
                            // reach progressChanged one at a time on the UI thread.
                            progressChanged(progress);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => progressChanged(progress));
                        }
                    },
                    CommandCompleted = () =>
                    {
                        // With a null commandCompleted the wrapper still runs, but it does nothing
                        // on either thread.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            commandCompleted?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => commandCompleted?.Invoke());
                        }
                    }
                }
            };

            // Registration is tied to playerID and source; RemovePreviewEvent sends the same pair
            // to undo it.
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 设置音量大小
        /// </summary>
        public static bool SetVolume(string playerID, double volume)
        {
            // The volume is forwarded as a double without any range check here.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.SetVolume",
                Data = new PreviewVolumeRequestEntity() { PlayerId = playerID, Volume = volume }
            };
            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            // Returns true only when the call succeeded and Data unboxes to true. A successful
            // call whose Data is false returns false.
            return respRes.Code == (int)ResponseCode.Sucess && (bool)respRes.Data;
        }

        /// <summary>
        /// 拖动开始
        /// </summary>
        public static void DragStart(string playerId)
        {
            // Sends the bare player id, the same way Play does.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.DragStart",
                Data = playerId
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 设置进度
        /// </summary>
        public static void Seek(string playerID, int frame, string source, bool forcRefresh = false)
        {
            // source is forwarded as Source, the same field name used when registering and
            // removing preview events. forcRefresh defaults to false.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.Seek",
                Data = new PreviewSeekRequestEntity() { PlayerId = playerID, Source = source, Frame = frame, ForcRefresh = forcRefresh }
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop(string playerID, Action execFinish = null)
        {
            // execFinish is optional; the wrapper marshals it to the UI thread as the event
            // callbacks do.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.Stop",
                Data = new StopRequestEntity()
                {
                    PlayerId = playerID,
                    ExecFinish = () =>
                    {
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            // Invoke blocks the calling thread until execFinish has run on the UI
                            // thread.
                            Application.Current.Dispatcher.Invoke(() => { execFinish?.Invoke(); });
                        }
                    }
                }
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 获取画布比例列表
        /// </summary>
        public static IList<AspectRatioModel> GetAspectRatioModelList()
        {
            // Starts as an empty list so that a failed call returns an empty list rather than
            // null.
            List<AspectRatioModel> result = new List<AspectRatioModel>();
            // This request carries no Data; the path alone selects the operation.
            var requestEntity = new RequestEntity()
            {
                Path = $"AspectRatio.GetAspectRatioModelList",
            };
            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            if (respRes.Code == (int)ResponseCode.Sucess)
            {
                // The cast uses as, so a success payload of another type yields null instead of
                // throwing.
                result = respRes.Data as List<AspectRatioModel>;
            }

            return result;
        }

        /// <summary>
        /// 根据画布大小获取画布比例模型
        /// </summary>
        public static AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            // AspectRatioModel.Empty is the fallback when the code is not Sucess.
            AspectRatioModel result = AspectRatioModel.Empty;
            var requestEntity = new RequestEntity()
            {
                Path = $"AspectRatio.GetAspectRatioModel",
                Data = ratioSize,
            };
            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            if (respRes.Code == (int)ResponseCode.Sucess)
            {
                // As with the list query, a payload of another type turns into null through as.
                result = respRes.Data as AspectRatioModel;
            }

            return result;
        }

        /// <summary>
        /// Resizes the player window to width by height, optionally forcing a refresh. The call is
        /// awaited, but its response is discarded.
        /// </summary>
        public static async Task ResizeWin(string playerID, int width, int height, bool forcRefresh = false)
        {
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.ResizeWin",
                Data = new PreviewResizeRequestEntity() { PlayerId = playerID, Width = width, Height = height, ForcRefresh = forcRefresh }
            };
            await Entry.Instance.CallApiAsync(requestEntity);
        }

        /// <summary>
        /// 转换画布大小
        /// </summary>
        public static Size ConverterRect(Size srcSize, Size ratioSize)
        {
            // Size here is System.Windows.Size, whose Width and Height are doubles.
            Size result = Size.Empty;
            // Both sizes are truncated to System.Drawing.Size integers. For example, 1919.7 by
            // 1080.2 is sent as 1919 by 1080.
            var requestData = new RatioResolutionRequestEntity() { SrcSize = new System.Drawing.Size((int)srcSize.Width, (int)srcSize.Height), RatioSize = new System.Drawing.Size((int)ratioSize.Width, (int)ratioSize.Height) };
            var requestEntity = new RequestEntity()
            {
                Path = $"AspectRatio.ConvertSize",
                Data = requestData
            };
            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            if (respRes.Code == (int)ResponseCode.Sucess)
            {
                // Data is unboxed straight to Size, so a payload of another type throws
                // InvalidCastException instead of falling back.
                result = (Size)respRes.Data;
            }

            return result;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public static async Task Pause(string playerID, bool notifyStatus = true, Action execFinish = null)
        {
            // notifyStatus is forwarded as NotifyStatus and defaults to true. execFinish is
            // marshalled to the UI thread as in Stop.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.Pause",
                Data = new PauseRequestEntity()
                {
                    PlayerId = playerID,
                    NotifyStatus = notifyStatus,
                    ExecFinish = () =>
                    {
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { execFinish?.Invoke(); });
                        }
                    }
                }
            };
            // The call is awaited, so the returned task completes once CallApiAsync does.
            await Entry.Instance.CallApiAsync(requestEntity);
        }

        /// <summary>
        /// Forwards the view box and ratio for one player. ratioModel is dereferenced for RatioX
        /// and RatioY, so it must be non-null.
        /// </summary>
        public static void SetPreviewAspectRatio(string playerID, Size viewBox, AspectRatioModel ratioModel)
        {
            // viewBox dimensions are truncated to int; for example, 800.9 by 450.5 becomes 800 by
            // 450.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.SetAspectRatio",
                Data = new SetAspectRatioEntity()
                {
                    PlayerId = playerID,
                    Width = (int)viewBox.Width,
                    Height = (int)viewBox.Height,
                    RatioX = ratioModel.RatioX,
                    RatioY = ratioModel.RatioY,
                }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// Sends the ratio at project level under PTProject rather than to a single player, and
        /// includes no player id.
        /// </summary>
        public static void SetAspectRatio(AspectRatioModel ratioModel)
        {
            var requestEntity = new RequestEntity()
            {
                Path = $"PTProject.SetAspectRatio",
                Data = ratioModel
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// Sends the current frame index. A null editId is forwarded as a null SingleSelectedId.
        /// </summary>
        public static void UpdatePreviewEdit(int frame, string editId = null)
        {
            var requestEntity = new RequestEntity()
            {
                Path = $"PTProject.UpdatePreviewEdit",
                Data = new PtUpdatePreviewEditEntity()
                {
                    CurrentFrameIndex = frame,
                    SingleSelectedId = editId
                }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 更新属性面板切割
        /// </summary>
        public static void UpdatePropertyEdit(List<NotifyPropertyEditEntity> lstPropertyEdit)
        {
            // A null list becomes an empty list, so the request always carries a list and never
            // null.
            if (lstPropertyEdit == null)
            {
                lstPropertyEdit = new List<NotifyPropertyEditEntity>();
            }
            var requestEntity = new RequestEntity()
            {
                Path = $"PTProject.UpdatePropertyEdit",
                Data = lstPropertyEdit
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 切换预览的编辑模式
        /// </summary>
        /// <param name="showEdit">true为显示渐变初效果，false为显示最终效果</param>
        public static void SwitchPreviewEditView(bool showEdit)
        {
            // The flag is sent as bare Data with no player id, so it applies at the project level.
            var requestEntity = new RequestEntity()
            {
                Path = $"PTProject.SwitchPreviewEditView",
                Data = showEdit
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 上一帧
        /// </summary>
        public static void UpFrame(string playerID, Action execFinish = null)
        {
            // execFinish is optional; the wrapper runs it on the UI thread.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.UpFrame",
                Data = new UpFrameRequestEntity()
                {
                    PlayerId = playerID,
                    ExecFinish = () =>
                    {
                        // When already on the UI thread, execFinish is called directly, avoiding a
                        // dispatcher round trip.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { execFinish?.Invoke(); });
                        }
                    }
                }
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 下一帧
        /// </summary>
        public static void NextFrame(string playerID, Action execFinish = null)
        {
            // Same request shape as UpFrame under the NextFrame path.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.NextFrame",
                Data = new NextFrameRequestEntity()
                {
                    PlayerId = playerID,
                    ExecFinish = () =>
                    {
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { execFinish?.Invoke(); });
                        }
                    }
                }
            };
            // The response is ignored; completion is signalled only through execFinish.
            Entry.Instance.CallApi(requestEntity);

        }

        /// <summary>
        /// 命令是否完成
        /// </summary>
        public static bool IsCommandComplete(string playerID)
        {
            // Sends the bare player id, like Play and DragStart.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.IsCommandComplete",
                Data = playerID
            };

            ResponseEntity response = Entry.Instance.CallApi(requestEntity);
            // A failed call and an incomplete command both return false, so callers cannot tell
            // them apart from this result.
            return response.Code == (int)ResponseCode.Sucess && (bool)response.Data;
        }

        /// <summary>
        /// 开启导出
        /// </summary>
        public static void StartConsumer(EPort ePort)
        {
            // The port selects which output is started. The response is ignored.
            var requestEntity = new RequestEntity()
            {
                Path = $"Export.StartConsumer",
                Data = ePort
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 关闭导出
        /// </summary>
        public static void StopConsumer(EPort ePort)
        {
            // Mirrors StartConsumer with the same port payload.
            var requestEntity = new RequestEntity()
            {
                Path = $"Export.StopConsumer",
                Data = ePort
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// Sends the player id, window handle, size and frame in one request.
        /// </summary>
        public static ResponseEntity SwitchFullScreen(string playerID, int wndHanle, int width, int height, int frame)
        {
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.SwitchFullScreen",
                Data = new PreviewFullScreenRequestEntity() { PlayerId = playerID, WndHanle = wndHanle, Width = width, Height = height, Frame = frame }
            };
            // Returns the raw response instead of interpreting it, so callers must check Code
            // themselves.
            return Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 转换画布的项目分辨率
        /// </summary>
        public static Size ConverterResolution(Size srcSize, Size ratioSize)
        {
            Size result = Size.Empty;
            // Same truncation and payload as ConverterRect, but sent to the ConvertResolution
            // path.
            var requestData = new RatioResolutionRequestEntity() { SrcSize = new System.Drawing.Size((int)srcSize.Width, (int)srcSize.Height), RatioSize = new System.Drawing.Size((int)ratioSize.Width, (int)ratioSize.Height) };
            var requestEntity = new RequestEntity()
            {
                Path = $"AspectRatio.ConvertResolution",
                Data = requestData
            };
            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            if (respRes.Code == (int)ResponseCode.Sucess)
            {
                // Unboxed directly, as in ConverterRect, so a payload of another type throws.
                result = (Size)respRes.Data;
            }

            return result;
        }

        /// <summary>
        /// 送全屏预览目的窗口大小
        /// </summary>
        public static void SendFullScreenBound(string playerID, int width, int height)
        {
            // Only the width and height of the target window are sent, with no handle or frame.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.SendFullScreenBound",
                Data = new FullScreenBoundEntity() { PlayerId = playerID, Width = width, Height = height }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 移除预览事件
        /// </summary>
        public static void RemovePreviewEvent(string playerID, string source)
        {
            // Undoes AddPreviewPlayerEvent for the same playerID and source pair.
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.RemovePreviewEvent",
                Data = new RemovePreviewEvent() { PlayerId = playerID, Source = source }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 预览界面截图
        /// </summary>
        /// <param name="screenshot">截图信息</param>
        /// <returns>截取是否成功</returns>
        public static bool Screenshot(PalyerViewScreenshot screenshot)
        {
            // A null request returns false without calling the dispatcher.
            if (screenshot == null)
            {
                return false;
            }

            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.TakePalyerViewImage",
                Data = new PreviewScreenshotEntity() { PlayerId = EPort.Preview.ToString(), Info = screenshot }
            };

            ResponseEntity respRes = Entry.Instance.CallApi(requestEntity);
            // Success requires both a Sucess code and a Data that unboxes to true.
            return respRes.Code == (int)ResponseCode.Sucess && (bool)respRes.Data;
        }

        /// <summary>
        /// 获取Cpp当前帧
        /// </summary>
        public static int GetCppCurrentFrame()
        {
            var requestEntity = new RequestEntity()
            {
                Path = $"Preview.GetCppCurrentFrame",
                Data = EPort.Preview.ToString()
            };

            var response = Entry.Instance.CallApi(requestEntity);
            if (response.Code == (int)ResponseCode.Sucess)
            {
                // Data is unboxed to int, so a non-int payload throws InvalidCastException.
                return (int)response.Data;
            }

            // -1 is the failure value, distinguishing a failed query from a valid frame such as 0.
            return -1;
        }
    }
}
