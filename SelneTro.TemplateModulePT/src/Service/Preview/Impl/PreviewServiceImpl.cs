/*
 * Sends preview playback commands through the shared Entry bridge, each as a RequestEntity holding
 * a path string and a payload. Apart from CreatePreview and ConverterRect, every method takes a
 * playerId that is sent as the payload or inside it. Most calls discard the response;
 * CreatePreview, ConverterRect and SetVolume treat a Code of 1 as success and otherwise fall back
 * to an empty string, Size.Empty or false. Callbacks handed to the bridge are wrapped so that the
 * caller's handlers run on the WPF UI dispatcher.
 */
using SelneTro.Bridge;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.TemplateModulePT.Service.Preview.Impl
{
    public class PreviewServiceImpl : IPreviewService
    {
        /// <summary>
        /// On Code 1 the response data is turned into a string with ToString; any other code yields
        /// an empty string, so callers should test for empty before using the result.
        /// </summary>
        string IPreviewService.CreatePreview(EPort ePort)
        {
            var returnStr = string.Empty;
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "Preview.Create", Data = ePort });
            if (response.Code == 1)
            {
                returnStr = response.Data.ToString();
            }

            return returnStr;
        }

        /// <summary>
        /// The bridge receives new wrapper delegates rather than the caller's, so status, progress
        /// and completion handlers reach the UI thread whatever thread raises them;
        /// commandCompleted is optional, and its wrapper is sent even when it is null.
        /// </summary>
        void IPreviewService.AddPreviewPlayerEvent(string playerId, Action<SelneTro.Models.Model.EnumType.PlayStatus> statusChange,
            Action<PlayProgressInfo> progressChanged, string playerSource, Action commandCompleted = null)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.AddPreviewEvent",
                Data = new AddPreviewEvent
                {
                    PlayerId = playerId,
                    Source = playerSource,
                    StatusChange = new Action<SelneTro.Models.Model.EnumType.PlayStatus>(status =>
                    {
                        // CheckAccess is true on the UI thread, so the handler runs inline there;
                        // from any other thread Dispatcher.Invoke blocks the raising thread until
                        // the handler has finished on the UI thread.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            statusChange(status);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { statusChange(status); });
                        }
                    }),
                    ProgressChanged = new Action<PlayProgressInfo>(progress =>
                    {
                        // Same dispatch rule as the status wrapper, applied to each progress
                        // update.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            progressChanged(progress);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { progressChanged(progress); });
                        }
                    }),
                    CommandCompleted = new Action(() =>
                    {
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            commandCompleted?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { commandCompleted?.Invoke(); });
                        }
                    })
                }
            });
        }

        /// <summary>
        /// Sends the same playerId and source pair that AddPreviewPlayerEvent sends.
        /// </summary>
        void IPreviewService.RemovePreviewEvent(string playerId, string playerSource)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.RemovePreviewEvent",
                Data = new RemovePreviewEvent
                {
                    PlayerId = playerId,
                    Source = playerSource,
                }
            });
        }

        /// <summary>
        /// Width and height are truncated to whole pixels before sending, e.g. a 640.8 x 360.4 view
        /// box goes out as 640 x 360, next to the model's RatioX and RatioY.
        /// </summary>
        void IPreviewService.SetPreviewAspectRatio(string playerId, Size viewBox, AspectRatioModel ratioModel)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.SetAspectRatio",
                Data = new SetAspectRatioEntity
                {
                    PlayerId = playerId,
                    Width = (int)viewBox.Width,
                    Height = (int)viewBox.Height,
                    RatioX = ratioModel.RatioX,
                    RatioY = ratioModel.RatioY
                }
            });
        }

        /// <summary>
        /// Both sizes are truncated to System.Drawing sizes and sent to the AspectRatio.ConvertSize
        /// path; when Code is not 1 the result is Size.Empty, whose width and height are negative
        /// infinity, so test IsEmpty rather than comparing with zero.
        /// </summary>
        Size IPreviewService.ConverterRect(Size srcSize, Size ratioSize)
        {
            var returnSize = Size.Empty;
            var requestEntity = new RatioResolutionRequestEntity
            {
                SrcSize = new System.Drawing.Size((int)srcSize.Width, (int)srcSize.Height),
                RatioSize = new System.Drawing.Size((int)ratioSize.Width, (int)ratioSize.Height)
            };
            var result = Entry.Instance.CallApi(new RequestEntity { Path = "AspectRatio.ConvertSize", Data = requestEntity });
            if (result.Code == 1)
            {
                // On success Data is unboxed straight to System.Windows.Size, so the handler must
                // return exactly that type.
                returnSize = (Size)result.Data;
            }

            return returnSize;
        }

        /// <summary>
        /// The only awaited call in this class: the task completes when the bridge's CallApiAsync
        /// completes, and forceRefresh goes out as ForcRefresh.
        /// </summary>
        async Task IPreviewService.ResizeWin(string playerId, int width, int height, bool forceRefresh = false)
        {
            await Entry.Instance.CallApiAsync(new RequestEntity
            {
                Path = "Preview.ResizeWin",
                Data = new PreviewResizeRequestEntity
                {
                    PlayerId = playerId,
                    Width = width,
                    Height = height,
                    ForcRefresh = forceRefresh,
                }
            });
        }

        /// <summary>
        /// The window handle travels as an int in WndHanle along with the view and full-screen
        /// sizes; profile falls back to atsc_450p_25 when the caller passes none.
        /// </summary>
        void IPreviewService.OpenMovie(string playerId, int playHandle, System.Drawing.Size viewSize, System.Drawing.Size fullScreenBound,
            string profile = "atsc_450p_25")
        {
            var requestEntity = new RequestEntity
            {
                Path = "Preview.OpenMovie",
                Data = new PreviewOpenMovieRequestEntity
                {
                    PlayerId = playerId,
                    WndHanle = playHandle,
                    ViewSize = viewSize,
                    FullScreenBound = fullScreenBound,
                    Profile = profile
                }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        void IPreviewService.Pause(string playerId)
        {
            var requestEntity = new RequestEntity
            {
                Path = "Preview.Pause",
                Data = new PauseRequestEntity
                {
                    PlayerId = playerId
                }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// Play and DragStart send the bare playerId string as the payload, while Pause, Stop and
        /// the other calls wrap it in an entity.
        /// </summary>
        void IPreviewService.Play(string playerId)
        {
            var requestEntity = new RequestEntity
            {
                Path = "Preview.Play",
                Data = playerId
            };

            Entry.Instance.CallApi(requestEntity);
        }

        void IPreviewService.Stop(string playerId)
        {
            var requestEntity = new RequestEntity
            {
                Path = "Preview.Stop",
                Data = new StopRequestEntity { PlayerId = playerId }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        void IPreviewService.DragStart(string playerId)
        {
            var requestEntity = new RequestEntity
            {
                Path = "Preview.DragStart",
                Data = playerId
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// frame and source go out as given; no range check happens on this side.
        /// </summary>
        void IPreviewService.Seek(string playerId, int frame, string playerSource)
        {
            var requestEntity = new RequestEntity
            {
                Path = "Preview.Seek",
                Data = new PreviewSeekRequestEntity { Frame = frame, PlayerId = playerId, Source = playerSource }
            };

            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// A failed call returns false before the response data is cast to bool.
        /// </summary>
        bool IPreviewService.SetVolume(string playerId, double volume)
        {
            // volume is sent unchanged as a double, with no clamping here.
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.SetVolume",
                Data = new PreviewVolumeRequestEntity
                {
                    PlayerId = playerId,
                    Volume = volume
                }
            });
            return response.Code == 1 && (bool)response.Data;
        }

        /// <summary>
        /// execFinish is optional; a wrapper is always sent and, like the preview event wrappers,
        /// runs it on the UI thread, doing nothing when it is null.
        /// </summary>
        void IPreviewService.UpFrame(string playerId, Action execFinish = null)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.UpFrame",
                Data = new UpFrameRequestEntity
                {
                    PlayerId = playerId,
                    ExecFinish = new Action(() =>
                    {
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { execFinish?.Invoke(); });
                        }
                    })
                }
            });
        }

        /// <summary>
        /// Same request shape and UI-thread wrapper as UpFrame, sent to the NextFrame path.
        /// </summary>
        void IPreviewService.NextFrame(string playerId, Action execFinish = null)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.NextFrame",
                Data = new NextFrameRequestEntity
                {
                    PlayerId = playerId,
                    ExecFinish = new Action(() =>
                    {
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            execFinish?.Invoke();
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() => { execFinish?.Invoke(); });
                        }
                    })
                }
            });
        }

        /// <summary>
        /// The material model is placed in the payload as the caller passed it.
        /// </summary>
        void IPreviewService.PreviewMaterial(string playerId, MaterialModel material)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.PreviewMaterial",
                Data = new PreviewMaterialEntity
                {
                    PlayerId = playerId,
                    Material = material
                }
            });
        }

        /// <summary>
        /// The frame argument is sent in the entity's SeekFrame field.
        /// </summary>
        void IPreviewService.UpdateTotalFrame(string playerId, int frame)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.UpdateTotalFrame",
                Data = new PreviewUpdateTotalFrameEntity { PlayerId = playerId, SeekFrame = frame }
            });
        }
    }
}
