/*
 * Carries one finished property edit through a WPF routed event: the element type, the edited clip
 * object, and the properties model before and after the change. Only code in this assembly can set
 * these values.
 */
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using System.Windows;

namespace SelneTro.PropertyEditModulePT
{
    public class EditCompletedEventArgs : RoutedEventArgs
    {
        public EditCompletedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public TimeLineItemType ElementType { get; internal set; }
        public object ClipContent { get; internal set; }
        public AbstractPropertiesModel OrginValue { get; internal set; }
        public AbstractPropertiesModel NewValue { get; internal set; }
    }
}
