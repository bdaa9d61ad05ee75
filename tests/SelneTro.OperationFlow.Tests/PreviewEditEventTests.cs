using System.Threading.Tasks;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack;
using Xunit;

namespace SelneTro.OperationFlow.Tests
{
    /// <summary>
    /// The preview-edit events of the back end reach the player under the names it handles.
    /// </summary>
    public class PreviewEditEventTests
    {
        [Fact]
        public async Task SwitchingThePreviewEditViewRaisesTheEventThePlayerSwitchesItsViewOn()
        {
            ProfessionalTrackEventEntity raised = null;

            await PreviewEditController.SwitchPreviewEditView(true, e => { raised = e; return Task.CompletedTask; });

            Assert.Equal(ProfessionalTrackEventType.PreviewEditChanged, raised.EventType);
            Assert.Equal(true, raised.EventData);
        }
    }
}
