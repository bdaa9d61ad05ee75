/*
 * Checks the free-edition limits in SelneTro.Permission and product registration when no licence
 * server is available. CountingRole keeps the export count in memory, so FreeRuleImpl can run
 * without a real security role.
 */
using SelneTro.Permission;
using Xunit;

namespace SelneTro.UpdateService.Tests
{
    /// <summary>
    /// The free-edition rules the back end's LimitRuleController applies, and the licence check
    /// when the licence server can't be reached.
    /// </summary>
    public class LicenceRuleTests
    {
        [Fact]
        public void Timeline_over_five_minutes_is_limited()
        {
            var rule = new BuyRuleImpl();

            // 5 x 60 x 25 = 7500 frames, which is five minutes at 25 frames per second. 7500
            // frames is allowed and 7501 is limited.
            Assert.False(rule.LimitTotalTimeRule(5 * 60 * 25));
            Assert.True(rule.LimitTotalTimeRule(5 * 60 * 25 + 1));
        }

        [Fact]
        public void Free_exports_run_out_after_the_free_number()
        {
            var role = new CountingRole();
            var rule = new FreeRuleImpl(role);

            for (int i = 0; i < FreeRuleImpl.FreeExportNum; i++)
            {
                Assert.True(rule.LimitFreeNum());
                rule.LimitExportFreeNum();
            }
            // Once FreeExportNum exports have been recorded, LimitFreeNum turns false.
            Assert.False(rule.LimitFreeNum());
        }

        [Fact]
        public void Activation_without_licence_server_leaves_copy_unregistered()
        {
            var register = new ProductRegisterCommand(null);
            string message = "x";

            // Activation fails and clears the message. The message starts as x so that the
            // clearing can be seen, and the copy then reads as unregistered.
            Assert.False(register.Activate("ABCDE-FGHIJ-KLMNO-PQRST", ref message));
            Assert.Equal(string.Empty, message);
            Assert.False(register.IsRegister(out var response));
            Assert.False(response.IsRegister);
        }

        private class CountingRole : ISecurityRole
        {
            public int ExportCount { get; private set; }

            public void AddExportCount() => ExportCount++;
        }
    }
}
