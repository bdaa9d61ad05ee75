/*
 * Manages editing of a single image element clip. GetCanvasItem builds one ElementCanvasItem from
 * an AddClipContent and seeds it with the properties ElementHelper reads from the clip.
 * SetBackground loads the image, and the item's ChangedCompleted event is passed on to the base
 * class. GetProperty and SetProperty move the item's state to and from a
 * ResizeEditPropertiesModel; SetProperty re-lays out the item before handing the model to the
 * base.
 */
using SelneTro.Controls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.UICommon.Helper;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.ElementEdit
{
    class ElementEditManagement : DiagramEditBase
    {
        private ElementCanvasItem elementCanvasItem;

        public ElementCanvasItem ElementCanvasItem
        {
            get
            {
                return elementCanvasItem;
            }
        }

        public ElementEditManagement(DiagramCanvas diagramCanvas, Models.Model.EnumType.TimeLineItemType elementType, ContentBase timeLineItem, int frame, ILog logger)
            : base(diagramCanvas, elementType, timeLineItem, frame, logger)
        { }

        /// <summary>
        /// The base asks for the item list here. This manager always returns a one-item list built
        /// from the clip.
        /// </summary>
        protected override List<CanvasItem> GetCanvasItem(ContentBase contentBase)
        {
            InitElmentCanvasItem(contentBase);
            return new List<CanvasItem> { elementCanvasItem };
        }

        public override void SetZIndex(int startIndex)
        {
            base.SetZIndex(startIndex);
        }

        /// <summary>
        /// Reads the stored properties of the clip itself, as opposed to the overload below, which
        /// reads the live item.
        /// </summary>
        public override object GetProperty(ContentBase contentBase)
        {
            AddClipContent addClipContent1 = contentBase as AddClipContent;
            ResizeEditPropertiesModel plus = ElementHelper.GetAnimationProperty(addClipContent1);
            return plus;
        }

        private void InitElmentCanvasItem(ContentBase contentBase)
        {
            AddClipContent addClipContent = contentBase as AddClipContent;
            // A content that is not an AddClipContent logs a warning and leaves elementCanvasItem
            // as it was.
            if (addClipContent == null)
            {
                _logger.Log(LogType.WARN, "init elements fail,clip is empty.");
                return;
            }
            ResizeEditPropertiesModel property = GetProperty(addClipContent) as ResizeEditPropertiesModel;


            elementCanvasItem = new ElementCanvasItem(this);
            // Subscribing before Setlocation means any completion the item raises reaches
            // base.RunChangedCompleted.
            elementCanvasItem.ChangedCompleted += new EventHandler(Item_ChangedCompleted);
            // The raw model width and height become the item's original size, which
            // UpdateLayoutLocation combines with the aspect ratio.
            elementCanvasItem.Setlocation(addClipContent.RawModel.Width, addClipContent.RawModel.Height, property.Scale_X, property.Scale_Y, property.Transform_X, property.Transform_Y, property.Rotate, property.Flip_H, property.Flip_V, _diagramCanvas);
            elementCanvasItem.SetOpacity(property.Alpha);
        }

        public override void SetBackground(string imagePath)
        {
            elementCanvasItem.SetElement(imagePath);
        }

        private void Item_ChangedCompleted(object sender, EventArgs e)
        {
            base.RunChangedCompleted(sender, e);
        }

        /// <summary>
        /// Removing a new delegate still unsubscribes, because delegates with the same target and
        /// method compare equal.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            base.Dispose(dispose);
            if (elementCanvasItem != null)
            {
                elementCanvasItem.ChangedCompleted -= new EventHandler(Item_ChangedCompleted);
                elementCanvasItem.Dispose();
            }
        }

        /// <summary>
        /// The rotation is reported as a whole number of degrees. A value above 360 loses one 360
        /// and a negative value gains 360, then the cast truncates. For example, 370 becomes 10 and
        /// -30.5 becomes 329.5, which truncates to 329.
        /// </summary>
        public override object GetProperty(CanvasItem canvasItem = null)
        {
            ResizeEditPropertiesModel model = new ResizeEditPropertiesModel();
            model.Flip_H = elementCanvasItem.Flip_H;
            model.Flip_V = elementCanvasItem.Flip_V;
            model.Scale_X = elementCanvasItem.ScaleX;
            model.Scale_Y = elementCanvasItem.ScaleY;
            model.Transform_X = elementCanvasItem.TransformX;
            model.Transform_Y = elementCanvasItem.TransformY;

            double limitDegree = 360;
            double rotateValue = elementCanvasItem.Rotate;
            if (rotateValue > limitDegree)
            {
                rotateValue -= limitDegree;
            }
            int rotate = (int)((rotateValue < 0 ? limitDegree : 0) + rotateValue);
            model.Rotate = rotate;
            return model;
        }

        /// <summary>
        /// Every field is copied before the single UpdateLayoutLocation, so the layout sees a
        /// consistent set of values. The method returns true even when the argument is not a
        /// ResizeEditPropertiesModel and nothing was applied.
        /// </summary>
        public override bool SetProperty(object property)
        {
            ResizeEditPropertiesModel model = property as ResizeEditPropertiesModel;
            if (model != null)
            {
                elementCanvasItem.Flip_H = model.Flip_H;
                elementCanvasItem.Flip_V = model.Flip_V;
                elementCanvasItem.ScaleX = model.Scale_X;
                elementCanvasItem.ScaleY = model.Scale_Y;
                elementCanvasItem.TransformX = model.Transform_X;
                elementCanvasItem.TransformY = model.Transform_Y;
                elementCanvasItem.Rotate = model.Rotate;
                elementCanvasItem.UpdateLayoutLocation();
                base.InitProperty(model);
            }
            return true;
        }

    }
}
