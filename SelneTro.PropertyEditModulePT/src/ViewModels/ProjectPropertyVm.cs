/*
 * Displays project information: name, file location, resolution, frame rate, colour space and
 * duration, each as text from the project service. GetProjectInfo takes a fresh snapshot from the
 * ServiceFactory singleton at construction and again on each UpdatePropertyValue. Each property's
 * SetProperty notifies the view only when its text changes. No clip is involved, so the base class
 * gets a null edit clip and nothing here calls SavePropertyEdit.
 */
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Project;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;


namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class ProjectPropertyVm : PropertyEditBase
    {
        #region 多语言
        /// <summary>
        /// 项目名称
        /// </summary>
        [Translation("PropertyEdit_Project_Name")]
        public string Project_Name_Name { get; private set; }
        /// <summary>
        /// 文件位置
        /// </summary>
        [Translation("PropertyEdit_Project_Files_Location")]
        public string Project_Files_Location_Name { get; private set; }
        /// <summary>
        /// 当前分辨率
        /// </summary>
        [Translation("Common_Resolution")]
        public string Resolution_Name { get; private set; }
        /// <summary>
        /// 帧速率
        /// </summary>
        [Translation("Common_Frame_Rate")]
        public string Frame_Rate_Name { get; private set; }
        /// <summary>
        /// 颜色空间
        /// </summary>
        [Translation("PropertyEdit_Color_Space")]
        public string Color_Space_Name { get; private set; }
        /// <summary>
        ///持续时间
        /// </summary>
        [Translation("Common_Duration")]
        public string Duration_Name { get; private set; }
        #endregion

        #region Construct

        /// <summary>
        /// The first read of project info happens here, so the project service must be reachable
        /// when this view model is created.
        /// </summary>
        public ProjectPropertyVm(ILog logger) : base(logger, null)
        {
            TitleKey = "PropertyEdit_Project_Info";
            GetProjectInfo();
        }
        #endregion

        public override object EditContainer
        {
            get { return new ProjectPropertyView { DataContext = this }; }
        }

        #region 变量声明
        /// <summary>
        /// Each value is display text exactly as the service supplies it; nothing here parses or
        /// formats it.
        /// </summary>
        private string _projectName;
        public string ProjectName
        {
            get => _projectName;
            set => SetProperty(ref _projectName, value);
        }

        private string _projectLocation;

        public string ProjectLocation
        {
            get => _projectLocation;
            set => SetProperty(ref _projectLocation, value);
        }

        private string _resolution;

        public string Resolution
        {
            get => _resolution;
            set => SetProperty(ref _resolution, value);
        }

        private string _frameRate;

        public string FrameRate
        {
            get => _frameRate;
            set => SetProperty(ref _frameRate, value);
        }

        private string _colorSpace;

        public string ColorSpace
        {
            get => _colorSpace;
            set => SetProperty(ref _colorSpace, value);
        }

        private string _duration;

        public string Duration
        {
            get => _duration;
            set => SetProperty(ref _duration, value);
        }
        #endregion

        #region 对外接口
        /// <summary>
        /// 每次选中项目时刷新时返回的内容
        /// </summary>
        /// <param name="editClip"></param>
        public override void UpdatePropertyValue(object editClip)
        {
            // The argument is ignored. The project info is read again so the panel reflects any
            // change since the previous read.
            GetProjectInfo();
        }
        #endregion

        #region 获取项目基础属性信息
        /// <summary>
        /// 获取项目基础属性信息
        /// </summary>
        private void GetProjectInfo()
        {
            // When the service returns null the previous values stay, so the panel keeps the last
            // info it read instead of blanking.
            var info = SingletonBase<ServiceFactory>.Instance.ProjectService.GetProjectInfo();
            if (info != null)
            {
                ProjectName = info.ProjectName;
                ProjectLocation = info.ProjectLocation;
                Resolution = info.Resolution;
                FrameRate = info.FrameRate;
                ColorSpace = info.ColorSpace;
                Duration = info.Duration;
            }
        }
        #endregion
    }
}
