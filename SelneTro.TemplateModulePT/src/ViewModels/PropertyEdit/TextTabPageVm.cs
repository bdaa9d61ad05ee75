/*
 * Text tab of the property editor: it collects the text elements of a set of clips, lists them in
 * order, and hands text edits to the template service as before and after snapshots. SetSegments
 * turns each clip's cached HTML file into edit items and keeps the TextModel ones. EnterEdit reads
 * the current item's HTML files into the old snapshot. SaveTextEdit reads them again into the new
 * one, so EnterEdit has to run first for the same clip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using SelneTro.LogFactory.ITF;
using SelneTro.Common.Base;
using SelneTro.TemplateModulePT.Models.PropertyEdit;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EditDataModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.TemplateModulePT.Service;

namespace SelneTro.TemplateModulePT.ViewModels.PropertyEdit
{
    public class TextTabPageVm : PropertyEditTabModel
    {
        private ObservableCollection<TextItemModel> _textItems;

        public ObservableCollection<TextItemModel> TextItems
        {
            get => _textItems;
            private set => SetProperty(ref _textItems, value);
        }

        public TextItemModel CurrentItemModel { get; set; }

        private TextEditPropertiesModel _oldEditPropertiesModel;
        private TextEditPropertiesModel _newEditPropertiesModel;
        private ILog _logger;

        public TextTabPageVm(string header, FrameworkElement content, string icon) : base(header, content, icon)
        {
            _logger = Application.Current.GetService<ILog>();
            TextItems = new ObservableCollection<TextItemModel>();
            // The given view content binds to this tab object.
            content.DataContext = this;
        }

        public void RefreshEdit()
        {
        }

        public void SetSegments(List<AddClipContent> segments)
        {
            // All items are gathered before any are added to TextItems, so if one clip's file is
            // missing and LoadTextModel throws, nothing is added. TextItems is not cleared here,
            // so a second call adds to what is already there and starts numbering again at 1.
            var textModels = new List<TextItemModel>();
            foreach (var segment in segments)
            {
                var list = LoadTextModel(segment);
                foreach (var textModel in list)
                {
                    textModels.Add(new TextItemModel(segment, textModel));
                }
            }

            int index = 0;
            // Index is 1-based and follows the order given by BeginTime + TextNo.
            foreach (var textItemModel in textModels.OrderBy(t => t.BeginTime + t.TextNo))
            {
                index += 1;
                textItemModel.Index = index;
                TextItems.Add(textItemModel);
            }
        }

        private List<TextModel> LoadTextModel(AddClipContent clipContent)
        {
            var result = new List<TextModel>();
            // The cache file is named by the clip ID plus ".HTML"; if it is absent, the method
            // throws instead of returning an empty list.
            string file = Path.Combine(PathUtils.TempFilesCachPath, clipContent.ID + ".HTML");
            if (File.Exists(file) == false)
            {
                throw new InvalidOperationException("File is not Exists");
            }

            var converter = Application.Current.GetService<IHtmlToXamlConverter>();
            IEnumerable<EditItemBase> textModels = converter.Converter(file);
            result.AddRange(textModels.Where(t => t is TextModel).OfType<TextModel>());

            return result;
        }

        public void EnterEdit()
        {
            _oldEditPropertiesModel = GetProperty(CurrentItemModel.ClipId);
        }

        public void SaveTextEdit(TextItemModel textModel)
        {
            // The new snapshot is read even when the clip check below fails, but it is only sent
            // to the template service when the saved item has the same clip as CurrentItemModel.
            _newEditPropertiesModel = GetProperty(textModel.ClipId);
            if (CurrentItemModel?.ClipId == textModel ?.ClipId)
            {
                SingletonBase<ServiceFactory>.Instance.TemplateService.TextEdit(textModel.ClipContent, _oldEditPropertiesModel, _newEditPropertiesModel);
            }
        }

        /// <summary>
        /// Missing files give empty strings, not an error. A clip with no "_fullscreen.HTML" file
        /// therefore yields an empty fullscreen part.
        /// </summary>
        private TextEditPropertiesModel GetProperty(string id)
        {
            string file = Path.Combine(PathUtils.TempFilesCachPath, id + ".HTML");
            string fullScreenFile = Path.Combine(PathUtils.TempFilesCachPath, id + "_fullscreen.HTML");
            string htmlContent = string.Empty;
            string fullScreenHtmlContent = string.Empty;
            if (File.Exists(file))
            {
                htmlContent = File.ReadAllText(file);
            }

            if (File.Exists(fullScreenFile))
            {
                fullScreenHtmlContent = File.ReadAllText(fullScreenFile);
            }

            return new TextEditPropertiesModel(htmlContent, fullScreenHtmlContent);
        }
    }
}
