/*
 * Pairs one text clip with its TextModel and derives a plain-text preview from the stored XAML.
 * The constructor copies SectionContent into XamlContent and parses it once, so later changes to
 * XamlContent do not refresh Text. BeginTime, TextNo and ClipId are read through to the clip and
 * the model on each get.
 */
using System;
using SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EditDataModel;
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Models.PropertyEdit
{
    /// <summary>
    /// XAML字体内容
    /// </summary>
    public class TextItemModel: ViewModelBase
    {
        /// <summary>
        /// 所属的轨道片段
        /// </summary>
        public AddClipContent ClipContent { get; set; }

        public TextModel TextModel { get; set; }

        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                SetProperty(ref _text, value);
            }
        }

        private string _header;

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        private string _xamlContent;

        public string XamlContent
        {
            get { return _xamlContent; }
            set
            {
                SetProperty(ref _xamlContent, value);
            }
        }

        public int BeginTime=> ClipContent.BeginTime;

        public int TextNo => TextModel.TextNo;

        /// <summary>
        /// Setting Index also rebuilds Header; for example, 3 gives "第3段文字". Index itself raises no
        /// notification, and Header is set through its own setter.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                Header = string.Format("第{0}段文字", _index);
            }
        }

        private int _index = 0;

        public string ClipId => ClipContent.ID;

        public TextItemModel(AddClipContent clipContent, TextModel textModel)
        {
            ClipContent = clipContent;
            TextModel = textModel;
            _xamlContent = textModel.SectionContent;
            SetTextContent();
        }

        /// <summary>
        /// Loads XamlContent into a fresh FlowDocument and reads all of it through a TextRange
        /// running from ContentStart to ContentEnd. It then drops one trailing Environment.NewLine,
        /// so "Hi" followed by a newline becomes "Hi", while inner line breaks stay.
        /// </summary>
        private void SetTextContent()
        {
            System.Windows.Documents.FlowDocument doc = new System.Windows.Documents.FlowDocument();
            doc.LoadXaml(XamlContent);
            System.Windows.Documents.TextRange range = new System.Windows.Documents.TextRange(doc.ContentStart, doc.ContentEnd);
            string txt = range.Text;
            if (txt.EndsWith(Environment.NewLine))
            {
                //按现有样式设定是会自动换行的
                txt = txt.Remove(txt.Length - Environment.NewLine.Length, Environment.NewLine.Length);
            }
            Text = txt;
        }
    }
}
