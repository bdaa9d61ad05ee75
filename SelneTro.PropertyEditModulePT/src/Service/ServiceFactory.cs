/*
 * Builds one video, image, preview and project service together when the singleton is created.
 * Callers read them as SingletonBase<ServiceFactory>.Instance through get-only properties, so they
 * all share the same service objects.
 */
using SelneTro.Common.Base;
using SelneTro.PropertyEditModulePT.Service.Image;
using SelneTro.PropertyEditModulePT.Service.Image.Impl;
using SelneTro.PropertyEditModulePT.Service.Preview;
using SelneTro.PropertyEditModulePT.Service.Preview.Impl;
using SelneTro.PropertyEditModulePT.Service.Project;
using SelneTro.PropertyEditModulePT.Service.Project.Impl;
using SelneTro.PropertyEditModulePT.Service.Video;
using SelneTro.PropertyEditModulePT.Service.Video.Impl;

namespace SelneTro.PropertyEditModulePT.Service
{
    public class ServiceFactory : SingletonBase<ServiceFactory>
    {
        /// <summary>
        /// Private, so no code outside this class can create a second set of services with new.
        /// </summary>
        private ServiceFactory()
        {
            VideoService = new VideoService();
            ImageService = new ImageService();
            PreviewService = new Preview.Impl.PreviewService();
            ProjectService = new Project.Impl.ProjectService();
        }

        public IVideoService VideoService { get; }

        public IImageService ImageService { get; }

        public IPreviewService PreviewService { get; }

        public IProjectService ProjectService { get; }
    }
}
