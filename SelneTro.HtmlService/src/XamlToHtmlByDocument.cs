/*
 * Writes edited items back into a clip's HTML page. It loads the existing file, or a bare skeleton
 * page when there is none. TextModel items go to SaveText, which finds or creates the textBox div
 * with the item's id, rewrites its placement, scale and line height, and replaces its lines from
 * the XAML. SVG group and item models go to SavePanel, which only updates a div that already has
 * their id. Other item types are ignored. The same document is saved to both paths.
 */
using HtmlAgilityPack;
using SelneTro.Models.Model.EditDataModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.HtmlService
{
    /// <summary>
    /// Writes the edited items back into the clip's HTML: placement of text boxes and SVG panels
    /// (matched by id) and the text of each text box from its XAML.
    /// </summary>
    public class XamlToHtmlByDocument
    {
        /// <summary>
        /// Used when no page exists yet. A zero body margin makes the percent positions count from
        /// the page edge.
        /// </summary>
        private const string Skeleton = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"/></head><body style=\"margin:0;overflow:hidden\"></body></html>";

        /// <summary>
        /// Updates the HTML at htmlPath (or a new page) and writes it to htmlPath and fullScreenPath.
        /// </summary>
        public void SaveHtml(string htmlPath, string fullScreenPath, IEnumerable<EditItemBase> items)
        {
            var doc = new HtmlDocument();
            if (File.Exists(htmlPath))
            {
                doc.Load(htmlPath);
            }
            else
            {
                doc.LoadHtml(Skeleton);
            }
            // Falls back to the document node when the page has no body.
            var body = doc.DocumentNode.SelectSingleNode("//body") ?? doc.DocumentNode;
            // A null item list changes nothing, but the page is still written out.
            foreach (var item in items ?? Enumerable.Empty<EditItemBase>())
            {
                if (item is TextModel text)
                {
                    SaveText(doc, body, text);
                }
                else if (item is SvgGroupModel || item is SvgItemModel)
                {
                    SavePanel(doc, item);
                }
            }
            doc.Save(htmlPath);
            doc.Save(fullScreenPath);
        }

        private static void SaveText(HtmlDocument doc, HtmlNode body, TextModel text)
        {
            // The box is matched by an exact class of "textBox" and the model's ID.
            var box = doc.DocumentNode.SelectSingleNode($"//div[@class='textBox'][@id='{text.ID}']");
            if (box == null)
            {
                // A new box gets an inner div of class "text", so the layer lookup below always
                // finds one for it.
                box = doc.CreateElement("div");
                box.SetAttributeValue("class", "textBox");
                box.SetAttributeValue("id", text.ID);
                box.SetAttributeValue("style", "position:absolute");
                box.AppendChild(doc.CreateElement("div")).SetAttributeValue("class", "text");
                body.AppendChild(box);
            }
            var boxStyle = HtmlStyle.Parse(box.GetAttributeValue("style", ""));
            // Left and top are written in percent, width and height in pixels; Left 12.5 gives
            // "left:12.5%".
            boxStyle.Set("left", HtmlStyle.Format(text.Left) + "%");
            boxStyle.Set("top", HtmlStyle.Format(text.Top) + "%");
            boxStyle.Set("width", HtmlStyle.Format(text.Width) + "px");
            boxStyle.Set("height", HtmlStyle.Format(text.Height) + "px");
            boxStyle.Set("transform", $"rotate({HtmlStyle.Format(text.Rotate)}deg)");
            box.SetAttributeValue("style", boxStyle.ToText());

            // The text layer is the first descendant div whose class contains "text".
            var layer = box.SelectSingleNode(".//div[contains(@class, 'text')]");
            var layerStyle = HtmlStyle.Parse(layer.GetAttributeValue("style", ""));
            layerStyle.Set("transform", $"scale({HtmlStyle.Format(text.ScaleX)}, {HtmlStyle.Format(text.ScaleY)})");
            // Line height is written only when positive; otherwise any value already in the style
            // stays.
            if (text.LineHeight > 0)
            {
                layerStyle.Set("line-height", HtmlStyle.Format(text.LineHeight));
            }
            layer.SetAttributeValue("style", layerStyle.ToText());
            // Blank content leaves the existing lines untouched.
            if (!string.IsNullOrWhiteSpace(text.SectionContent))
            {
                // Old lines are removed first so the new ones do not add to them.
                layer.RemoveAllChildren();
                foreach (var line in SectionConverter.ToHtml(text.SectionContent, doc))
                {
                    layer.AppendChild(line);
                }
            }
        }

        /// <summary>Width and height of SVG models are ratios of the clip, written as percent.</summary>
        private static void SavePanel(HtmlDocument doc, dynamic model)
        {
            // The model is dynamic, so both SVG model types are read by member name at run time. A
            // missing member throws a runtime binder exception.
            string id = model.ID;
            double left = model.Left, top = model.Top, width = model.Width, height = model.Height;
            double rotate = model.Rotate, skewX = model.SkewX, skewY = model.SkewY;
            var panel = doc.DocumentNode.SelectSingleNode($"//div[@id='{id}']");
            // Unlike text boxes, a panel missing from the page is not created.
            if (panel == null)
            {
                return;
            }
            var style = HtmlStyle.Parse(panel.GetAttributeValue("style", ""));
            style.Set("left", HtmlStyle.Format(left) + "%");
            style.Set("top", HtmlStyle.Format(top) + "%");
            // Ratios become percent: a Width of 0.25 gives "width:25%".
            style.Set("width", HtmlStyle.Format(width * 100) + "%");
            style.Set("height", HtmlStyle.Format(height * 100) + "%");
            // Replaces the whole transform with the rotation and both skews.
            style.Set("transform", $"rotate({HtmlStyle.Format(rotate)}deg) skew({HtmlStyle.Format(skewX)}deg, {HtmlStyle.Format(skewY)}deg)");
            panel.SetAttributeValue("style", style.ToText());
        }
    }
}
