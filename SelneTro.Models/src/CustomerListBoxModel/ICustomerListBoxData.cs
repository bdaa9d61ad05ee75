namespace SelneTro.Models.CustomerListBoxModel
{
    /// <summary>
    /// Data source of a material list box.
    /// </summary>
    public interface ICustomerListBoxData
    {

    }
}
