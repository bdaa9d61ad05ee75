namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public enum EmptyType
    {
        /// <summary>
        /// 选择的是空白画布
        /// </summary>
        NoMaterial,
        /// <summary>
        /// 选择多项
        /// </summary>
        MultipleSelected,
        /// <summary>
        /// The selected item cannot be found.
        /// </summary>
        Notfound,
    }
}
