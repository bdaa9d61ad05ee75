/*
 * Turns canvas items into edit models. ConverterBy maps a sequence through ConvertToEditItem.
 * ConvertToEditItem picks one of three CreateEditItem overloads by the item's runtime type and
 * yields null for any other type. Text items carry their Html positions and sizes as given, plus
 * text data. Both SVG kinds store width and height as fractions of their basic size.
 */
namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    using System.Collections.Generic;
    using SelneTro.Controls;
    using SelneTro.Models.Model.EditDataModel;

    internal static class CanvasItemExtensions
    {
        /// <summary>
        /// Runs eagerly and drops every item that ConvertToEditItem maps to null, so unsupported
        /// item types vanish from the result. An empty input yields an empty list.
        /// </summary>
        public static IEnumerable<EditItemBase> ConverterBy(this IEnumerable<CanvasItem> itemList)
        {
            var modelList = new List<EditItemBase>();
            foreach (var item in itemList)
            {
                var model = item.ConvertToEditItem();
                if (model != null)
                {
                    modelList.Add(model);
                }
            }

            return modelList;
        }

        /// <summary>
        /// Type checks run in the order font, SVG, SVG group, and the first match wins. Any other
        /// type, or a null item, leaves the result null.
        /// </summary>
        public static EditItemBase ConvertToEditItem(this CanvasItem canvasItem)
        {
            EditItemBase result = null;
            if (canvasItem is FontCanvasItem)
            {
                result = CreateEditItem((FontCanvasItem)canvasItem);
            }
            else if (canvasItem is SvgCanvasItem)
            {
                result = CreateEditItem((SvgCanvasItem)canvasItem);
            }
            else if (canvasItem is SvgGroupCanvasItem)
            {
                result = CreateEditItem((SvgGroupCanvasItem)canvasItem);
            }

            return result;
        }

        /// <summary>
        /// Copies layout straight from the item's Html values and adds text-specific data. The data
        /// point, text scale, line spacing, XAML content and bubble text are read through the
        /// item's getter methods.
        /// </summary>
        private static EditItemBase CreateEditItem(FontCanvasItem fontItem)
        {
            var rotate = fontItem.Rotate;
            var dataPoint = fontItem.GetDataPoint();
            var dataScale = fontItem.GetTextScale();
            var bubbleTextConfig = fontItem.GetBubbleText();
            var model = new TextModel
            {
                ID = fontItem.HtmlID,
                Left = fontItem.HtmlLeftPercent,
                Top = fontItem.HtmlTopPercent,
                Width = fontItem.HtmlWidht,
                Height = fontItem.HtmlHeight,
                Rotate = rotate,
                X = dataPoint.X,
                Y = dataPoint.Y,
                ScaleX = dataScale.X,
                ScaleY = dataScale.Y,
                LineHeight = fontItem.GetLineSpace(),
                SectionContent = fontItem.GetXaml(),
                IsStickerModel = fontItem.IsStickerModel,
                NoScaleHtmlWidth = fontItem.NoScaleHtmlWidth,
                NoScaleHtmlHeight = fontItem.NoScaleHtmlHeight,
                BubbleText = bubbleTextConfig
            };
            return model;
        }

        /// <summary>
        /// Width and Height are ratios of the current SVG size to the item's basic size. For
        /// example, SvgWidth 200 with BasicWidth 800 gives 0.25.
        /// </summary>
        private static EditItemBase CreateEditItem(SvgCanvasItem svgItem)
        {
            var model = new SvgItemModel
            {
                ID = svgItem.SvgID,
                Left = svgItem.SvgLeftPercent,
                Top = svgItem.SvgTopPercent,
                Width = svgItem.SvgWidth / svgItem.BasicWidth,
                Height = svgItem.SvgHeight / svgItem.BasicHeight,
                Rotate = svgItem.Rotate,
                SkewX = svgItem.SkewAngleX,
                SkewY = svgItem.SkewAngleY,
            };
            return model;
        }

        /// <summary>
        /// Same mapping as the SVG overload, but the values go into an SvgGroupModel.
        /// </summary>
        private static EditItemBase CreateEditItem(SvgGroupCanvasItem svgItem)
        {
            var model = new SvgGroupModel
            {
                ID = svgItem.SvgID,
                Left = svgItem.SvgLeftPercent,
                Top = svgItem.SvgTopPercent,
                Width = svgItem.SvgWidth / svgItem.BasicWidth,
                Height = svgItem.SvgHeight / svgItem.BasicHeight,
                Rotate = svgItem.Rotate,
                SkewX = svgItem.SkewAngleX,
                SkewY = svgItem.SkewAngleY,
            };
            return model;
        }
    }
}
