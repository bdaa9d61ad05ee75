namespace SelneTro.Models.Model
{
    /// <summary>
    /// A value with the label shown for it.
    /// </summary>
    public class LabelledValue<T>
    {
        public LabelledValue(string label, T value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; set; }
        public T Value { get; set; }
    }
}
