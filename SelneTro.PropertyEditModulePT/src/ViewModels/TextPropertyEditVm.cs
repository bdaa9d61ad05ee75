/*
 * Text clip editor made of tabs: a basic tab always, and a bubble tab only when the clip's raw
 * model is default text. The tabs are built in the constructor, with the first one selected, but
 * the editor is only usable after Initialize is awaited. That call reports the basic tab's async
 * setup result. Updates for the same clip ID go to every tab, and the segment-aware overload hands
 * the segment index to the basic tab alone.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class TextPropertyEditVm : PropertyEditBase
    {
        private ObservableCollection<PropertyEditBase> _textEditProperties = new ObservableCollection<PropertyEditBase>();
        private PropertyEditBase _currentEditProperty;
        private TextBasicEditVm _textBasicEditVm;
        private TextBubbleEditVm _textBubbleEditVm;
        private AddClipContent _clipContent;

        public TextPropertyEditVm(AddClipContent clipContent, ILog logger, TextSegmentDataModel textDataModel) : base(logger, clipContent)
        {
            this.TitleKey = "PropertyEdit_Text_Property";
            this.ElementType = TimeLineItemType.Text;
            _clipContent = clipContent;
            // Runs in the constructor so the tabs exist before Initialize is called on the basic
            // tab.
            this.Init(textDataModel);
        }

        public ObservableCollection<PropertyEditBase> TextEditProperties => _textEditProperties;

        public PropertyEditBase CurrentEditProperty
        {
            get => this._currentEditProperty;
            set => SetProperty(ref _currentEditProperty, value);
        }

        public override object EditContainer => new TextPropertyEditView()
        {
            DataContext = this
        };

        internal void UpdatePropertyValue(object editClip, int? segmentIndex)
        {
            // An update is ignored unless it is an AddClipContent with the same ID as the clip
            // this editor was built for.
            if (!(editClip is AddClipContent content) || this._clipContent.ID != content.ID)
            {
                return;
            }
            foreach (var item in _textEditProperties)
            {
                // Only the basic tab takes a segment index; the others are refreshed with the clip
                // alone.
                if (item is TextBasicEditVm textBasicEditVm)
                {
                    textBasicEditVm.UpdatePropertyValue(content, segmentIndex);
                }
                else
                {
                    item.UpdatePropertyValue(content);
                }
            }
        }
        public override void UpdatePropertyValue(object editClip)
        {
            if (!(editClip is AddClipContent content) || this._clipContent.ID != content.ID)
            {
                return;
            }
            foreach (var item in _textEditProperties)
            {
                item.UpdatePropertyValue(content);
            }
        }

        private void Init(TextSegmentDataModel textDataModel)
        {
            _textBasicEditVm = new TextBasicEditVm(_clipContent, this.Logger, textDataModel);
            // The bubble tab exists only for default text; otherwise the tab list holds just the
            // basic tab.
            if (_clipContent.RawModel.IsDefaultText)
            {
                _textBubbleEditVm = new TextBubbleEditVm(logger: this.Logger, editClip: _clipContent);
            }
            this._textEditProperties.Add(_textBasicEditVm);
            if (_textBubbleEditVm != null)
            {
                this._textEditProperties.Add(_textBubbleEditVm);
            }
            // The basic tab is always added first, so it is the tab selected at start.
            this.CurrentEditProperty = this._textEditProperties.First();
        }
        public async Task<bool> Initialize() 
        {
            // Only the basic tab has async setup here; false tells PropertyEditVM not to show this
            // editor.
            return await this._textBasicEditVm.Initialize();
        }
    }
}
