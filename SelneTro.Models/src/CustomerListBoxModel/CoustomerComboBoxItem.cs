namespace SelneTro.Models.CustomerListBoxModel
{
    /// <summary>
    /// An item of a combo box: the text shown and the value selected.
    /// </summary>
    public class CoustomerComboBoxItem
    {
        public CoustomerComboBoxItem(string displayValue, string selectedValue)
        {
            DisplayValue = displayValue;
            SelectedValue = selectedValue;
        }

        public string DisplayValue { get; set; }
        public string SelectedValue { get; set; }
    }
}
