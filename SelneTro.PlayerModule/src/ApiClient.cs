/*
 * Sends player, preview, aspect-ratio, project and export operations to the shared Entry.Instance
 * bridge, each as a request with a dotted path string such as "Preview.Play" and a payload that
 * usually carries a player ID. The class keeps no state of its own. Every method builds one
 * request and makes exactly one call, through CallApi or, in ResizeWin, CallApiAsync. Callbacks
 * passed to the bridge are wrapped so the caller's delegates run on the WPF application dispatcher
 * thread. Most query methods return a default value such as an empty string, an empty list or
 * Size.Empty when the response code is not Success.
 */
using SelneTro.Bridge;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace SelneTro.PlayerModule
{
    /// <summary>
    /// 播放器API列表
    /// </summary>
    internal class ApiClient
    {
        /// <summary>
        /// 获得预览播放窗体句柄
        /// </summary>
        public static string CreatePreview(EPort ePort = EPort.LocalPreviewPort)
        {
            // Stays empty unless the call succeeds, so callers must treat an empty string as "no
            // handle".
            string ret = string.Empty;
            // The port enum is sent as the whole payload; the default asks for the local preview
            // port.
            var response = Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.Create",
                Data = ePort
            });
            if (response.Code == Bridge.ResponseCode.Success)
            {
                // The handle arrives as an object and is turned into text with ToString, so it
                // reaches the caller as a string, not a number.
                ret = response.Data.ToString();
            }
            return ret;
        }

        /// <summary>
        /// 打开视频
        /// </summary>
        /// <param name="playhandle">窗体句柄</param>
        public static void OpenMovie(string playerID, int playhandle, Size viewSize, Size fullScreenBound,
            string profile = @"atsc_450p_25")
        {
            // The response is discarded, so a failed open is not reported to the caller. The
            // profile string is passed through unchanged when the caller omits it.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.OpenMovie",
                Data = new PreviewOpenMovieRequestEntity
                {
                    PlayerId = playerID,
                    WndHanle = playhandle,
                    ViewSize = viewSize,
                    FullScreenBound = fullScreenBound,
                    Profile = profile
                }
            });
        }

        /// <summary>
        /// 通过强率的宽和高，计算出SDL画面尺寸 viewbox代表SDL显示画面大小，ratioWidth 代表强率的宽，ratioHeight 代表强率的高
        /// </summary>
        public static void SetPreviewAspectRatio(string playerID, System.Windows.Size viewBox, AspectRatioModel ratioModel)
        {
            // The WPF size is in doubles, and the casts drop the fraction: a 640.7 by 360.9 view
            // is sent as 640 by 360. The ratio values are forwarded unchanged.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.SetAspectRatio",
                Data = new SetAspectRatioEntity()
                {
                    PlayerId = playerID,
                    Width = (int)viewBox.Width,
                    Height = (int)viewBox.Height,
                    RatioX = ratioModel.RatioX,
                    RatioY = ratioModel.RatioY
                }

            });
        }

        /// <summary>
        /// 初始化时间线
        /// </summary>
        public static void ClearProject(string playerID, bool audioTrack = false, int attachTrackCount = 0,
            string halign = "", string valign = "")
        {
            // Replay is always false through this method, and omitted alignments go out as empty
            // strings, not null.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.ClearProject",
                Data = new ClearProjectEntity()
                {
                    PlayerId = playerID,
                    AudioTrack = audioTrack,
                    AttachTrackCount = attachTrackCount,
                    Halign = halign,
                    Valign = valign,
                    Replay = false,
                }
            });
        }

        /// <summary>
        /// 进入回放状态
        /// </summary>
        public static void PrePlay(string playerID, int width, int height, bool autoPlay)
        {
            // Position is always sent as 0, so callers cannot choose a start position through this
            // method.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.PrePlay",
                Data = new PrePlayEntity
                {
                    PlayerId = playerID,
                    Width = width,
                    Height = height,
                    Position = 0,
                    AutoPlay = autoPlay,
                }
            });
        }

        /// <summary>
        /// 预览窗体大小发生变化
        /// </summary>
        public static async Task ResizeWin(string playerID, int width, int height, bool forcRefresh = false)
        {
            // This is the only awaited call in the class. The returned task completes when the
            // bridge call does, and the response is discarded.
            await Entry.Instance.CallApiAsync(new RequestEntity()
            {
                Path = "Preview.ResizeWin",
                Data = new PreviewResizeRequestEntity()
                {
                    PlayerId = playerID,
                    Width = width,
                    Height = height,
                    ForcRefresh = forcRefresh
                }
            });
        }

        /// <summary>
        /// 发送全屏显示大小
        /// </summary>
        public static void SendFullScreenBound(string playerID, int width, int height)
        {
            // This only sends the bounds. Switching to full screen is a separate request made by
            // SwitchFullScreen.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.SendFullScreenBound",
                Data = new FullScreenBoundEntity()
                {
                    PlayerId = playerID,
                    Width = width,
                    Height = height,
                },
            });
        }

        /// <summary>
        /// 全屏控制
        /// </summary>
        public static ResponseEntity SwitchFullScreen(string playerID, int wndHanle, int width, int height, int frame)
        {
            // This is the only playback command that returns the raw ResponseEntity, so the caller
            // can inspect its Code and Data itself.
            return Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.SwitchFullScreen",
                Data = new PreviewFullScreenRequestEntity()
                {
                    PlayerId = playerID,
                    WndHanle = wndHanle,
                    Width = width,
                    Height = height,
                    Frame = frame
                },
            });
        }

        /// <summary>
        /// 添加播放窗体播放进度更改事件
        /// </summary>
        public static void AddPreviewPlayerEvent(string playerID, Action<PlayStatus> statusChange, Action<PlayProgressInfo> progressChanged, Action commandCompleted = null, string source = "PreviewPlayerMain")
        {
            // Each of the three bridge callbacks is wrapped the same way. If the raising thread
            // already owns the application dispatcher, the caller's delegate runs directly.
            // Otherwise Dispatcher.Invoke runs it on the UI thread and blocks the raising thread
            // until it returns. statusChange and progressChanged are called without a null check,
            // so both must be non-null. commandCompleted may be null. RemovePreviewEvent takes the
            // same player ID and source pair.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.AddPreviewEvent",
                Data = new AddPreviewEvent
                {
                    PlayerId = playerID,
                    Source = source,
                    StatusChange = (status) =>
                    {
                        // CheckAccess is true only on the thread that owns the dispatcher, so
                        // UI-thread events skip the Invoke round trip.
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            statusChange(status);
                        }
                        else
                        {
                            // Invoke is synchronous: the bridge thread does not continue until the
                            // handler on the UI thread has finished.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                statusChange(status);
                            });
                        }
                    },

                    ProgressChanged = (progress) =>
                    {
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            progressChanged(progress);
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressChanged(progress);
                            });
                        }
                    },

                    CommandCompleted = () =>
                    {
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            commandCompleted?.Invoke();
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                commandCompleted?.Invoke();
                            });
                        }
                    }
                }
            });
        }
        /// <summary>
        /// 删除播放窗体播放进度更改事件
        /// </summary>
        public static void RemovePreviewEvent(string playerID, string source)
        {
            // The source must match the one given to AddPreviewEvent, whose default is
            // "PreviewPlayerMain".
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = @"Preview.RemovePreviewEvent",
                Data = new RemovePreviewEvent
                {
                    PlayerId = playerID,
                    Source = source
                }
            });
        }

        /// <summary>
        /// 预览窗口Seek到指定位置
        /// </summary>
        public static void Seek(string playerID, int frame, string source = "PreviewPlayerMain")
        {
            // The frame is forwarded without any range check. The source defaults to the same name
            // that AddPreviewPlayerEvent uses.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.Seek",
                Data = new PreviewSeekRequestEntity
                {
                    PlayerId = playerID,
                    Source = source,
                    Frame = frame
                }
            });
        }

        /// <summary>
        /// 开始预览播放
        /// </summary>
        public static void Play(string playerID)
        {
            // Unlike most commands, this sends the bare player ID string as the payload rather
            // than an entity.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.Play",
                Data = playerID
            });
        }

        /// <summary>
        /// 预览播放暂停
        /// </summary>
        public static void Pause(string playerID, bool notifyStatus = true, Action execFinish = null)
        {
            // The optional execFinish is marshalled to the UI thread the same way as the event
            // callbacks, and a null execFinish is simply skipped.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.Pause",
                Data = new PauseRequestEntity
                {
                    PlayerId = playerID,
                    NotifyStatus = notifyStatus,
                    ExecFinish = () =>
                    {
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                execFinish?.Invoke();
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 开始G拖动主预览
        /// </summary>
        public static void DragStartMainPreview()
        {
            // This request carries no Data at all, so it targets no specific player ID.
            Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "Preview.DragStartMainPreview",
                });
        }

        /// <summary>
        /// 停止预览播放
        /// </summary>
        public static void Stop(string playerID, Action execFinish = null)
        {
            // The completion callback follows the same dispatcher rule as Pause.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.Stop",
                Data = new StopRequestEntity
                {
                    PlayerId = playerID,
                    ExecFinish = () =>
                    {
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                execFinish?.Invoke();
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 重置到起始帧
        /// </summary>
        public static void PreReset(string playerID)
        {
            // Only the player ID is sent, and the response is ignored.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.PreReset",
                Data = new PreResetRequestEntity
                {
                    PlayerId = playerID,
                }
            });
        }

        /// <summary>
        /// 到上一帧
        /// </summary>
        public static void UpFrame(string playerID, Action execFinish = null)
        {
            // The completion callback follows the same dispatcher rule as Pause.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.UpFrame",
                Data = new UpFrameRequestEntity
                {
                    PlayerId = playerID,
                    ExecFinish = () =>
                    {
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                execFinish?.Invoke();
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 到下一帧
        /// </summary>
        public static void NextFrame(string playerID, Action execFinish = null)
        {
            // Identical in shape to UpFrame apart from the path and entity type.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.NextFrame",
                Data = new NextFrameRequestEntity
                {
                    PlayerId = playerID,
                    ExecFinish = () =>
                    {
                        if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                execFinish?.Invoke();
                            });
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 设置声音大小
        /// </summary>
        public static bool SetVolume(string playerID, double volume)
        {
            // The response code is not checked here. The result depends only on the type and value
            // of Data.
            var response = Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "Preview.SetVolume",
                    Data = new PreviewVolumeRequestEntity
                    {
                        PlayerId = playerID,
                        Volume = volume
                    }
                });
            // A null or non-bool payload, as from a failed call, counts as false.
            return response.Data is bool && (bool)response.Data;
        }

        /// <summary>
        /// 添加模块状态监听事件
        /// </summary>
        public static void AddStatusEvent(Action<ModulesStatusEntity> action)
        {
            // The module key is fixed, so there is one listener slot per module name, shared with
            // RemoveStatusEvent, which needs no action argument.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "ModulesStatus.AddStatusEvent",
                Data = new AddStatusEventEntity()
                {
                    Modules = "PlayerMainModel",
                    ModulesEvent = action
                },
            });
        }

        /// <summary>
        /// 移除模块状态监听事件
        /// </summary>
        public static void RemoveStatusEvent()
        {
            // It removes by the fixed module name alone, whatever action was registered.
            Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "ModulesStatus.RemoveStatusEvent",
                Data = new RemoveStatusEventEntity()
                {
                    Modules = "PlayerMainModel"
                }
            });
        }

        /// <summary>
        /// 预览指令处理是否完成
        /// </summary>
        public static bool IsCommandComplete(string playerID)
        {
            // Any response code other than Success makes this return false.
            ResponseEntity response = Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "Preview.IsCommandComplete",
                Data = playerID
            });
            // The cast runs only after Code is Success because of short-circuit evaluation, and
            // then Data must be a boxed bool or the cast throws.
            return response.Code == Bridge.ResponseCode.Success && (bool)(response.Data);
        }

        /// <summary>
        /// 获取SDL渲染需要的强率数据
        /// </summary>
        public static IList<AspectRatioModel> GetAspectRatioModelList()
        {
            // Starts as an empty list, so a failed call returns an empty list rather than null.
            List<AspectRatioModel> modellist = new List<AspectRatioModel>();
            ResponseEntity response = Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "AspectRatio.GetAspectRatioModelList"
                });
            if (response.Code == Bridge.ResponseCode.Success)
            {
                // The `as` cast gives null when a Success response carries some other type, so
                // callers may still receive null.
                modellist = response.Data as List<AspectRatioModel>;
            }
            return modellist;
        }

        /// <summary>
        /// 根据SDL渲染控件大小，获取强率数据
        /// </summary>
        public static AspectRatioModel GetAspectRatioModel(System.Windows.Size ratioSize)
        {
            // AspectRatioModel.Empty is the result on failure. As in the list query, a Success
            // response with an unexpected payload gives null.
            AspectRatioModel model = AspectRatioModel.Empty;
            ResponseEntity response = Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "AspectRatio.GetAspectRatioModel",
                    Data = ratioSize
                });
            if (response.Code == Bridge.ResponseCode.Success)
            {
                model = response.Data as AspectRatioModel;
            }

            return model;
        }

        /// <summary>
        /// Converts a source size against a ratio size through the bridge's "ConvertSize" path.
        /// Both WPF sizes are truncated into integer System.Drawing sizes before sending, so 1920.5
        /// by 1080.9 goes out as 1920 by 1080. On failure the result is Size.Empty, whose width and
        /// height are negative infinity in WPF. The unboxing cast requires Data to be a
        /// System.Windows.Size.
        /// </summary>
        public static System.Windows.Size ConverterRect(System.Windows.Size srcSize, System.Windows.Size ratioSize)
        {
            System.Windows.Size responseSize = System.Windows.Size.Empty;
            RatioResolutionRequestEntity requestEntity = new RatioResolutionRequestEntity()
            {
                SrcSize = new System.Drawing.Size((int)srcSize.Width, (int)srcSize.Height),
                RatioSize = new System.Drawing.Size((int)ratioSize.Width, (int)ratioSize.Height)
            };
            ResponseEntity response = Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "AspectRatio.ConvertSize",
                Data = requestEntity
            });
            if (response.Code == Bridge.ResponseCode.Success)
            {
                responseSize = (System.Windows.Size)response.Data;
            }
            return responseSize;
        }

        /// <summary>
        /// This matches ConverterRect, including truncation and the Size.Empty fallback, except
        /// that the request goes to the "ConvertResolution" path.
        /// </summary>
        public static System.Windows.Size ConverterResolution(System.Windows.Size srcSize, System.Windows.Size ratioSize)
        {
            System.Windows.Size responseSize = System.Windows.Size.Empty;
            RatioResolutionRequestEntity requestEntity = new RatioResolutionRequestEntity()
            {
                SrcSize = new System.Drawing.Size((int)srcSize.Width, (int)srcSize.Height),
                RatioSize = new System.Drawing.Size((int)ratioSize.Width, (int)ratioSize.Height)
            };
            ResponseEntity response = Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "AspectRatio.ConvertResolution",
                Data = requestEntity
            });
            if (response.Code == Bridge.ResponseCode.Success)
            {
                responseSize = (System.Windows.Size)response.Data;
            }
            return responseSize;
        }

        /// <summary>
        /// 设置视频创作强率
        /// </summary>
        public static void SetAspectRatio(AspectRatioModel ratioModel)
        {
            // This is the project-level setting: it takes no player ID, unlike
            // SetPreviewAspectRatio, which targets one preview.
            Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "Project.SetAspectRatio",
                    Data = ratioModel
                });
        }

        /// <summary>
        /// 开启导出消费者
        /// </summary>
        public static void StartConsumer(EPort ePort)
        {
            // The port enum alone selects which consumer starts.
            Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "Export.StartConsumer",
                    Data = ePort
                });
        }

        /// <summary>
        /// 关闭指定消费者
        /// </summary>
        public static void StopConsumer(EPort ePort)
        {
            // This mirrors StartConsumer, with the same port enum selecting the consumer to close.
            Entry.Instance.CallApi(
                new RequestEntity()
                {
                    Path = "Export.StopConsumer",
                    Data = ePort
                });
        }
    }
}
