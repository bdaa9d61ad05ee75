/*
 * Lists five kinds of object, numbered from zero in declaration order.
 */
namespace SelneTro.PropertyEditModulePT.Models
{
    public enum ObjectType
    {
        Image,
        Animation,
        TextVideoHeader,
        Effect,
        TemplateText,
    }
}
