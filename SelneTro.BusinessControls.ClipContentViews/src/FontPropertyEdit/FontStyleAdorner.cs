/*
 * Shows a FontStyleView panel as an adorner over an element, with a FontStyleVM built on the given
 * FontEditManagement as its data context, so the panel edits whatever item that manager has
 * selected. The view is the adorner's only visual child. It is held in a VisualCollection that
 * GetVisualChild and VisualChildrenCount expose to WPF's visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    using DependencyInjection;
    using LogFactory.ITF;

    /// <summary>
    /// 字体装饰类
    /// </summary>
    internal class FontStyleAdorner : Adorner
    {
        #region Constructors
        /// <summary>
        /// 字体装饰类构造函数
        /// </summary>
        /// <param name="element"></param>
        /// <param name="fontEditManagement"></param>
        /// <param name="point"></param>
        public FontStyleAdorner(UIElement element, FontEditManagement fontEditManagement, Point point) : base(element)
        {
            this.m_logger = Application.Current.GetService<ILog>();

            this.visualCollection = new VisualCollection(this);
            this.view = new FontStyleView();
            this.view.HorizontalAlignment = HorizontalAlignment.Left;
            this.view.VerticalAlignment = VerticalAlignment.Top;
            // The top margin places the panel's bottom edge 10 units above point: with point.Y =
            // 100 and a Height of 40 the top margin is 50.
            this.view.Margin = new System.Windows.Thickness(point.X, -view.Height + point.Y - 10, 0, 0);

            var vm = new FontStyleVM(fontEditManagement, this.m_logger);
            this.view.DataContext = vm;
            this.visualCollection.Add(this.view);
        }
        #endregion Constructors

        #region Protected Function
        /// <summary>
        /// 布局
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The view is given the full adorner area at the origin, and its margin then offsets
            // it to the point chosen in the constructor.
            view?.Arrange(new Rect(new Point(0, 0), finalSize));
            return finalSize;
        }
        /// <summary>
        /// 获取视图子元素
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            return visualCollection[index];
        }
        /// <summary>
        /// 视图子元素数量
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return visualCollection.Count;
            }
        }
        #endregion Protected Function

        #region Members
        private VisualCollection visualCollection;
        private FontStyleView view;
        private ILog m_logger;
        #endregion
    }
}
