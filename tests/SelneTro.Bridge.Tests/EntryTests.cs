using SelneTro.Bridge;
using Xunit;

namespace SelneTro.Bridge.Tests
{
    public class EntryTests
    {
        [Fact]
        public void UnknownPathAnswersFailCodeWithoutThrowing()
        {
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.NoSuchAction" });

            Assert.Equal((int)ResponseCode.Fail, response.Code);
            Assert.False(response.IsSuccess());
            Assert.Contains("PTProject.NoSuchAction", response.Msg);
        }

        [Fact]
        public void SliceRelationalSetThroughTheRouterIsReadBack()
        {
            Assert.True(Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.SetSliceRelational", Data = true }).IsSuccess());
            Assert.True((bool)Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.GetSliceRelational" }).Data);

            Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.SetSliceRelational", Data = false });
            Assert.False((bool)Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.GetSliceRelational" }).Data);
        }

        [Fact]
        public void HandlerFailureAnswersFailCodeWithItsMessage()
        {
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.SetSliceRelational", Data = "not a bool" });

            Assert.Equal((int)ResponseCode.Fail, response.Code);
            Assert.False(string.IsNullOrEmpty(response.Msg));
        }
    }
}
