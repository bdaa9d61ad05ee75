/*
 * Holds a filter's id and display name as a bindable view model, with change notification on both
 * properties.
 */
using SelneTro.Common.Base;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class FilterModel: TranslationViewModel
    {         
        private string _id;
        private string _name;


        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Copies ID and RawModel.DisplayName from the content. RawModel must not be null, since it
        /// is dereferenced while the object is being built.
        /// </summary>
        public static FilterModel ConvertToFilterModel(AddFilterContent filterContent)
        {
            return new FilterModel
            {
                Id = filterContent.ID,
                Name=filterContent.RawModel.DisplayName,
            };
        }
	}
}
