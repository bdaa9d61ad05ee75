/*
 * Exposes the application's single ServiceFactory through SingletonBase, which owns one update
 * service built in its constructor.
 */
using SelneTro.Common.Base;
using SelneTro.ProfessionalTrack.Services.ITF;

namespace SelneTro.ProfessionalTrack.Services
{
    public class ServiceFactory:SingletonBase<ServiceFactory>
	{

        private ServiceFactory():base()
        {
            // Building the service here subscribes it to ApiClient's update events once, at the
            // factory's creation.
            this.ApplicationUpdateService = new Impl.ApplicationUpdateService();
        }

        public IApplicationUpdateService ApplicationUpdateService { get; private set; }
    }
}
