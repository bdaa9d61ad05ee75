/*
 * Turns this module's property edits and material requests into RequestEntity objects, each with a
 * string Path and a payload, and passes every one to the shared
 * SelneTro.Bridge.Entry.Instance.CallApi. SavePropertyEdit is the main entry point. It pauses the
 * previewer, then picks one Set* method from the runtime types of the new properties model and the
 * clip, and then sends a transition edit if the element type calls for one. Only Screenshot and
 * GetClipContentById read the bridge's response; the other methods ignore it. The two callback
 * setters wrap the caller's delegate so that it runs on the WPF dispatcher.
 */
namespace SelneTro.PropertyEditModulePT
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using SelneTro.Bridge;
    using SelneTro.Communication;
    using SelneTro.Models;
    using SelneTro.Models.CustomerListBoxModel;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.PropertyEditModel;
    using SelneTro.Models.Model.ResourceUpdateModels;
    using SelneTro.Models.OperationFlow;
    using SelneTro.Models.OperationFlow.ProfessionalEntity.Transition;

    /// <summary>
    /// Holds no state of its own: every member is static and builds a fresh request on each call.
    /// </summary>
    class ApiClient
    {
        /// <summary>
        /// Asks the bridge to pause the player named by EPort.Previewer's enum name; the response
        /// is ignored.
        /// </summary>
        public static void Pause()
        {
            var request = new RequestEntity
            {
                Path = "Preview.Pause",
                Data = new PauseRequestEntity
                {
                    PlayerId = EPort.Previewer.ToString()
                }
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// Returns true only when the bridge answers with Code 1 and a Data value of true; a null
        /// screenshot, or one with no producers, returns false without making any call.
        /// </summary>
        public static bool Screenshot(ProducersScreenshot screenshot)
        {
            if (screenshot == null || screenshot.Producers.Count == 0)
            {
                return false;
            }
            var request = new RequestEntity
            {
                Path = "Preview.Screenshot",
                Data = new ProducersScreenshotEntity
                {
                    PlayerId = EPort.Previewer.ToString(),
                    Info = screenshot
                }
            };
            var result = SelneTro.Bridge.Entry.Instance.CallApi(request);
            // Data is cast to bool only after Code is found to equal 1, because && stops at a
            // false left side.
            return result.Code == 1 && (bool)result.Data;
        }

        /// <summary>
        /// Pauses the previewer, then tests the runtime type of newValue in the order written, so
        /// at most one of the property branches runs; the transition test after them is separate
        /// and can also run. Example: a ResizeEditPropertiesModel on an AddClipContent whose raw
        /// type is Text goes to SetTextLocationScale, while the same model on a clip whose raw type
        /// is none of Media, AnimationSticker or Text sends nothing from that branch.
        /// </summary>
        public static void SavePropertyEdit(object editClip, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue, TimeLineItemType elementType = TimeLineItemType.Clip)
        {
            // The pause request is sent even when none of the branches below matches.
            Pause();
            // editClip is converted with as, so a clip that is not an AddClipContent reaches
            // SetMedisBasicProperties as null.
            if (newValue is MedisBasicEditPropertiesModel)
            {
                SetMedisBasicProperties(editClip as AddClipContent, orginValue, newValue);
            }
            else if (newValue is ResizeEditPropertiesModel)
            {
                if (editClip is AddClipContent addClipContent)
                {
                    if (addClipContent.RawModel._Type == MaterialType.Media)
                    {
                        SetMedisLocationScale(addClipContent, orginValue, newValue);
                    }
                    else if (addClipContent.RawModel._Type == MaterialType.AnimationSticker)
                    {
                        SetAnimationLocationScale(addClipContent, orginValue, newValue);
                    }
                    else if (addClipContent.RawModel._Type == MaterialType.Text)
                    {
                        SetTextLocationScale(addClipContent, orginValue, newValue);
                    }
                }
            }
            else if (newValue is AudioEditPropertiesModel && editClip is AddClipContent)
            {
                SetClipAudioProperties(editClip as AddClipContent, orginValue, newValue);
            }
            else if (newValue is SpeedEditPropertiesModel)
            {
                SetMediaSpeedReverseProperties(editClip as AddClipContent, orginValue, newValue);
            }
            else if (newValue is TextEditPropertiesModel textEditPropertiesModel && orginValue is TextEditPropertiesModel srcTextEditPropertiesModel)
            {
                SetTextProperties(editClip as AddClipContent, srcTextEditPropertiesModel, textEditPropertiesModel);
            }
            else if (newValue is AudioEditPropertiesModel && editClip is AudioClipContent)
            {
                SetAudioProperties(editClip as AudioClipContent, orginValue, newValue);
            }
            // Checked separately from the chain above, so a transition edit is attempted whenever
            // elementType is Transistion and editClip is a TransitionContent, whatever newValue's
            // type; SetTransitionProperties then drops the request unless both models are
            // TransitionPropertiesModel.
            if (elementType == TimeLineItemType.Transistion)
            {
                if (editClip is TransitionContent transition)
                {
                    SetTransitionProperties(transition, orginValue, newValue);
                }
            }

        }
        /// <summary>
        /// Sends nothing unless both the old and new models are TransitionPropertiesModel; the
        /// payload carries the clip and both states.
        /// </summary>
        private static void SetTransitionProperties(TransitionContent transitionContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            if (!(orginValue is TransitionPropertiesModel srcTransitionEditPropertiesModel))
                return;
            if (!(newValue is TransitionPropertiesModel transitionEditPropertiesModel))
                return;
            var request = new RequestEntity
            {
                Path = "PTProject.TransitionEdit",
                Data = new TransitionEditEntity
                {
                    ClipContent = transitionContent,
                    SrcEditProperties = srcTransitionEditPropertiesModel,
                    DestEditProperties = transitionEditPropertiesModel,
                }
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// Sends the clip with its old and new resize models; a model that is not a
        /// ResizeEditPropertiesModel goes into the payload as null.
        /// </summary>
        private static void SetMedisLocationScale(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.SetMedisLocationScale",
                Data = new MedisLocationScaleEntity
                {
                    ClipContent = clipContent,
                    SrcPropertiesModel = orginValue as ResizeEditPropertiesModel,
                    ChangePropertiesModel = newValue as ResizeEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// Uses the same payload type as SetMedisLocationScale, MedisLocationScaleEntity; only the
        /// Path string differs.
        /// </summary>
        private static void SetTextLocationScale(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.SetTextLocationScale",
                Data = new MedisLocationScaleEntity
                {
                    ClipContent = clipContent,
                    SrcPropertiesModel = orginValue as ResizeEditPropertiesModel,
                    ChangePropertiesModel = newValue as ResizeEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// Identical to the two methods above except for the Path it names.
        /// </summary>
        private static void SetAnimationLocationScale(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.SetAnimationLocationScale",
                Data = new MedisLocationScaleEntity
                {
                    ClipContent = clipContent,
                    SrcPropertiesModel = orginValue as ResizeEditPropertiesModel,
                    ChangePropertiesModel = newValue as ResizeEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// Sends the basic-effect change under the SetMainMediaPicBscEffect path; a model that is
        /// not a MedisBasicEditPropertiesModel goes into the payload as null.
        /// </summary>
        private static void SetMedisBasicProperties(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.SetMainMediaPicBscEffect",
                Data = new MedisBscEffectEntity
                {
                    ClipContent = clipContent,
                    SrcPropertiesModel = orginValue as MedisBasicEditPropertiesModel,
                    ChangePropertiesModel = newValue as MedisBasicEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// Reads clipContent.RawModel before sending, so it needs a non-null clip that has a
        /// RawModel.
        /// </summary>
        public static void SetClipAudioProperties(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            var path = "PTProject.SetClipAudioProperties";
            // Sound-effect clips go to the same AudioEdit path that SetAudioProperties uses for
            // AudioClipContent, but with a ClipAudioEditEntity payload; every other material type
            // keeps the SetClipAudioProperties path.
            if (clipContent.RawModel._Type == MaterialType.SoundEffect)
            {
                path = "PTProject.AudioEdit";
            }
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = path,
                Data = new ClipAudioEditEntity
                {
                    ClipContent = clipContent,
                    SrcPropertiesModel = orginValue as AudioEditPropertiesModel,
                    ChangePropertiesModel = newValue as AudioEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// Sends nothing unless both models are SpeedEditPropertiesModel. The request carries the
        /// clip's ID and TrackID rather than the clip itself, so clipContent must not be null.
        /// </summary>
        public static void SetMediaSpeedReverseProperties(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            if (!(orginValue is SpeedEditPropertiesModel orginSpeedEditPropertiesModel))
                return;
            if (!(newValue is SpeedEditPropertiesModel newSpeedEditPropertiesModel))
                return;
            // Speed is always taken from the new model and is sent even when it equals the old
            // speed.
            double speed = newSpeedEditPropertiesModel.MediaSpeed;
            // Reverse is true only when the reverse flag differs between the two models; it does
            // not carry the new flag's value. Example: old false and new true give true, old true
            // and new true give false, so an edit that changes only the speed sends false.
            bool reverse = orginSpeedEditPropertiesModel.MediaIsReverse != newSpeedEditPropertiesModel.MediaIsReverse ? true : false;
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.SetMediaSpeedReverse",
                Data = new ClipSpeedReverseEditEntity
                {
                    ID = clipContent.ID,
                    TrackId = clipContent.TrackID,
                    Speed = speed,
                    Reverse = reverse,
                }
            });
        }

        /// <summary>
        /// SavePropertyEdit calls this only after checking that both models are
        /// TextEditPropertiesModel, so on that path neither as conversion yields null.
        /// </summary>
        private static void SetTextProperties(AddClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            TextEditPropertiesModel srcTextEditPropertiesModel = orginValue as TextEditPropertiesModel;
            TextEditPropertiesModel textEditPropertiesModel = newValue as TextEditPropertiesModel;
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.TextEdit",
                Data = new TextEditEntity
                {
                    ClipContent = clipContent,
                    SrcEditProperties = srcTextEditPropertiesModel,
                    DesEditProperties = textEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// Sends both text states to the reset path; nothing calls it.
        /// </summary>
        private static void ResetTextProperties(AddClipContent clipContent, TextEditPropertiesModel orginValue, TextEditPropertiesModel newValue)
        {
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.ResetText",
                Data = new TextEditEntity
                {
                    ClipContent = clipContent,
                    SrcEditProperties = orginValue,
                    DesEditProperties = newValue
                }
            });
        }

        /// <summary>
        /// Handles audio edits on AudioClipContent clips and sends an AudioEditEntity under
        /// PTProject.AudioEdit; models that are not AudioEditPropertiesModel arrive as null.
        /// </summary>
        private static void SetAudioProperties(AudioClipContent clipContent, AbstractPropertiesModel orginValue, AbstractPropertiesModel newValue)
        {
            AudioEditPropertiesModel srcAudioEditPropertiesModel = orginValue as AudioEditPropertiesModel;
            AudioEditPropertiesModel audioEditPropertiesModel = newValue as AudioEditPropertiesModel;
            SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.AudioEdit",
                Data = new AudioEditEntity
                {
                    ClipContent = clipContent,
                    SrcEditProperties = srcAudioEditPropertiesModel,
                    DesEditProperties = audioEditPropertiesModel
                }
            });
        }

        /// <summary>
        /// The bool itself is the payload, with no wrapping entity.
        /// </summary>
        public static void SwitchPreviewEditView(bool showEdit)
        {
            var request = new RequestEntity
            {
                Path = "PTProject.SwitchPreviewEditView",
                Data = showEdit,
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// Registers a handler with the bridge through the request payload rather than asking for
        /// data. The registered lambda does not call the handler directly. It queues the handler on
        /// the application dispatcher, so the handler runs later on the UI thread, and a null
        /// handler is tolerated because of ?.Invoke.
        /// </summary>
        public static void SetMaterialEvent(Action<MaterialEventEntity> materialEvent)
        {
            var request = new RequestEntity
            {
                Path = "Material.SetBubbleTextMaterialEvent",
                Data = new SetMaterialEventEntity
                {
                    MaterialEvent = (item) =>
                    {
                        // BeginInvoke does not wait, so the code that raises the event returns
                        // before the handler runs; Application.Current must exist when an event
                        // arrives.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            materialEvent?.Invoke(item);
                        }));
                    }
                }
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }
        /// <summary>
        /// Uses the same dispatcher wrapping as SetMaterialEvent, here for download progress of the
        /// given resource type; each progress update is queued on its own.
        /// </summary>
        public static void SetDownLoadProgressUp(ResourceTypes resourceTypes,Action<DownloadEventHandleModel> downLoadProgressUp )
        {
            var request = new RequestEntity
            {
                Path = "Material.SetDownLoadProgressUp",
                Data = new DownLoadProgressUpdateSetingEntity
                {
                    Type = resourceTypes,
                    DownLoadProgressUpdate = (model) =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            downLoadProgressUp?.Invoke(model);
                        }));
                    }
                }
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// Sends only the category type; the response is not read.
        /// </summary>
        public static void LoadCategory(MaterialCategoryType categoryType)
        {
            var request = new RequestEntity
            {
                Path = "Material.LoadCategory",
                Data = new LoadCategoryEntity
                {
                    Type = categoryType,
                }
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// The sort field and sort direction default to empty strings and are passed through
        /// unchanged.
        /// </summary>
        public static void LoadCategoryItems(MaterialCategoryType categoryType, string categoryName, string sortField = "", string sortWay = "")
        {
            var request = new RequestEntity
            {
                Path = "Material.LoadCategoryItems",
                Data = new LoadCategoryItemsEntity
                {
                    Type = categoryType,
                    CategoryName = categoryName,
                    SortField = sortField,
                    SortWay = sortWay,
                }
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// Passes the resource type and the download list to the bridge as given.
        /// </summary>
        public static void Download(ResourceTypes type,List<MaterialModelProxy> dnldItems)
        {
            var request = new RequestEntity
            {
                Path = "Material.Download",
                Data = new MaterialDownloadEntity
                {
                    Type = type,
                    DnldItems = dnldItems,
                }
            };
            Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// Returns the ContentBase the bridge puts in Data, or null when Data holds anything else.
        /// </summary>
        public static ContentBase GetClipContentById(string id)
        {
            var response = SelneTro.Bridge.Entry.Instance.CallApi(new RequestEntity()
            {
                Path = "PTProject.GetClipContentById",
                Data = id
            });
            return response.Data as ContentBase;
        }
        /// <summary>
        /// 设置视图位置
        /// </summary>
        public static void ShadowControlBringToFront(bool show)
        {
            // The flag itself is the payload.
            var request = new RequestEntity
            {
                Path = "PTProject.ShadowControlBringToFront",
                Data = show,
            };
            SelneTro.Bridge.Entry.Instance.CallApi(request);
        }

        /// <summary>
        /// 截图播放器页面
        /// </summary>
        public static void TakePlayViewScreenshot()
        {
            // No Data is set, so the request carries only its Path.
            var requst = new RequestEntity
            {
                Path = "PTProject.TakePlayViewScreenshot",
            };
            SelneTro.Bridge.Entry.Instance.CallApi(requst);
        }
    }
}
