/*
 * Debounces edits in a font content text box and sends changed text to the view model as its
 * "text" property, and it records analytics when a color picker opens. Each keystroke restarts a
 * 500 ms timer. When the timer fires, the box text is compared with the last saved copy and is
 * sent only if it differs. The Loaded handler rehooks TextChanged and resets the saved copy.
 * Dispose unhooks the handlers and stops the timer.
 */
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.EditProperty;
using SelneTro.LogFactory.ITF;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.Views.ComponentViewModels
{
    /// <summary>
    /// TextBasicEditView.xaml 的交互逻辑
    /// </summary>
    public partial class TextBasicEditView : UserControl, IDisposable
    {
        /// <summary>
        /// Last text saved or set from outside. A tick whose text still equals this value sends
        /// nothing.
        /// </summary>
        private string textContent = string.Empty;
        private TextBasicEditVm _ViewModel;
        private bool isInitContent;
        private bool _needSaveUpdate = true;
        private bool _isTextFocus;
        private ILog m_logger;
        private IGAService _gAService;
        private System.Windows.Threading.DispatcherTimer _saveTimer;
        public TextBasicEditView(TextBasicEditVm textPropertyEditVM)
        {
            InitializeComponent();

            m_logger = Application.Current.GetService<ILog>();
            _gAService = Application.Current.GetService<IGAService>();
            _ViewModel = textPropertyEditVM;

            DataContext = textPropertyEditVM;
            // A burst of keys spaced under 500 ms apart produces one save, 500 ms after the last
            // key.
            _saveTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            _saveTimer.Tick += SaveTimer_Tick;
            this.Loaded += TextBasicEditView_Loaded;

            cmbTextColor.ColorPickerFinishEvent += CmbTextColor_ColorChanged;
            cmbTextHighLightColor.ColorPickerFinishEvent += CmbTextHighLightColor_ColorChanged;

            cmbTextColor.OnShowPresetColorPicker = OnShowTextColorPicker;
            cmbTextColor.OnShowMoreColorsPicker = OnShowMoreColorsPicker;
            cmbTextHighLightColor.OnShowPresetColorPicker = OnShowTextHighLightColorPicker;
            cmbTextHighLightColor.OnShowMoreColorsPicker = OnShowMoreColorsPicker;
        }

        /// <summary>
        /// Lets callers sync the saved copy after they set the text themselves, so the next tick
        /// does not send it back.
        /// </summary>
        internal void UpdateOldTextContent(string txt)
        {
            textContent = txt;
        }

        private void TextBasicEditView_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription if Loaded is raised more than
            // once. It also stops the timer, so a save still pending at that point is dropped.
            RemoveTextChangedEvent();
            AddTextChangedEvent();

            // Taking the loaded text as the baseline keeps the initial content from being saved
            // back as an edit.
            textContent = txtFontContent.Text;
        }

        #region textchange

        internal void AddTextChangedEvent()
        {
            txtFontContent.TextChanged += TxtFontContent_TextChanged;
        }

        internal void RemoveTextChangedEvent()
        {
            txtFontContent.TextChanged -= TxtFontContent_TextChanged;
            _saveTimer.Stop();
        }

        private void TxtFontContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            //取消之前定时器的计时
            _saveTimer.Stop();
            // Starting again from zero means keys at 0, 300 and 600 ms give a single tick at 1100
            // ms.
            _saveTimer.Start();
        }
        private void SaveTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause instead of every 500 ms.
            _saveTimer.Stop();
            UpdateTextContent();
        }

        private void UpdateTextContent()
        {
            string text = txtFontContent.Text;
            if (text != textContent)
            {
                textContent = text;
                _ViewModel.UpdateHtmlObjectProperty("text", text);
            }
        }

        private void OnShowTextHighLightColorPicker()
        {
            // The analytics service may have resolved to null, so each recorder checks it before
            // use.
            if (_gAService != null)
                _gAService.RecordBehavior(new EditTextHighLightColorPropertyGaModel());
        }

        private void OnShowTextColorPicker()
        {
            if (_gAService != null)
                _gAService.RecordBehavior(new EditTextColorPropertyGaModel());
        }

        private void OnShowMoreColorsPicker()
        {
            if (_gAService != null)
                _gAService.RecordBehavior(new MoreColorsGaModel());
        }

        /// <summary>
        /// Runs when the picker reports it has finished, so a color is saved once per pick and not
        /// on every hover.
        /// </summary>
        private void CmbTextHighLightColor_ColorChanged(System.Windows.Media.Color color)
        {
            _ViewModel?.SaveFontBackground();
        }

        private void CmbTextColor_ColorChanged(System.Windows.Media.Color color)
        {
            _ViewModel?.SaveFontForeground();
        }
        #endregion

        /// <summary>
        /// The timer is stopped rather than flushed, so text typed in the last 500 ms is not saved.
        /// </summary>
        public void Dispose()
        {
            this.Loaded -= TextBasicEditView_Loaded;
            _saveTimer?.Stop();
            RemoveTextChangedEvent();
            cmbTextColor.ColorPickerFinishEvent -= CmbTextColor_ColorChanged;
            cmbTextHighLightColor.ColorPickerFinishEvent -= CmbTextHighLightColor_ColorChanged;
        }
    }
}
