/*
 * Turns canvas items into edit-data models. ConverterBy walks a sequence and calls
 * ConvertToEditItem on each item, keeping only the non-null results. ConvertToEditItem picks one
 * of three private CreateEditItem overloads by the item's runtime type. Text items become a
 * TextModel holding percent position, size, rotation, data point, text scale, line spacing and
 * XAML content. The two SVG item kinds copy percent position, size relative to their base size,
 * rotation and skew angles into an SvgItemModel or an SvgGroupModel. Items of any other type
 * produce null and are left out.
 */
using SelneTro.Controls;
using SelneTro.Models.Model.EditDataModel;
using System.Collections.Generic;
using System.Windows;


namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// 富文本编辑器扩展类
    /// </summary>
    internal static class CanvasItemExtensions
    {
        /// <summary>
        /// 转化Item集合为可编辑模型集合
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        public static IEnumerable<EditItemBase> ConverterBy(this IEnumerable<CanvasItem> itemList)
        {
            // The list is filled eagerly, so every conversion runs when ConverterBy is called, not
            // when the result is enumerated. An empty input yields an empty list.
            List<EditItemBase> list = new List<EditItemBase>();

            foreach (var item in itemList)
            {
                var model = item.ConvertToEditItem();

                // Items with no matching CreateEditItem overload come back null and are skipped,
                // so the output can be shorter than the input.
                if (model != null)
                {
                    list.Add(model);
                }
            }

            return list;
        }

        /// <summary>
        /// 转化Item为可编辑模型
        /// </summary>
        /// <param name="canvasItem"></param>
        /// <returns></returns>
        public static EditItemBase ConvertToEditItem(this CanvasItem canvasItem)
        {
            EditItemBase result = null;

            // The type checks run in this order. A null canvasItem fails every is check, so the
            // method returns null.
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
        /// 创建文字编辑Item
        /// </summary>
        /// <param name="fontItem"></param>
        /// <returns></returns>
        private static EditItemBase CreateEditItem(FontCanvasItem fontItem)
        {
            // The data point and text scale fill the TextModel-specific X, Y, ScaleX and ScaleY
            // fields set below.
            Point location = fontItem.GetDataPoint();
            Point scale = fontItem.GetTextScale();

            TextModel text = new TextModel();
            //父类
            text.ID = fontItem.HtmlID;
            // Left and Top are copied unchanged from the item's percent values.
            text.Left = fontItem.HtmlLeftPercent;
            text.Top = fontItem.HtmlTopPercent;
            text.Width = fontItem.HtmlWidht;
            text.Height = fontItem.HtmlHeight;
            text.Rotate = fontItem.Rotate;
            //子类
            text.X = location.X;
            text.Y = location.Y;
            text.ScaleX = scale.X;
            text.ScaleY = scale.Y;
            text.LineHeight = fontItem.GetLineSpace();
            // SectionContent receives the item's content as a XAML string.
            text.SectionContent = fontItem.GetXaml();

            return text;
        }

        /// <summary>
        /// 创建Svg编辑Item
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        private static EditItemBase CreateEditItem(SvgCanvasItem svgItem)
        {
            SvgItemModel text = new SvgItemModel();
            //父类
            text.ID = svgItem.SvgID;
            text.Left = svgItem.SvgLeftPercent;
            text.Top = svgItem.SvgTopPercent;
            // Width and Height are stored as the ratio of the current size to the base size. For
            // example, SvgWidth 200 over BasicWidth 100 gives 2.
            text.Width = svgItem.SvgWidth / svgItem.BasicWidth;
            text.Height = svgItem.SvgHeight / svgItem.BasicHeight;
            text.Rotate = svgItem.Rotate;
            //子类
            text.SkewX = svgItem.SkewAngleX;
            text.SkewY = svgItem.SkewAngleY;

            return text;
        }

        /// <summary>
        /// 创建Svg编辑Item
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        private static EditItemBase CreateEditItem(SvgGroupCanvasItem svgItem)
        {
            // Uses the same mapping as the SvgCanvasItem overload, but the result is an
            // SvgGroupModel.
            SvgGroupModel text = new SvgGroupModel();
            //父类
            text.ID = svgItem.SvgID;
            text.Left = svgItem.SvgLeftPercent;
            text.Top = svgItem.SvgTopPercent;
            text.Width = svgItem.SvgWidth / svgItem.BasicWidth;
            text.Height = svgItem.SvgHeight / svgItem.BasicHeight;
            text.Rotate = svgItem.Rotate;
            //子类
            text.SkewX = svgItem.SkewAngleX;
            text.SkewY = svgItem.SkewAngleY;
                       
            return text;
        }
    }
}
