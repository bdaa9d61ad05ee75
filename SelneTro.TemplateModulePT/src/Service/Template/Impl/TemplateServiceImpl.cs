/*
 * Forwards template-editing commands to the shared Entry bridge under PTProject paths, packing
 * arguments into request entities where a call needs more than one value. Only
 * LoadTemplateMediaTextSegments reads the response; every other method discards it and returns
 * nothing. Request paths do not always match method names, e.g. ReplaceMedia and TrimMedia go to
 * ReplaceTemplateMedia and TrimTemplateMedia.
 */
using SelneTro.Bridge;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using System.Collections.Generic;

namespace SelneTro.TemplateModulePT.Service.Template.Impl
{
    public class TemplateServiceImpl : ITemplateService
    {
        void ITemplateService.EnterTemplateModel()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.EnterTemplateModel" });
        }

        void ITemplateService.ExitTemplateModel()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.ExitTemplateModel" });
        }

        /// <summary>
        /// Only the category type is sent and nothing is returned, so a caller such as
        /// AudioMaterialView just triggers the load.
        /// </summary>
        void ITemplateService.LoadTemplateMaterialCategory(MaterialCategoryType categoryType)
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.LoadTemplateMaterialCategory", Data = categoryType });
        }

        void ITemplateService.LoadTemplateMaterialCategoryItems(MaterialCategoryType categoryType, string categoryName)
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.LoadTemplateMaterialCategoryItems", Data = new LoadCategoryItemsEntity { CategoryName = categoryName, Type = categoryType } });
        }

        void ITemplateService.OpenTemplate(string templateProjectFile)
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.OpenTemplate", Data = templateProjectFile });
        }

        void ITemplateService.SetTemplateTrackEvent(RegisterProfessionalTrackEventEntity trackEvent)
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.SetTemplateTrackEvent", Data = trackEvent });
        }

        /// <summary>
        /// Code is not checked: the result is null when Data is null or is not a
        /// List&lt;AddClipContent&gt;, so callers must handle null.
        /// </summary>
        List<AddClipContent> ITemplateService.LoadTemplateMediaTextSegments()
        {
            var result = Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.LoadTemplateMediaTextSegments" });
            return result.Data as List<AddClipContent>;
        }

        /// <summary>
        /// trimLeft and trimRight are sent unchanged alongside the clip id and the replacement
        /// material.
        /// </summary>
        void ITemplateService.ReplaceMedia(string clipId, MaterialModel material, int trimLeft, int trimRight)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.ReplaceTemplateMedia",
                Data = new ReplaceTemplateMediaEntity
                {
                    Id = clipId,
                    Material = material,
                    TrimLeft = trimLeft,
                    TrimRight = trimRight
                }
            });
        }

        /// <summary>
        /// inVal and duration are sent as given, with no check here that duration is positive.
        /// </summary>
        void ITemplateService.TrimMedia(string clipId, string trackId, int inVal, int duration)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.TrimTemplateMedia",
                Data = new TrimTemplateMediaEntity
                {
                    ClipId = clipId,
                    TrackId = trackId,
                    InVal = inVal,
                    Duration = duration
                }
            });
        }

        /// <summary>
        /// oldValue goes out as SrcEditProperties and newValue as DesEditProperties; swapping the
        /// arguments would swap them in the request.
        /// </summary>
        void ITemplateService.TextEdit(AddClipContent clipContent, TextEditPropertiesModel oldValue, TextEditPropertiesModel newValue)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.TextEdit",
                Data = new TextEditEntity
                {
                    ClipContent = clipContent,
                    SrcEditProperties = oldValue,
                    DesEditProperties = newValue
                }
            });
        }

        /// <summary>
        /// clipId defaults to null and is sent as SingleSelectedId, so a call without it sends no
        /// selected clip id.
        /// </summary>
        void ITemplateService.UpdatePreviewEdit(int frame, string clipId = null)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "PTProject.UpdatePreviewEdit",
                Data = new PtUpdatePreviewEditEntity
                {
                    CurrentFrameIndex = frame,
                    SingleSelectedId = clipId
                }
            });
        }
    }
}
