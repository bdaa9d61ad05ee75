/*
 * Binds the text formatting held by a FontEditManagement to WPF. Alignment, family, size, bold,
 * italic, line spacing, foreground, background and opacity each read from and write straight to
 * the manager, while the lists supply the combo-box choices. Colours are exchanged as indexes into
 * a fixed palette. Opacity lives in the foreground brush's alpha channel, so the colour-index and
 * opacity setters each keep the other's part. When the manager reports a changed selected item or
 * text selection, every bound property is re-announced so the view reads fresh values.
 */
using SelneTro.LogFactory;
using SelneTro.Models.Base;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.MVVM;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// With no manager, the alignment, bold and italic getters return false, the string getters
    /// return null, and every setter does nothing.
    /// </summary>
    class FontStyleVM : ViewModelBase
    {
        /// <summary>
        /// The three alignment flags act as a radio group. The getter compares the alignment's enum
        /// name. Only a true assignment changes the manager, so the false that a deselected button
        /// writes back leaves the new alignment in place.
        /// </summary>
        public bool IsFontAlignLeft
        {
            get => this.fontEditManagement?.FontAlignment.ToString() == "Left";
            set
            {
                if (value)
                {
                    if (this.fontEditManagement != null)
                        this.fontEditManagement.FontAlignment = System.Windows.TextAlignment.Left;
                }
            }
        }
        /// <summary>
        /// Same radio-group rule as IsFontAlignLeft.
        /// </summary>
        public bool IsFontAlignRight
        {
            get => this.fontEditManagement?.FontAlignment.ToString() == "Right";
            set
            {
                if (value)
                {
                    if (this.fontEditManagement != null)
                        this.fontEditManagement.FontAlignment = System.Windows.TextAlignment.Right;
                }
            }
        }
        /// <summary>
        /// Same radio-group rule as IsFontAlignLeft.
        /// </summary>
        public bool IsFontAlignCenter
        {
            get => this.fontEditManagement?.FontAlignment.ToString() == "Center";
            set
            {
                if (value)
                {
                    if (this.fontEditManagement != null)
                        this.fontEditManagement.FontAlignment = System.Windows.TextAlignment.Center;
                }
            }
        }
        public string FontFamily
        {
            get => this.fontEditManagement?.FontFamily;
            set
            {
                if (this.fontEditManagement != null)
                    this.fontEditManagement.FontFamily = value;
            }
        }
        public int FontForegroundIndex
        {
            get
            {
                // Brush text is lowercased to match the lowercase palette values; a missing brush
                // falls back to the text of the last palette entry.
                string foreground = fontEditManagement?.Foreground?.ToString()?.ToLower();
                if (foreground == null)
                    foreground = "#ffffffff";
                // Characters 3 to 8 are the RRGGBB digits of the #AARRGGBB text. Forcing the alpha
                // to ff lets a translucent foreground still match its opaque palette entry:
                // #80112754 becomes #ff112754, which is index 33.
                foreground = "#ff" + foreground.Substring(3, 6);
                // FindIndex returns -1 when the colour is not in the palette.
                return FontForegroundList.FindIndex(t => t.SelectedValue == foreground);
            }
            set
            {
                // A negative index, such as the -1 the getter reports for an unmatched colour, is
                // ignored.
                if (value >= 0 && this.fontEditManagement != null)
                {
                    System.Windows.Media.Color originalColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.
                        ConvertFromString(fontEditManagement?.Foreground?.ToString()?.ToLower());
                    System.Windows.Media.Color selectColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.
                        ConvertFromString(FontForegroundList[value].SelectedValue);
                    // Only the RGB comes from the palette, and the current alpha is kept so that
                    // choosing a colour does not reset Opacity. A current alpha of 80 plus palette
                    // #ff112754 gives #80112754.
                    selectColor.A = originalColor.A;
                    this.fontEditManagement.Foreground = new SolidColorBrush(selectColor);
                }
            }
        }

        public int BackgroundIndex
        {
            get
            {
                // A missing brush leaves the text null, which matches no entry.
                string background = fontEditManagement?.Background?.ToString().ToLower();
                int index = BackgroundList.FindIndex(t => t.SelectedValue == background);
                // Any background not in the list reports the last index, which is the transparent
                // item that InitiData appends after the palette.
                if (index < 0)
                    index = BackgroundList.Count - 1;
                return index;
            }
            set
            {
                if (value >= 0 && this.fontEditManagement != null)
                {
                    // The brush is rebuilt from the chosen item's value text and replaces the
                    // manager's Background.
                    System.Windows.Media.Color selectColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.
                        ConvertFromString(BackgroundList[value].SelectedValue);
                    this.fontEditManagement.Background = new SolidColorBrush(selectColor);
                }
            }
        }

        public bool FontIsBold
        {
            get => this.fontEditManagement?.FontIsBold ?? false;
            set
            {
                if (this.fontEditManagement != null)
                    this.fontEditManagement.FontIsBold = value;
            }
        }

        public bool FontIsItalic
        {
            get => this.fontEditManagement?.FontIsItalic ?? false;
            set
            {
                if (this.fontEditManagement != null)
                    this.fontEditManagement.FontIsItalic = value;
            }
        }

        public string FontLineSpacing
        {
            get 
            {
                double value = this.fontEditManagement.FontLineSpacing;
                // Double.NaN is the manager's marker for automatic spacing and is shown as the
                // text auto. Other values use the invariant culture, so 1.5 never becomes 1,5.
                if (Double.IsNaN(value))
                    return "auto";
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                if (this.fontEditManagement != null)
                {
                    // Any text other than "auto" must parse as a number in the invariant culture, or
                    // Double.Parse throws.
                    double cal = (value == "auto") ? Double.NaN : Double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    this.fontEditManagement.FontLineSpacing = cal;
                }
            }
        }
        public string FontSize
        {
            get => this.fontEditManagement?.FontSize;
            set
            {
                if (this.fontEditManagement != null)
                    this.fontEditManagement.FontSize = value;
            }
        }

        public double Opacity
        {
            get
            {
                var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.
                    ConvertFromString(fontEditManagement?.Foreground?.ToString()?.ToLower());
                // Alpha 0 to 255 maps to 0 to 1, so alpha 128 reads as about 0.502.
                return (double)color.A / 255.0;
            }
            set
            {
                // Expects a value from 0 to 1; only negatives are rejected here.
                if (value >= 0 && this.fontEditManagement != null)
                {
                    System.Windows.Media.Color selectColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.
                       ConvertFromString(fontEditManagement?.Foreground?.ToString()?.ToLower());
                    // The cast truncates: 0.5 gives 127.5 and stores 127, so a read back returns
                    // about 0.498, not exactly 0.5. The RGB is kept from the current brush.
                    selectColor.A = (byte)(value * 255.0);
                    var brush = new SolidColorBrush(selectColor);
                    this.fontEditManagement.Foreground = brush;
                }
            }
        }

        /// <summary>
        /// Read-only; both change handlers raise its change notification.
        /// </summary>
        public string FontContent { get => this.fontEditManagement?.FontContent; }

        /// <summary>
        /// Combo-box sources are built once in InitiData, and their private setters keep them fixed
        /// after construction.
        /// </summary>
        public List<CoustomerComboBoxItem> FontFamilyList { get; private set; }
        public List<CoustomerComboBoxItem> LetterSpacingList { get; private set; }
        public List<CoustomerComboBoxItem> LineSpacingList { get; private set; }
        public List<CoustomerComboBoxItem> FontSizeList { get; private set; }
        public List<CoustomerComboBoxItem> FontForegroundList { get; private set; }
        /// <summary>
        /// Holds the foreground palette followed by one transparent item; BackgroundIndex depends
        /// on that order.
        /// </summary>
        public List<CoustomerComboBoxItem> BackgroundList { get; private set; }

        public ICommand DeleteCommand { get; private set; }
        /// <summary>
        /// Raw values for the size, line-spacing and letter-spacing lists; each value becomes both
        /// the text and the value of its item.
        /// </summary>
        int[] _Size_comboBoxEditData = { 8, 10, 12, 14, 16, 18, 20, 22, 24, 28, 32, 36, 40, 44, 48, 56,
                                                62, 64, 68, 72, 80 };
        string[] _Line_comboBoxEditData = { "1", "1.5", "2", "2.5", "3" };
        int[] _Letter_comboBoxEditData = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 14, 16, 18, 20, 25, 30, 35, 40, 50 };
        private string imagePath = string.Empty;
        private string _EditHTMLPath = string.Empty;

        private string _FilterID = string.Empty;

        /// <summary>
        /// The manager that every property reads and writes; it is assigned once in the
        /// constructor.
        /// </summary>
        private FontEditManagement fontEditManagement;

        private static object fontEditKey = new object();
        private SelneTro.LogFactory.ITF.ILog m_logger;

        /// <summary>
        /// The lists are built before the manager is stored. The manager must be non-null because
        /// its two events are subscribed straight away.
        /// </summary>
        public FontStyleVM(FontEditManagement fontEditManagement, SelneTro.LogFactory.ITF.ILog in_logger)
        {
            this.m_logger = in_logger;
            InitCommand();
            InitiData();
            this.fontEditManagement = fontEditManagement;
            this.fontEditManagement.SelectionItemChanged += FontEditManagement_SelectionItemChanged;
            this.fontEditManagement.TextSelectionChanged += FontEditManagement_TextSelectionChanged;
        }
        private void InitCommand()
        {
            this.DeleteCommand = new CommandBase(ExecuteDeleteCommand);
        }
        /// <summary>
        /// Clears the text of the manager's selected item. Any exception, including one caused by
        /// there being no selected item, is logged and not rethrown.
        /// </summary>
        void ExecuteDeleteCommand(object param)
        {
            try
            {
                this.fontEditManagement.SelectItem.ClearText();
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.Message, err);
            }
        }
        /// <summary>
        /// Re-announces every bound property plus FontContent so the panel shows the formatting of
        /// the newly selected item. Errors are logged with the stack trace instead of propagating
        /// into the manager's event.
        /// </summary>
        private void FontEditManagement_SelectionItemChanged(object sender, EventArgs e)
        {
            try
            {
                this.NotifyPropertyChanged();
                OnPropertyChanged("FontContent");
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.StackTrace, err);
            }
        }

        /// <summary>
        /// Same refresh as for a changed item, run when the text selection inside the item moves.
        /// </summary>
        private void FontEditManagement_TextSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                this.NotifyPropertyChanged();
                OnPropertyChanged("FontContent");
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.StackTrace, err);
            }
        }
       
        /// <summary>
        /// Font family names kept out of FontFamilyList; the match is exact and case-sensitive.
        /// </summary>
        List<string> GetNoSuppertFonts()
        {
            return new List<string>()
{ "Bookshelf Symbol 7", "HoloLens MDL2 Assets", "Marlett", "MS Outlook", "MS Reference Specialty", "MT Extra", "Segoe MDL2 Assets",
"TeamViewer15", "Webdings", "Wingdings", "Wingdings 2", "Wingdings 3", "NumberOnly" };
        }
        private void InitiData()
        {
            try
            {
                this.FontFamilyList = new List<CoustomerComboBoxItem>();
                // Reads the installed families through System.Drawing, so the list reflects the
                // fonts present when this view model is built.
                var installedFontCollection = new InstalledFontCollection();
                var fontFamilyCollection = installedFontCollection.Families;
                List<string> no_support_fonts = this.GetNoSuppertFonts();
                foreach (var fontFamily in fontFamilyCollection.ToArray())
                {
                    if (!no_support_fonts.Exists(t => t == fontFamily.Name))
                    {
                        FontFamilyList.Add(new CoustomerComboBoxItem(fontFamily.Name, fontFamily.Name));
                    }
                }

                // 49 entries whose text and value are identical; 48 is only the initial capacity.
                // Values must stay lowercase with an ff alpha, or FontForegroundIndex cannot match
                // them.
                this.FontForegroundList = new List<CoustomerComboBoxItem>(48)
{
    new CoustomerComboBoxItem("#ffbbd7f2", "#ffbbd7f2"),
    new CoustomerComboBoxItem("#ffc8bbf2", "#ffc8bbf2"),
    new CoustomerComboBoxItem("#fff1bbf2", "#fff1bbf2"),
    new CoustomerComboBoxItem("#fff19ddd", "#fff19ddd"),
    new CoustomerComboBoxItem("#fff2bbc9", "#fff2bbc9"),
    new CoustomerComboBoxItem("#fff2d6bb", "#fff2d6bb"),
    new CoustomerComboBoxItem("#ffe5f2bb", "#ffe5f2bb"),
    new CoustomerComboBoxItem("#ffbbf2bb", "#ffbbf2bb"),
    new CoustomerComboBoxItem("#ffbbf2e4", "#ffbbf2e4"),
    new CoustomerComboBoxItem("#ff6aace2", "#ff6aace2"),
    new CoustomerComboBoxItem("#ff826ae2", "#ff826ae2"),
    new CoustomerComboBoxItem("#ffdc6ae2", "#ffdc6ae2"),
    new CoustomerComboBoxItem("#ffe26a8e", "#ffe26a8e"),
    new CoustomerComboBoxItem("#ffe2a06a", "#ffe2a06a"),
    new CoustomerComboBoxItem("#ffcae26a", "#ffcae26a"),
    new CoustomerComboBoxItem("#ff70e26a", "#ff70e26a"),
    new CoustomerComboBoxItem("#ff6ae2be", "#ff6ae2be"),
    new CoustomerComboBoxItem("#ff447bdc", "#ff447bdc"),
    new CoustomerComboBoxItem("#ff6544bc", "#ff6544bc"),
    new CoustomerComboBoxItem("#ffbc44b8", "#ffbc44b8"),
    new CoustomerComboBoxItem("#ffbc445f", "#ffbc445f"),
    new CoustomerComboBoxItem("#ffbc8344", "#ffbc8344"),
    new CoustomerComboBoxItem("#ff9bbc44", "#ff9bbc44"),
    new CoustomerComboBoxItem("#ff44bc47", "#ff44bc47"),
    new CoustomerComboBoxItem("#ff44bca1", "#ff44bca1"),
    new CoustomerComboBoxItem("#ff144791", "#ff144791"),
    new CoustomerComboBoxItem("#ff3e1491", "#ff3e1491"),
    new CoustomerComboBoxItem("#ff911485", "#ff911485"),
    new CoustomerComboBoxItem("#ff911428", "#ff911428"),
    new CoustomerComboBoxItem("#ff915e14", "#ff915e14"),
    new CoustomerComboBoxItem("#ff669114", "#ff669114"),
    new CoustomerComboBoxItem("#ff149120", "#ff149120"),
    new CoustomerComboBoxItem("#ff14917d", "#ff14917d"),
    new CoustomerComboBoxItem("#ff112754", "#ff112754"),
    new CoustomerComboBoxItem("#ff2d1154", "#ff2d1154"),
    new CoustomerComboBoxItem("#ff541148", "#ff541148"),
    new CoustomerComboBoxItem("#ff541116", "#ff541116"),
    new CoustomerComboBoxItem("#ff543e11", "#ff543e11"),
    new CoustomerComboBoxItem("#ff385411", "#ff385411"),
    new CoustomerComboBoxItem("#ff11541d", "#ff11541d"),
    new CoustomerComboBoxItem("#ff11544f", "#ff11544f"),
    new CoustomerComboBoxItem("#ff000000", "#ff000000"),
    new CoustomerComboBoxItem("#ff292929", "#ff292929"),
    new CoustomerComboBoxItem("#ff4c4c4c", "#ff4c4c4c"),
    new CoustomerComboBoxItem("#ff707070", "#ff707070"),
    new CoustomerComboBoxItem("#ff949494", "#ff949494"),
    new CoustomerComboBoxItem("#ffb8b8b8", "#ffb8b8b8"),
    new CoustomerComboBoxItem("#ffdbdbdb", "#ffdbdbdb"),
    new CoustomerComboBoxItem("#ffffffff", "#ffffffff"),
};
                // Copies the palette and appends a transparent item. That item must stay last,
                // because BackgroundIndex falls back to the last index.
                this.BackgroundList = new List<CoustomerComboBoxItem>(this.FontForegroundList);
                this.BackgroundList.Add(new CoustomerComboBoxItem(string.Empty, Colors.Transparent.ToString()));

                this.FontSizeList = new List<CoustomerComboBoxItem>();
                for (int i = 0; i < this._Size_comboBoxEditData.Length; i++)
                {
                    this.FontSizeList.Add(new CoustomerComboBoxItem(this._Size_comboBoxEditData[i].ToString(),
                        this._Size_comboBoxEditData[i].ToString()));
                }

                this.LetterSpacingList = new List<CoustomerComboBoxItem>();
                for (int i = 0; i < this._Letter_comboBoxEditData.Length; i++)
                {
                    this.LetterSpacingList.Add(new CoustomerComboBoxItem(this._Letter_comboBoxEditData[i].ToString(),
                         this._Letter_comboBoxEditData[i].ToString()));
                }

                this.LineSpacingList = new List<CoustomerComboBoxItem>();
                for (int i = 0; i < this._Line_comboBoxEditData.Length; i++)
                {
                    this.LineSpacingList.Add(new CoustomerComboBoxItem(this._Line_comboBoxEditData[i].ToString(),
                         this._Line_comboBoxEditData[i].ToString()));
                }


            }
            catch (Exception err)
            {
                // A failure anywhere above stops the remaining lists from being built, leaving
                // them null.
                this.m_logger.Log(LogFactory.LogType.Error, err.StackTrace, err);
            }
        }
        /// <summary>
        /// Raises a change for every bound formatting property; FontContent is raised separately by
        /// the event handlers.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            try
            {
                OnPropertyChanged("IsFontAlignLeft");
                OnPropertyChanged("IsFontAlignRight");
                OnPropertyChanged("IsFontAlignCenter");
                OnPropertyChanged("FontFamily");
                OnPropertyChanged("FontIsBold");
                OnPropertyChanged("FontIsItalic");
                OnPropertyChanged("FontLineSpacing");
                OnPropertyChanged("FontSize");
                OnPropertyChanged("FontForegroundIndex");
                OnPropertyChanged("BackgroundIndex");
                OnPropertyChanged("Opacity");
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.Message, err);
            }
        }
    }
}
