/*
 * Holds the top-level XAML elements built from a flow document. ToString writes each element's
 * markup back to back with no enclosing root, so a tree with two sections yields two root
 * elements.
 */
using System.Collections.Generic;
using System.Text;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    internal class XamlDocument
    {
        public List<XamlElement> Elements { get; set; } = new List<XamlElement>();

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            //<Section xml:space="preserve" Background="Transparent" FontFamily="HGGothicE|HGGothicE" Foreground="#FFFFFFFF" 
            //FontSize="68.76" TextAlignment="Left" FontStyle="Normal" FontWeight="Normal">
            foreach (var element in Elements)
            {
                builder.Append(element.ToString());
            }
            return builder.ToString();
        }
        
    }
}
