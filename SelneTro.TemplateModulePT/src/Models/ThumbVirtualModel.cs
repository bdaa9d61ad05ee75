/*
 * Carries one thumbnail request: the source file and frame to render, a fixed 90 by 90 size, and
 * the thumbnail path.
 */
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Models
{
    /// <summary>
    /// 虚拟模型，用于生成缩略图的Model
    /// </summary>
    public class ThumbVirtualModel:ViewModelBase
    {
        /// <summary>
        /// Width and Height return these constants, so the size cannot differ between instances.
        /// </summary>
        private const int _width = 90;
        private const int _height= 90;

        private string _sourceFile;
        private int _frame;

        public int Width
        {
            get
            {
                return _width;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
        }

        /// <summary>
        /// SourceFile and Frame go through SetProperty, while ThumbImagePath is a plain
        /// auto-property with no change notification.
        /// </summary>
        public string SourceFile
        {
            get { return _sourceFile; }
            set
            {
                SetProperty(ref _sourceFile, value);
            }
        }

        public int Frame
        {
            get { return _frame; }
            set
            {
                SetProperty(ref _frame, value);
            }
        }

        // 缩略图路径
        public string ThumbImagePath { get; set; }
    }
}
