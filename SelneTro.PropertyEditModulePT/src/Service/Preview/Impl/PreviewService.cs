/*
 * Wraps main-player preview operations as bridge requests. Each method builds a RequestEntity with
 * a path and a payload, sends it through Entry.Instance.CallApi, and logs before and after the
 * call. The two getters read the response and fall back to 0 or PlayStatus.Stop when the call
 * fails, throws or returns unexpected data. The other methods ignore the response. Every exception
 * is caught and logged, so no method throws to its caller.
 */
using System;
using SelneTro.Bridge;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using Newtonsoft.Json;

namespace SelneTro.PropertyEditModulePT.Service.Preview.Impl
{
    /// <summary>
    /// The methods are explicit IPreviewService implementations. The two fields hold the player ID
    /// sent with player requests and the source tag sent with seeks.
    /// </summary>
    public class PreviewService : ServiceBase, IPreviewService
    {
        /// <summary>
        /// 请求源ID
        /// </summary>
        private readonly string _sourceId = "GetName";

        /// <summary>
        /// 播放器Id
        /// </summary>
        private readonly string _playerId = EPort.MainPlayer.ToString();

        /// <summary>
        /// 获取当前帧位置
        /// </summary>
        /// <returns></returns>
        int IPreviewService.GetCurrentFrameIndex()
        {
            try
            {
                Logger.Log(LogType.PropertyEditor, "get current frame index begin");
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "Preview.GetCurrentFrameIndex",
                    Data = _playerId
                };

                ResponseEntity responseEntity = Entry.Instance.CallApi(requestEntity);
                // IsSuccess gates the read. Data must be a boxed int, because any other type makes
                // the unboxing cast throw, and the catch then turns that into a return of 0.
                if (responseEntity.IsSuccess())
                {
                    return (int)responseEntity.Data;
                }

                // Reached only when the response is not successful, because the success path
                // returns before this line.
                Logger.Log(LogType.PropertyEditor, "get current frame index  begin finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "get current frame index err", ex);
            }
            // Fallback for a failed call or an exception. Since 0 is also a valid frame, callers
            // cannot tell a failed read from frame zero.
            return 0;
        }

        /// <summary>
        /// 获取播放状态
        /// </summary>
        /// <returns></returns>
        PlayStatus IPreviewService.GetPlayerStatus()
        {
            try
            {
                Logger.Log(LogType.PropertyEditor, "preview player get status begin");
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "Preview.PlayerStatus",
                    Data = _playerId
                };

                ResponseEntity responseEntity = Entry.Instance.CallApi(requestEntity);
                // Checks Code == 1 directly instead of calling IsSuccess. The type pattern avoids
                // a cast exception, so a Data value that is not a PlayStatus falls through to
                // Stop.
                if (responseEntity.Code == 1 && responseEntity.Data is PlayStatus playStatus)
                {
                    return playStatus;
                }

                Logger.Log(LogType.PropertyEditor, "preview player get status finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "preview player get status err", ex);
            }

            // Default when the call fails, throws or returns unexpected data, so an unknown state
            // reads as stopped.
            return PlayStatus.Stop;
        }

        /// <summary>
        /// 播放暂停
        /// </summary>
        void IPreviewService.Pause()
        {
            try
            {
                Logger.Log(LogType.PropertyEditor, "preview player pause begin");

                // Pause wraps the player ID in a PauseRequestEntity, while the two getters send
                // the bare ID string as Data.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "Preview.Pause",
                    Data = new PauseRequestEntity
                    {
                        PlayerId = _playerId
                    }
                };

                Entry.Instance.CallApi(requestEntity);

                Logger.Log(LogType.PropertyEditor, "preview player pause finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "preview player pause err", ex);
            }
        }

        /// <summary>
        /// 指定帧预览
        /// </summary>
        /// <param name="frameIndex"></param>
        void IPreviewService.Seek(int frameIndex)
        {
            try
            {
                Logger.Log(LogType.PropertyEditor, $"preview player seek[{frameIndex}] begin");

                // PlayerId is built from EPort.MainPlayer again instead of from _playerId, which
                // yields the same string. Source carries _sourceId, and frameIndex is passed
                // through without any range check.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "Preview.Seek",
                    Data = new PreviewSeekRequestEntity
                    {
                        Frame = frameIndex,
                        PlayerId = EPort.MainPlayer.ToString(),
                        Source = _sourceId
                    }
                };

                Entry.Instance.CallApi(requestEntity);

                Logger.Log(LogType.PropertyEditor, $"preview player finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "preview player err", ex);
            }
        }

        /// <summary>
        /// 切换预览视图状态
        /// </summary>
        /// <param name="isEdit"></param>
        void IPreviewService.SwitchPreviewEdit(bool isEdit)
        {
            try
            {
                Logger.Log(LogType.PropertyEditor, $"switch preview edit begin:edit {isEdit}");

                // Data is the bare bool, and this request uses a PTProject path rather than a
                // Preview path.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SwitchPreviewEditView",
                    Data = isEdit
                };

                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, "switch preview edit finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "switch preview edit err", ex);
            }
        }

        /// <summary>
        /// 更新预览编辑项
        /// </summary>
        /// <param name="frameIndex">当前帧</param>
        /// <param name="singleSelectedId">单选选中的项</param>
        /// <param name="screenshot">截图</param>
        void IPreviewService.UpdatePreviewEdit(int frameIndex, string singleSelectedId, bool screenshot)
        {
            try
            {
                // The entity is built before logging, so the logged JSON matches exactly what is
                // sent.
                var entity = new PtUpdatePreviewEditEntity
                {
                    CurrentFrameIndex = frameIndex,
                    SingleSelectedId = singleSelectedId,
                    Screenshot = screenshot,
                };

                Logger.Log(LogType.PropertyEditor, $"update preview edit begin:" + JsonConvert.SerializeObject(entity));

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.UpdatePreviewEdit",
                    Data = entity
                };
                // The response is ignored here, as in Pause and Seek.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, "update preview edit finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "update preview edit err", ex);
            }
        }
    }
}
