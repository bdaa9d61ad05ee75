/*
 * Checks, through the shared Entry.Instance and its CallApi router, that the boolean sent to
 * PTProject.SetSliceRelational is what PTProject.GetSliceRelational returns afterwards, first for
 * true and then for false.
 */
using SelneTro.Bridge;
using Xunit;

namespace SelneTro.Bridge.Tests
{
    public class EntryTests
    {
        [Fact]
        public void SliceRelationalSetThroughTheRouterIsReadBack()
        {
            Assert.True(Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.SetSliceRelational", Data = true }).IsSuccess());
            Assert.True((bool)Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.GetSliceRelational" }).Data);

            // The second round with false rules out a getter that returns true whatever was set,
            // and it leaves the stored value false when the test ends.
            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.SetSliceRelational", Data = false });
            Assert.False((bool)Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.GetSliceRelational" }).Data);
        }
    }
}
