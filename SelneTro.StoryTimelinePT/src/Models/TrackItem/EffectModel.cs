/*
 * Holds an effect's id and display name as a bindable view model. ConvertToEffectModel copies ID
 * and RawModel.DisplayName from an AddFilterContent, so RawModel must be non-null.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Translation;

namespace SelneTro.StoryTimelinePT.Models.TrackItem
{
    public class EffectModel: TranslationViewModel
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



        public static EffectModel ConvertToEffectModel(AddFilterContent filterContent)
        {
            return new EffectModel
            {
                Id = filterContent.ID,
                Name=filterContent.RawModel.DisplayName,
            };
        }
	}
}
