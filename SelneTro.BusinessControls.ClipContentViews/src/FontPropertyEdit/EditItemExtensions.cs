/*
 * Converts edit-data models into canvas controls for display. ConverterTo walks a model list,
 * passes each item to ConvertToCanvas and keeps only non-null results. ConvertToCanvas sends group
 * models to the group builder and everything else to ConvertToCanvasItem, which picks a builder by
 * model type. The group builder converts its children through ConvertToCanvasItem, then wraps them
 * in one group item. Every builder copies ID, order, position, size, rotation and appearance onto
 * the new control, and background colour strings become brushes through ConvertBrush.
 */
using SelneTro.Controls;
using SelneTro.Models.Model.EditDataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// EditModel扩展方法类
    /// </summary>
    static class EditItemExtensions
    {
        /// <summary>
        /// 编辑项转换为画布项
        /// </summary>
        /// <param name="editItemList"></param>
        public static IEnumerable<CanvasItem> ConverterTo(this IEnumerable<EditItemBase> editItemList)
        {
            List<CanvasItem> itemList = new List<CanvasItem>();
            foreach (var item in editItemList)
            {
                // Models that no builder recognises come back as null and are left out, so the
                // result can be shorter than the input.
                var canvasItem = ConvertToCanvas(item);
                if (canvasItem != null)
                {
                    itemList.Add(canvasItem);
                }
            }

            return itemList;
        }

        /// <summary>
        /// 编辑项转换为画布项
        /// </summary>
        /// <param name="editItem"></param>
        /// <returns></returns>
        public static CanvasItem ConvertToCanvas(this EditItemBase editItem)
        {
            CanvasItem item = null;
            // The group check comes first because ConvertToCanvasItem has no group branch and
            // would return null for a group.
            if (editItem is SvgGroupModel)
            {
                item = CreateCanvasItem((SvgGroupModel)editItem);
            }
            else
            {
                item = ConvertToCanvasItem(editItem);
            }

            return item;
        }

        /// <summary>
        /// 编辑项转换为基础画布项
        /// </summary>
        /// <param name="editItem"></param>
        /// <returns></returns>
        static CanvasItem ConvertToCanvasItem(EditItemBase editItem)
        {
            CanvasItem item = null;
            // The checks run in this order, so a model that matches more than one type is built by
            // the first match. For example, a box model is never built as a simple item.
            if (editItem is TextModel)
            {
                item = CreateCanvasItem((TextModel)editItem);
            }
            else if (editItem is SvgBoxModel)
            {
                item = CreateCanvasItem((SvgBoxModel)editItem);
            }
            else if (editItem is SvgItemModel)
            {
                item = CreateCanvasItem((SvgItemModel)editItem);
            }

            // Stays null for any other model type. Both callers skip null.
            return item;
        }

        /// <summary>
        /// 创建组合项
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        static CanvasItem CreateCanvasItem(SvgGroupModel svgItem)
        {
            var viewList = new List<CanvasItem>();
            foreach (var item in svgItem.SvgItemList)
            {
                // Children go through ConvertToCanvasItem, not ConvertToCanvas, so the group check
                // is not applied to them. A child that no builder recognises is dropped from the
                // group.
                var view = ConvertToCanvasItem(item);
                if (view != null)
                {
                    // Each child has SelectEnable turned off before it is added to the group.
                    view.SelectEnable = false;
                    viewList.Add(view);
                }
            }

            var svgGroup = new SvgGroupCanvasItem();
            svgGroup.SetSvgID(svgItem.ID);
            svgGroup.SetIndex(svgItem.Index);
            svgGroup.Setlocation(svgItem.Width, svgItem.Height, svgItem.Top, svgItem.Left, svgItem.Rotate);
            svgGroup.SetOpacity(svgItem.Opacity);
            //设置倾斜角度
            svgGroup.SetSkew(svgItem.SkewX, svgItem.SkewY);
            svgGroup.AddSvgElement(viewList);
            // A null or empty Background leaves the group's default background in place.
            if (!string.IsNullOrEmpty(svgItem.Background))
            {
                svgGroup.SetBackground(ConvertBrush(svgItem.Background));
            }

            return svgGroup;
        }

        /// <summary>
        /// 创建标签项
        /// </summary>
        /// <param name="textModel"></param>
        /// <returns></returns>
        static CanvasItem CreateCanvasItem(TextModel textModel)
        {
            // Tag carries the model's TextNo. Svg items carry their ID through SetSvgID instead.
            FontCanvasItem item = new FontCanvasItem()
            {
                Tag = textModel.TextNo
            };
            item.SetHtmlID(textModel.ID);
            item.Setlocation(textModel.Width, textModel.Height, textModel.Top, textModel.Left, textModel.Rotate);
            
            item.SetLineHeight(textModel.LineHeight);
            item.SetInitialStyle(textModel.InitialStyle);
            item.SetFontFamilyAndFontSize(textModel.FontFamily, textModel.FontSize);
            item.SetTextScale(textModel.ScaleX, textModel.ScaleY);
            //创建标签
            item.LoadXaml(textModel.SectionContent);
            // Stacking order is set through the Panel.ZIndex attached property, while svg items
            // use SetIndex.
            Panel.SetZIndex(item, textModel.Index);

            return item;
        }

        /// <summary>
        /// 创建简易图形项
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        static CanvasItem CreateCanvasItem(SvgItemModel svgItem)
        {
            var item = new SvgCanvasItem();
            item.SetSvgID(svgItem.ID);
            item.SetIndex(svgItem.Index);
            item.Setlocation(svgItem.Width, svgItem.Height, svgItem.Top, svgItem.Left, svgItem.Rotate);
            item.SetOpacity(svgItem.Opacity);
            item.SetSkew(svgItem.SkewX, svgItem.SkewY);
            if (!string.IsNullOrEmpty(svgItem.Background))
            {
                item.SetBackground(ConvertBrush(svgItem.Background));
            }

            return item;
        }

        /// <summary>
        /// 创建复杂图形项
        /// </summary>
        /// <param name="svgItem"></param>
        /// <returns></returns>
        static CanvasItem CreateCanvasItem(SvgBoxModel svgItem)
        {
            var item = new SvgCanvasItem();
            // The viewbox is filled with shapes and sized before it is attached to the canvas
            // item.
            var svgBox = new SvgViewbox();
            CreateGraphicsElements(svgBox, svgItem);
            item.SetSvgElement(svgBox);
            item.SetSvgID(svgItem.ID);
            item.SetIndex(svgItem.Index);
            item.Setlocation(svgItem.Width, svgItem.Height, svgItem.Top, svgItem.Left, svgItem.Rotate);
            item.SetOpacity(svgItem.Opacity);
            item.SetSkew(svgItem.SkewX, svgItem.SkewY);
            if (!string.IsNullOrEmpty(svgItem.Background))
            {
                item.SetBackground(ConvertBrush(svgItem.Background));
            }

            return item;
        }

        /// <summary>
        /// 创建图形项
        /// </summary>
        /// <param name="svgBox"></param>
        /// <param name="box"></param>
        static void CreateGraphicsElements(SvgViewbox svgBox, SvgBoxModel box)
        {
            foreach (var graphicsItem in box.SvgItemList)
            {
                // A shape with no Stroke or no Fill string falls back to black for that brush.
                Brush strokeBrush = Brushes.Black;
                Brush fillBrush = Brushes.Black;
                if (!string.IsNullOrEmpty(graphicsItem.Stroke))
                {
                    strokeBrush = ConvertBrush(graphicsItem.Stroke);
                }

                if (!string.IsNullOrEmpty(graphicsItem.Fill))
                {
                    fillBrush = ConvertBrush(graphicsItem.Fill);
                }

                if (graphicsItem is SvgCircleModel)
                {
                    SvgCircleModel circleModel = (SvgCircleModel)graphicsItem;
                    // SVG circles are given by centre and radius, so they are turned into a
                    // bounding box. For example, X=50, Y=40, Radius=10 gives a top-left corner of
                    // (40,30) and a diameter of 20.
                    svgBox.CreateEllipse(circleModel.X - circleModel.Radius, circleModel.Y - circleModel.Radius,
                        circleModel.Radius * 2, circleModel.StrokeWidth, strokeBrush, fillBrush);
                }
                else if (graphicsItem is SvgPathModel)
                {
                    SvgPathModel pathModel = (SvgPathModel)graphicsItem;
                    svgBox.CreatePath(pathModel.Data, pathModel.StrokeWidth, strokeBrush, fillBrush);
                }
                else if (graphicsItem is SvgRectModel)
                {
                    SvgRectModel rectModel = (SvgRectModel)graphicsItem;
                    svgBox.CreateRectangle(rectModel.X, rectModel.Y, rectModel.Width, rectModel.Height,
                        rectModel.StrokeWidth, strokeBrush, fillBrush);
                }
            }

            // The viewbox is sized from the box margins only after all shapes have been added.
            svgBox.SetSize(box.Margin_Left, box.Margin_Top, box.Margin_Right, box.Margin_Bottom);
        }

        /// <summary>
        /// 转换画刷
        /// </summary>
        /// <param name="brushStr"></param>
        /// <returns></returns>
        static Brush ConvertBrush(string brushStr)
        {
            // The string can be a colour name or a hex value such as #FF0000. The as-cast gives
            // null if the converter returns something that is not a Brush.
            return new BrushConverter().ConvertFromString(brushStr) as Brush;
        }
    }
}
