/*
 * Gathers the timeline's track, track-item and preview services behind one object: its private
 * constructor creates one instance of each implementation and exposes it through a get-only
 * property typed by the matching interface. Callers ask the factory for a service instead of
 * constructing implementations themselves, so the concrete class behind each interface is chosen
 * only in this constructor. Because the properties have no setters, each service object is fixed
 * for the life of the factory and every caller reading the same factory gets the same object.
 */
using SelneTro.Common.Base;
using SelneTro.StoryTimelinePT.Service.PreviewPlayer;
using SelneTro.StoryTimelinePT.Service.PreviewPlayer.Impl;
using SelneTro.StoryTimelinePT.Service.Track;
using SelneTro.StoryTimelinePT.Service.Track.Impl;
using SelneTro.StoryTimelinePT.Service.TrackItem;
using SelneTro.StoryTimelinePT.Service.TrackItem.Impl;

namespace SelneTro.StoryTimelinePT.Service {
    //可以认为ServiceFactory是整个基础服务层的操作入口
    public class ServiceFactory : SingletonBase<ServiceFactory> {
        /// <summary>
        /// Private, so outside code cannot create a factory with new. The properties are assigned
        /// one at a time in the order written, so while this constructor runs, every property below
        /// the one being assigned is still null.
        /// </summary>
        private ServiceFactory() {
            //Track相关
            AudioTrackService = new AudioTrackService();
            MaterialTrackService = new MaterialTrackService();
            PlayLineService = new PlayLineService();
            TrackCommandService = new TrackCommandService();
            SelectionService = new SelectionService();
            MaterialAddService = new MaterialAddService();
            CopyPasteService = new CopyPasteService();

            //TrackItem相关
            MainTrackItemService = new MainTrackItemService();
            PlayerService = new PlayerService();
            VideoTrackItemService = new VideoTrackItemService();
            ImageTrackItemService = new ImageTrackItemService();
            TransitionTrackItemService = new TransitionTrackItemService();
            TextTrackItemService = new TextTrackItemService();
            AudioTrackItemService = new AudioTrackItemService();
            FilterTrackItemService = new FilterTrackItemService();
            EffectTrackItemService = new EffectTrackItemService();
            ElementTrackItemService = new ElementTrackItemService();
            MotionTrackItemService = new MotionTrackItemService();
            MediaTrackItemService = new MediaTrackItemService();
            CommonTrackItemService = new CommonTrackItemService();
            MaterialTrackItemService = new MaterialTrackItemService();

            //渲染器
            PreviewEditService = new PreviewEditService();
        }

        //Track相关
        public IAudioTrackService AudioTrackService { get; }
        /// <summary>
        /// Each property returns the instance made in the constructor on every read; no new service
        /// is created per call.
        /// </summary>
        public IMaterialTrackService MaterialTrackService { get; }
        public IPlayLineService PlayLineService { get; }
        public ITrackCommandService TrackCommandService { get; }
        public ISelectionService SelectionService { get; }
        public IMaterialAddService MaterialAddService { get; }
        public ICopyPasteService CopyPasteService { get; }

        //TrackItem相关
        public IMainTrackItemService MainTrackItemService { get; }
        /// <summary>
        /// Swapping an implementation means changing only the matching new expression in the
        /// constructor, as long as the new class implements the same interface.
        /// </summary>
        public IPlayerService PlayerService { get; }
        public IVideoTrackItemService VideoTrackItemService { get; }
        public IImageTrackItemService ImageTrackItemService { get; }
        public ITransitionTrackItemService TransitionTrackItemService { get; }
        public ITextTrackItemService TextTrackItemService { get; }
        public IAudioTrackItemService AudioTrackItemService { get; }
        public IFilterTrackItemService FilterTrackItemService { get; }
        public IEffectTrackItemService EffectTrackItemService { get; }
        public IElementTrackItemService ElementTrackItemService { get; }
        public IMotionTrackItemService MotionTrackItemService { get; }
        public IMediaTrackItemService MediaTrackItemService { get; }
        public ICommonTrackItemService CommonTrackItemService { get; }
        public IMaterialTrackItemService MaterialTrackItemService { get; }

        //渲染器
        public IPreviewEditService PreviewEditService { get; }
    }
}
