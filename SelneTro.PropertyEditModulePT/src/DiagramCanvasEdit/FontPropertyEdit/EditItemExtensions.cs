/*
 * Turns edit-model items into canvas controls. ConvertToCanvas is the entry point. A group model
 * goes to the group builder, which converts each child through ConvertToCanvasItem. Any other item
 * goes straight to ConvertToCanvasItem, which picks a builder by the item's runtime type. The SVG
 * builders copy ID, index, placement, opacity, skew and an optional background onto the canvas
 * item, and the box builder first draws the box's child shapes into an SvgViewbox. Colour strings
 * become WPF brushes through ConvertBrush.
 */
using SelneTro.Controls;
using SelneTro.Models.Model.EditDataModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    internal static class EditItemExtensions
    {
        /// <summary>
        /// 将编辑项转换成画布项
        /// </summary>
        /// <param name="editItem"></param>
        /// <returns></returns>
        public static CanvasItem ConvertToCanvas(this EditItemBase editItem)
        {
            // Group models are tested here, before the per-type dispatch, because
            // ConvertToCanvasItem has no branch of its own for them; the group builder then reuses
            // that dispatch for its children.
            CanvasItem canvasItem = null;
            if(editItem is SvgGroupModel)
            {
                canvasItem = CreateCanvasItem((SvgGroupModel)editItem);
            }
            else
            {
                canvasItem = ConvertToCanvasItem(editItem);
            }
            return canvasItem;
        }

        /// <summary>
        /// 将编辑项转换成画布项
        /// </summary>
        /// <param name="editItem"></param>
        /// <returns></returns>
        private static CanvasItem ConvertToCanvasItem(EditItemBase editItem)
        {
            // The type tests run in this order, so SvgBoxModel is checked before SvgItemModel and
            // a type matching both takes the box branch. An item matched by none of the three
            // tests gives null, and callers have to handle that.
            CanvasItem result = null;
            if (editItem is TextModel)
            {
                result = CreateCanvasItem((TextModel)editItem);
            }
            else if (editItem is SvgBoxModel)
            {
                result = CreateCanvasItem((SvgBoxModel)editItem);
            }
            else if (editItem is SvgItemModel)
            {
                result = CreateCanvasItem((SvgItemModel)editItem);
            }
            return result;
        }

        /// <summary>
        /// 创建Svg分组画布项
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        private static CanvasItem CreateCanvasItem(SvgGroupModel svgItem)
        {
            var svgElements = new List<CanvasItem>();
            foreach (EditItemBase editItem in svgItem.SvgItemList)
            {
                // A child that converts to null is left out of the group; the others are added in
                // the order of SvgItemList.
                var item = ConvertToCanvasItem(editItem);
                if (item != null)
                {
                    // Each child has SelectEnable turned off before it is handed to the group
                    // item.
                    item.SelectEnable = false;
                    svgElements.Add(item);
                }
            }
            var result = new SvgGroupCanvasItem();
            result.SetSvgID(svgItem.ID);
            result.SetIndex(svgItem.Index);
            result.Setlocation(svgItem.Width, svgItem.Height, svgItem.Top, svgItem.Left, svgItem.Rotate);
            result.SetOpacity(svgItem.Opacity);
            result.SetSkew(svgItem.SkewX, svgItem.SkewY);
            result.AddSvgElement(svgElements);
            // The background is only set when a colour string is present; a null or empty string
            // leaves the canvas item as it was created.
            if(!string.IsNullOrEmpty(svgItem.Background))
            {
                result.SetBackground(ConvertBrush(svgItem.Background));
            }
            return result;
        }

        /// <summary>
        /// 创建文字画布项
        /// </summary>
        /// <param name="textModel"></param>
        /// <returns></returns>
        private static CanvasItem CreateCanvasItem(TextModel textModel)
        {
            // Unlike the SVG builders, the text item gets no size, placement or opacity here; it
            // only carries the text number in Tag, the HTML id and its stacking order.
            var textCanvasItem = new FontCanvasItem();
            textCanvasItem.Tag = textModel.TextNo;
            textCanvasItem.SetHtmlID(textModel.ID);
            // The index is applied as the WPF Panel.ZIndex attached property, which orders the
            // item among its siblings in the containing panel.
            Panel.SetZIndex(textCanvasItem, textModel.Index);
            return textCanvasItem;
        }

        /// <summary>
        /// 创建Svg画布项
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        private static CanvasItem CreateCanvasItem(SvgItemModel svgItem)
        {
            var result = new SvgCanvasItem();
            result.SetSvgID(svgItem.ID);
            result.SetIndex(svgItem.Index);
            result.Setlocation(svgItem.Width, svgItem.Height, svgItem.Top, svgItem.Left, svgItem.Rotate);
            result.SetOpacity(svgItem.Opacity);
            result.SetSkew(svgItem.SkewX, svgItem.SkewY);
            if (!string.IsNullOrEmpty(svgItem.Background))
            {
                result.SetBackground(ConvertBrush(svgItem.Background));
            }
            return result;
        }

        /// <summary>
        /// 创建svg图片画布项
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        private static CanvasItem CreateCanvasItem(SvgBoxModel svgItem)
        {
            var svgCanvasItem = new SvgCanvasItem();
            // The viewbox is filled with shapes and sized before it is set as the item's SVG
            // element.
            var svgBox = new SvgViewbox();
            CreateGraphicsElements(svgBox, svgItem);
            svgCanvasItem.SetSvgElement(svgBox);
            svgCanvasItem.SetSvgID(svgItem.ID);
            svgCanvasItem.SetIndex(svgItem.Index);
            svgCanvasItem.Setlocation(svgItem.Width, svgItem.Height, svgItem.Top, svgItem.Left, svgItem.Rotate);
            svgCanvasItem.SetOpacity(svgItem.Opacity);
            svgCanvasItem.SetSkew(svgItem.SkewX, svgItem.SkewY);
            if (!string.IsNullOrEmpty(svgItem.Background))
            {
                svgCanvasItem.SetBackground(ConvertBrush(svgItem.Background));
            }
            return svgCanvasItem;
        }

        /// <summary>
        /// 从svg图片元素生成绘图元素
        /// </summary>
        /// <param name="svgBox"></param>
        /// <param name="box"></param>
        private static void CreateGraphicsElements(SvgViewbox svgBox, SvgBoxModel box)
        {
            foreach (SvgItemBase svgElement in box.SvgItemList)
            {
                // Stroke and fill default to black, so a shape whose colour string is null or
                // empty is still painted black.
                Brush stroke = Brushes.Black;
                Brush fill = Brushes.Black;
                if (!string.IsNullOrEmpty(svgElement.Stroke))
                {
                    stroke = ConvertBrush(svgElement.Stroke);
                }
                if (!string.IsNullOrEmpty(svgElement.Fill))
                {
                    fill = ConvertBrush(svgElement.Fill);
                }
                if (svgElement is SvgCircleModel)
                {
                    var circle = (SvgCircleModel)svgElement;
                    // The model gives the circle's centre and radius, while the ellipse call takes
                    // the top-left corner and a single diameter: centre (50, 40) with radius 10
                    // becomes corner (40, 30) and diameter 20.
                    svgBox.CreateEllipse(circle.X - circle.Radius, circle.Y - circle.Radius,
                        circle.Radius * 2, circle.StrokeWidth, stroke, fill);
                }
                else if (svgElement is SvgPathModel)
                {
                    var path = (SvgPathModel)svgElement;
                    svgBox.CreatePath(path.Data, path.StrokeWidth,
                        stroke, fill);
                }
                else if (svgElement is SvgRectModel)
                {
                    var rect = (SvgRectModel)svgElement;
                    svgBox.CreateRectangle(rect.X, rect.Y, rect.Width, rect.Height, rect.StrokeWidth,
                        stroke, fill);
                }
            }
            // Margins are applied once, after every shape in the list has been added.
            svgBox.SetSize(box.Margin_Left, box.Margin_Top,
                   box.Margin_Right, box.Margin_Bottom
                   );
        }

        /// <summary>
        /// 将字符串转成画刷
        /// </summary>
        /// <param name="brushStr"></param>
        /// <returns></returns>
        private static Brush ConvertBrush(string brushStr)
        {
            // BrushConverter accepts the usual WPF colour strings, such as named colours and
            // #-prefixed hex; a string it cannot parse throws instead of returning null.
            return new System.Windows.Media.BrushConverter().ConvertFromString(brushStr) as System.Windows.Media.Brush;
        }


    }
}
