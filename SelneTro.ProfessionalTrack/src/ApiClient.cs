/*
 * Static gateway that turns each app operation into a RequestEntity, whose Path is a dotted
 * "Module.Method" name and whose optional Data carries the argument, and sends it through the
 * shared Entry.Instance. Query methods unwrap response.Data into the type they expect, while
 * command methods ignore the response. Callbacks are not called here: they travel inside the
 * request data, and the backend raises them later. The save methods check directory permissions
 * locally before sending anything, and the update methods are meant to be used as register, start
 * or cancel, then clear or unregister.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.Bridge;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Project;

namespace SelneTro.ProfessionalTrack
{
    class ApiClient
    {
        #region 页面框架
        /// <summary>
        /// Returns an empty list when the response code is not success. On success the list comes
        /// from an "as" cast, so Data of any other type gives null rather than an empty list.
        /// </summary>
        public static IList<AspectRatioModel> GetAspectRatioModelList()
        {
            List<AspectRatioModel> models = new List<AspectRatioModel>();
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "AspectRatio.GetAspectRatioModelList" });
            if (response.Code == (int)ResponseCode.Sucess)
                models = response.Data as List<AspectRatioModel>;
            return models;
        }

        /// <summary>
        /// Data is unboxed directly, so the backend must answer this path with a bool; a null or
        /// non-bool Data throws here.
        /// </summary>
        public static bool CreateProject(AspectRatioModel ratioModel)
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.CreateProject",
                Data = ratioModel
            });

            return (bool)response.Data;
        }
        #endregion

        #region 工程/MMP

        public static void DeleteProjectFile()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Project.DeleteProjectFile" });
        }

        public static void AutoSaveProject()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.AutoSaveProject" });
        }

        /// <summary>
        /// Hands the async callback to the backend, which raises it for project operations; calling
        /// it again sends a new registration request.
        /// </summary>
        public static void SetProjectOperEvent(Func<ProfessionalTrackEventEntity, Task> projectOperEvent)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.ProfessionalTrackEvent",
                Data = new RegisterProfessionalTrackEventEntity() { OnTrackEvent = projectOperEvent }
            });
        }

        /// <summary>
        /// The editId default of null is passed through as SingleSelectedId, so only the frame
        /// index is sent when no edit is selected.
        /// </summary>
        public static void UpdatePreviewEdit(int frame, string editId = null)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.UpdatePreviewEdit",
                Data = new PtUpdatePreviewEditEntity()
                {
                    CurrentFrameIndex = frame,
                    SingleSelectedId = editId
                }
            });
        }

        public static void SwitchPreviewEditView(bool showEdit)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.SwitchPreviewEditView",
                Data = showEdit
            });
        }

        /// <summary>
        /// Like ProjectChanged below, this unboxes Data as bool and depends on the backend
        /// returning one.
        /// </summary>
        public static bool IsNewProject()
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.IsNewProject"
            });
            return (bool)response.Data;
        }

        public static bool ProjectChanged()
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.ProjectChanged"
            });
            return (bool)response.Data;
        }

        /// <summary>
        /// Returns false only when the permission check fails; otherwise it sends the save and
        /// returns true without looking at the response.
        /// </summary>
        public static bool SaveProject(string fileName)
        {
            var directory = string.Empty;
            // An empty fileName means "save in place", so the directory comes from the current
            // project's location. If there is no project info, directory stays empty and the
            // permission check is skipped.
            if (string.IsNullOrEmpty(fileName))
            {
                var projectInfo = GetProjectInfo();
                if (projectInfo != null)
                {
                    directory = Path.GetDirectoryName(projectInfo.ProjectLocation);
                }
            }
            else
            {
                // For an explicit path such as "C:\Work\a.proj" the checked directory is
                // "C:\Work".
                directory = Path.GetDirectoryName(fileName);
            }

            if (!string.IsNullOrEmpty(directory) && !DirectoryPermissions.CheckDirectoryPermissions(directory))
            {
                return false;
            }

            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.SaveProject",
                Data = fileName
            });
            return true;
        }
        public static ProjectInfoEntity GetProjectInfo()
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.GetProjectInfo"
            });
            // A type test instead of a cast, so a failed or missing response gives null rather
            // than an exception.
            if (response.Data is ProjectInfoEntity)
            {
                return (ProjectInfoEntity)response.Data;
            }
            return null;
        }

        /// <summary>
        /// Unlike SaveProject, a failed permission check returns silently, and an empty fileName
        /// skips the check and is sent as is.
        /// </summary>
        public static void SaveAsProject(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) &&
                !DirectoryPermissions.CheckDirectoryPermissions(Path.GetDirectoryName(fileName)))
            {
                return;
            }

            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.SaveAsProject",
                Data = fileName
            });
        }

        /// <summary>
        /// Goes through Entry.Instance.OpenProject rather than CallApi, so the caller can await the
        /// open and inspect the whole ResponseEntity.
        /// </summary>
        public static async Task<ResponseEntity> OpenProject(string fileName, bool isAutoSave = false)
        {
            return await Entry.Instance.OpenProject(new RequestEntity
            {
                Path = "PTProject.OpenProject",
                Data = new OpenProjectEntity() { FileName = fileName, IsAutoSave = isAutoSave }
            });
        }

        /// <summary>
        /// The port is sent by enum name, for example "PTPreview", and the reply is unboxed as an
        /// int frame count.
        /// </summary>
        public static int GetTotalFrame(EPort ePort = EPort.PTPreview)
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.GetTotalFrame",
                Data = ePort.ToString()
            });
            return (int)response.Data;
        }

        public static void SaveAsTemplate(string savePath)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.SaveAsTemplate",
                Data = savePath
            });
        }

        #endregion

        #region 素材模块

        /// <summary>
        /// 下载工程中丢失的在线素材资源
        /// </summary>
        public static void DownloadLostOnlineResources(List<MaterialModel> lostOnlineMaterials, Action configDownloadCompletionHandle,
            Action<string, bool, int, int> downloadEventHandle, Action downloadQueueCompletion,
            CancellationToken Token = default(CancellationToken))
        {
            // The callbacks and token are packed into one entity; the backend raises them as
            // downloads progress and finish, after this call returns.
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Material.DownloadLostOnlineResources",
                Data = new LostOnlineMaterialDownloadEntity
                {
                    LostOnlineMaterials = lostOnlineMaterials,
                    DownloadEventHandle = downloadEventHandle,
                    DownloadQueueCompletionHandle = downloadQueueCompletion,
                    ConfigDownloadCompletionHandle = configDownloadCompletionHandle,
                    Token = Token
                }
            });
        }

        #endregion

        #region SelneTro App api
        

        #region 程序更新

        public static UpdateResponseEntity CheckVersion()
        {
            // Reads the product version of the running executable. It must parse as System.Version
            // (digits separated by dots), or the constructor throws before any request is sent.
            var version = new System.Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion);
            // The null-conditional and "as" mean a missing response or an unexpected Data type
            // both yield null.
            return Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Update.CheckUpdate",
                Data = version
            })?.Data as UpdateResponseEntity;
        }
        /// <summary>
        /// Registers the progress, completion and error handlers. This has to happen before
        /// StartUpdateVersion so the download can report back.
        /// </summary>
        public static void AddUpdateVersionEvent(Action<int> updateProgressAction, Action<object, EventArgs> downloadCompleteAction, Action<Exception> downloadErrorAction)
        {
            var entity = new UpdateRequestEntity
            {
                UpdateProgressAction = updateProgressAction,
                DownloadCompleteAction = downloadCompleteAction,
                DownloadErrorAction = downloadErrorAction
            };

            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Update.Register",
                Data = entity
            });
        }

        public static void RemoveUpdateVersionEvent()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Update.Ungister"
            });
        }

        public static void StartUpdateVersion()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Update.StartDownload"
            });
        }

        public static void StopUpdateVersion()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Update.CancelDownload"
            });
        }

        public static void ClearUpdateVersion()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Update.ClearUp"
            });
        }

        #endregion

        #endregion
    }
}
