/*
 * Builds a button whose face is a small bordered swatch showing the selected colour, plus a popup
 * with two rows of swatch buttons and a button that opens the Windows Forms colour dialog.
 * Clicking the face runs OnShowPresetColorPicker and then opens the popup. Every pick, from a
 * swatch or from the dialog, goes through Finish. Finish closes the popup, sets SelectedColor
 * (whose change callback repaints the face) and then raises ColorPickerFinishEvent. The
 * constructor creates the swatch and the popup, and the click handlers share them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SelneTro.Translation;

namespace SelneTro.ColorPicker
{
    /// <summary>
    /// A colour button that opens theme and standard colour swatches and a "more colours" dialog;
    /// picking a colour sets <see cref="SelectedColor"/> and raises <see cref="ColorPickerFinishEvent"/> once.
    /// </summary>
    public class PresetColorPicker : ContentControl
    {
        #region Fields
        /// <summary>
        /// CreateSwatches parses each entry with ColorConverter.ConvertFromString and turns it into
        /// one swatch, using the entry's text as the tooltip.
        /// </summary>
        private static readonly string[] _themeColors = { "#FFFFFF", "#000000", "#E7E6E6", "#44546A", "#4472C4", "#ED7D31", "#A5A5A5", "#FFC000", "#5B9BD5", "#70AD47" };
        private static readonly string[] _standardColors = { "#C00000", "#FF0000", "#FFC000", "#FFFF00", "#92D050", "#00B050", "#00B0F0", "#0070C0", "#002060", "#7030A0" };
        private readonly Border _swatch;
        private readonly Popup _popup;
        #endregion

        #region Constructors
        public PresetColorPicker()
        {
            // Starts white to match the property's default, because the change callback does not
            // run for the default value. It must be assigned before anything sets SelectedColor,
            // since the callback writes to it.
            _swatch = new Border { Width = 24, Height = 16, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Background = Brushes.White };
            var button = new Button { Content = _swatch, Padding = new Thickness(2) };

            var panel = new StackPanel { Margin = new Thickness(6) };
            panel.Children.Add(new TextBlock { Text = LanguageExtend._T("PresetColorPicker_Theme_Colors") });
            panel.Children.Add(CreateSwatches(_themeColors));
            panel.Children.Add(new TextBlock { Text = LanguageExtend._T("PresetColorPicker_Standard_Colors"), Margin = new Thickness(0, 6, 0, 0) });
            panel.Children.Add(CreateSwatches(_standardColors));
            var more = new Button { Content = LanguageExtend._T("PresetColorPicker_More_Colors"), Margin = new Thickness(0, 6, 0, 0) };
            more.Click += (s, e) => ShowMoreColors();
            panel.Children.Add(more);

            // With StaysOpen false, a click outside the popup closes it without a pick, so no
            // event is raised.
            _popup = new Popup
            {
                PlacementTarget = button,
                StaysOpen = false,
                Child = new Border { Background = SystemColors.ControlBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel }
            };
            // The callback runs before the popup opens.
            button.Click += (s, e) =>
            {
                OnShowPresetColorPicker?.Invoke();
                _popup.IsOpen = true;
            };

            var root = new Grid();
            root.Children.Add(button);
            root.Children.Add(_popup);
            Content = root;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Two-way by default, so a bound source receives the picked colour. Setting an equal
        /// colour raises no change and no repaint, but Finish still raises the event.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color), typeof(PresetColorPicker),
            new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((PresetColorPicker)d)._swatch.Background = new SolidColorBrush((Color)e.NewValue)));

        /// <summary>
        /// The colour shown on the button; a pick sets it before <see cref="ColorPickerFinishEvent"/> is raised.
        /// </summary>
        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }
        #endregion

        #region Events and callbacks
        /// <summary>
        /// Raised with the colour the user picked.
        /// </summary>
        public event Action<Color> ColorPickerFinishEvent;

        /// <summary>
        /// Run when the swatches open.
        /// </summary>
        public Action OnShowPresetColorPicker { get; set; }

        /// <summary>
        /// Run when the "more colours" dialog opens.
        /// </summary>
        public Action OnShowMoreColorsPicker { get; set; }
        #endregion

        #region Private
        private UniformGrid CreateSwatches(string[] colors)
        {
            // One column per entry puts each table on a single row.
            var grid = new UniformGrid { Columns = colors.Length };
            foreach (var text in colors)
            {
                // Declared inside the loop, so each click handler captures its own colour.
                var color = (Color)ColorConverter.ConvertFromString(text);
                var swatch = new Button { Width = 18, Height = 18, Margin = new Thickness(1), Background = new SolidColorBrush(color), ToolTip = text };
                swatch.Click += (s, e) => Finish(color);
                grid.Children.Add(swatch);
            }
            return grid;
        }

        private void ShowMoreColors()
        {
            // Closes the popup before the dialog shows. ShowDialog blocks until the dialog is
            // closed.
            _popup.IsOpen = false;
            OnShowMoreColorsPicker?.Invoke();
            using (var dialog = new System.Windows.Forms.ColorDialog { FullOpen = true })
            {
                // Cancelling leaves SelectedColor as it was and raises no event.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Copies the Windows Forms colour into a WPF Color channel by channel, alpha
                    // included.
                    Finish(Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B));
                }
            }
        }

        private void Finish(Color color)
        {
            _popup.IsOpen = false;
            // Set before the event is raised, so handlers that read SelectedColor already see the
            // new colour.
            SelectedColor = color;
            ColorPickerFinishEvent?.Invoke(color);
        }
        #endregion
    }
}
