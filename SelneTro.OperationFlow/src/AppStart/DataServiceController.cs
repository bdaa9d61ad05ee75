/*
 * Builds the application's service container at startup and exposes resolved services through
 * GetService. The constructor hands InitService to Host.CreateBuilder as the registration
 * callback. InitService builds the configuration and logger first, loads the language file,
 * refreshes the registration resource cache, and creates the communication, FFmpeg and
 * file-operation services. It then passes these shared instances to LoadService for the rest of
 * the registrations. Most services are built eagerly and registered as singleton instances, so one
 * object is shared across the app; IThumb is transient and gives a new ThumbManager per
 * resolution.
 */
using SelneTro.AdvertService;
using SelneTro.AutoTaskService;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.Bll.Services;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.Config;
using SelneTro.Config.ITF;
using SelneTro.Config.theme;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.DataCache;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.FFmpeg.Impl;
using SelneTro.FFmpeg.ITF;
using SelneTro.GAService.Impl;
using SelneTro.GAService.ITF;
using SelneTro.GuideService;
using SelneTro.GuideService.Interfaces;
using SelneTro.Infrastructure;
using SelneTro.LogFactory;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.LogFactory.ITF;
using SelneTro.Permission;
using SelneTro.ProjectXmlService;
using SelneTro.RatioService;
using SelneTro.StorageService.Impl;
using SelneTro.TemplateService.Impl;
using SelneTro.TemplateService.ITF;
using SelneTro.Translation;
using System;
using System.Windows;
using System.Configuration;
using System.IO;
using System.Linq;
using UtilsClass=SelneTro.Common.Utls;
using SelneTro.Common.Utls;

namespace SelneTro.OperationFlow.AppStart
{
    /// <summary>
    /// Owns the host builder for the app's lifetime; disposing this controller disposes that host
    /// builder.
    /// </summary>
    internal class DataServiceController:IDisposable
    {
        private HostBuilder _HostBuilder = null;

        /// <summary>
        /// Assigned inside InitService, so this stays null until the builder has invoked that
        /// callback.
        /// </summary>
        private IServiceCollection _ServiceCollection = null;
        /// <summary>
        /// 服务
        /// </summary>
        public IServiceCollection ServiceCollection
        {
            get { return _ServiceCollection; }
        }
        /// <summary>
        /// 构造
        /// </summary>
        public DataServiceController()
        {
            _HostBuilder = CreateBuilder();
        }
        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>()
        {
            // Resolves from the container that the builder populated through InitService.
            return _HostBuilder.ServiceContext.GetService<T>();
        }
        /// <summary>
        /// 创建注入服务生成类
        /// </summary>
        /// <returns></returns>
        private HostBuilder CreateBuilder()
        {
            // Every registration in this class goes through the InitService callback passed here.
            return Host.CreateBuilder(InitService);
        }
        /// <summary>
        /// 初始化服务
        /// </summary>
        /// <param name="services"></param>
        private void InitService(IServiceCollection services)
        {
            // Keeps the collection so callers can read it through the ServiceCollection property.
            _ServiceCollection= services;
            // use localDir config ,so that dont use container .
            IReadonlyConfig cfgService = new CachedConfigContext();
            // Configuration is created before anything else because the logger below reads it.
            services.AddSingleton<IReadonlyConfig>(cfgService);
            //log
            ////////////// 从 readonlyconfig 读取配置信息注入相应管理器///////////////
            ILog logger = new Log4NetImpl(PathUtils.LogPath, cfgService);
            // The language load and the registration resource refresh that follow both take this
            // logger, so they must come after it is created.
            services.AddSingleton<ILog>(logger);
            ////////////////////////////语言/////////////////////////////////////////////
            LanguageLoader.Load(logger, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolreVio SelneTro", "Language.ini"));
            //加载正版授权验证用的资源文件
            InitRegisterResource(logger);
            //用户操作
            IUserOperateData userOperate = new UserOperateDataService(logger);
            // The same userOperate instance is later passed to LoadService.
            services.AddSingleton<IUserOperateData>(userOperate);
            //程序运行记录 
            IRunRecordService runRecordData = new RunRecordService(logger);
            // Run records share the logger built above.
            services.AddSingleton<IRunRecordService>(runRecordData);
            //通讯管理
            IPCContainer pcContainer = new CPPContainer(logger, PathUtils.CachePath, ConfigurationManager.AppSettings.Get("IsDeBug"), PathUtils.AppPath, PathUtils.RptFullPath);
            // The IsDeBug value is passed as the raw appSettings string; AppSettings.Get yields
            // null when the key is absent. This container is shared by FFmpeg, file operations and
            // the undo/redo control, so it must be created before them.
            services.AddSingleton<IPCContainer>(pcContainer);
            //检测检测转换工具
            IFFmpeg ffmpegContainer = new FFmpegImpl(logger, pcContainer);
            // Built after pcContainer because it depends on that instance.
            services.AddSingleton<IFFmpeg>(ffmpegContainer);
            //auto task job service
            services.AddSingleton<IAutoTaskJobService>(new AutoTaskJobService(logger, 10));
            //fileopration ops
            IFileOpration fileOpration = new FileOprationImpl(logger, ffmpegContainer, pcContainer);
            // Takes both the FFmpeg and the communication instances, so it is the last of the core
            // services to be built.
            services.AddSingleton<IFileOpration>(fileOpration);
            //load other services
            LoadService(services, logger, userOperate,pcContainer,fileOpration);
        }
        /// <summary>
        /// 加载其它服务
        /// </summary>
        /// <param name="services"></param>
        /// <param name="logger"></param>
        private void LoadService(IServiceCollection services, ILog logger,IUserOperateData userOperate, IPCContainer pcContainer, IFileOpration fileOpration)
        {
            //ElementsService
            var elementsService = new SelneTro.ElementsManager.Impl.ElementsServiceImpl(PathUtils.LocalConfigsPath, PathUtils.ConfigAppPath,logger, fileOpration);
            // Built from the local and app config paths plus the file-operation service created in
            // InitService.
            services.AddSingleton<IElementsService>(elementsService);
            //media
            services.AddSingleton<IMediaService>(new SelneTro.ElementsManager.Impl.MediaService(logger));
            //permission
            ProductRegisterCommand registerCmd = new ProductRegisterCommand(logger);
            // The same registerCmd instance is reused by the GA service below.
            services.AddSingleton<IRegister>(registerCmd);
            // rot flip manager
            RotateFlipStateManager rotateFlipStateManager = new RotateFlipStateManager();
            services.AddSingleton<IRotateFlipStateManager>(rotateFlipStateManager);
            // IProjectManager
            services.AddSingleton<IProjectManager, ProjectManagerImpl>();
            //record ga manager
            RecordGAImpl recordGa = new RecordGAImpl(logger);
            // recordGa is shared with GAServiceImpl rather than built twice.
            services.AddSingleton<IRecordGA>(recordGa);
            //ga service
            services.AddSingleton<IGAService>(new GAServiceImpl(logger,registerCmd, recordGa));
            // guide service
            services.AddSingleton<IGuideService>(new GuideServiceStartup());
            // security role
            SecurityRoleManager securityRoleManager = new SecurityRoleManager(logger);
            // securityRoleManager is also handed to FreeRuleImpl, so both see the same role state.
            services.AddSingleton<ISecurityRole>(securityRoleManager);
            //BuyRule
            services.AddSingleton<IBuyRule>(new BuyRuleImpl());
            //FreeRule
            services.AddSingleton<IFreeRule>(new FreeRuleImpl(securityRoleManager));
            //TemplateRepository 
            TemplateRepository templateRepository = new TemplateRepository(logger);
            services.AddSingleton<ITemplateRepository>(templateRepository);
            //thumb
            services.AddTransient<IThumb>(s => new ThumbManager(logger, PathUtils.ThumbCachePath));

            //template service
            services.AddSingleton<ITemplateService>(new TemplateServiceImpl(logger));

            //advert message
            IAdMessageService adMessageService = new AdvertMessageService(logger);
            // No explicit type argument is given, so the registration uses the declared variable
            // type IAdMessageService.
            services.AddSingleton(adMessageService);         
            //undo/redo
            services.AddSingleton<IURControl>(new URControl(pcContainer, EPort.ppPreviewPort, -1));            
            // user config
            services.AddSingleton<IUserConfig, UserConfig>();
            // Logged before the cache factory and ratio converters are set up, so a failure in
            // those still follows this entry.
            logger.Log(LogType.Info, "InitialService Complete");
            //dataCache
            var cFactory = new CacheFactory(services, logger);
            //AspectRatio
            services.AddSingleton<IAspectRatioConfig>(AspectRatioConfigFactory.CreateInstance(logger));
            // Resolution and frame-rate converters come from factories rather than direct
            // construction.
            services.AddSingleton<IResolutionConverter>(ResolutionConverterFactory.CreateInstance());
            services.AddSingleton<IMltXmlConverter>(FrameRateConverterFactory.CreateConverter(logger));
            services.AddSingleton<SelneTro.RatioService.IElementConverter>(new SelneTro.RatioService.Converter.ElementConverter());
        }
        /// <summary>
        /// 加载正版授权验证用的资源文件
        /// </summary>
        /// <param name="logger"></param>
        private void InitRegisterResource(ILog logger)
        {
            string CacheRegisterFilesPath = PathUtils.PasCheckCachePath;
            // Copies only when the check reports a difference or fails.
            if (CheckRegisterReleationFiles(PathUtils.PasCheckAppPath, CacheRegisterFilesPath))
            {
                // Overwrites the cache copy of the registration files with the app's copy.
                UtilsClass.FileSystem.CopyFolder(PathUtils.PasCheckAppPath, CacheRegisterFilesPath, logger);
            }
        }

        /// <summary>
        /// 对比算法文件是否更新
        /// </summary>
        /// <param name="srcDirPath">源目录，左侧目录</param>
        /// <param name="desDirPath">目标目录，右侧目录</param>
        /// <returns></returns>
        private bool CheckRegisterReleationFiles(string srcDirPath, string desDirPath)
        {
            // Remains true and is returned only when an exception is caught.
            bool flag = true;
            try
            {
                // 获取两个目录下的文件列表
                var directoryA = new DirectoryInfo(srcDirPath);
                var directoryB = new DirectoryInfo(desDirPath);
                // Both listings are recursive, so files in subfolders take part in the comparison.
                var aFiles = directoryA.GetFiles("*", SearchOption.AllDirectories);
                // Converted to a list so the cache-side entries can be removed in place.
                var bFiles = directoryB.GetFiles("*", SearchOption.AllDirectories).ToList();
                // 排除ini和key文件
                bFiles.RemoveAll(t => t.Extension.Equals(".ini") || t.Extension.Equals(".key"));
                //获取实现
                var compare = new FileCompare();
                // 使用自定义的文件比较器来比较文件
                var areDirectoriesMatching = aFiles.SequenceEqual(bFiles, new FileCompare());
                // SequenceEqual walks both lists in order and needs equal counts. Extra .ini or
                // .key files that exist only in the cache do not count, and a true result means
                // the folders differ.
                return !areDirectoriesMatching;
            }
            catch (Exception)
            { }
            // Any failure yields true; for example, a missing cache folder makes GetFiles throw
            // DirectoryNotFoundException, so the whole folder is copied.
            return flag;
        }

        #region IDisposable接口
        /// <summary>
        /// 销毁释放资源
        /// </summary>
        public void Dispose()
        {
            // Releases the host builder and whatever it holds.
            _HostBuilder.Dispose();
        }
        #endregion
    }
}
