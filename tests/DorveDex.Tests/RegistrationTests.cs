/*
 * Feeds sample keys, with and without a user id, to RegistrationController. Each key must come
 * back normalised into dash-joined groups of four and then be refused by every licence check. The
 * copy must also report itself unregistered for both the application and the Photoshop plugin.
 */
using AldeFen;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>The licence state: every key is refused, so the copy is the unregistered edition.</summary>
    [Collection("Library")]
    public class RegistrationTests
    {
        [Theory]
        [InlineData(null, " abcd efgh-ijkl mnop qrst ", "ABCD-EFGH-IJKL-MNOP-QRST")]
        [InlineData(null, "1234567890123456", "1234-5678-9012-3456")]
        [InlineData("someone@example.org", "1234-5678-9012-3456", "1234-5678-9012-3456")]
        public void AnyKey_IsFormattedThenRefused(string userId, string key, string formatted)
        {
            // Spaces and dashes are dropped and letters raised, so " abcd efgh-ijkl mnop qrst "
            // becomes ABCD-EFGH-IJKL-MNOP-QRST, and a 16-digit run splits into four groups of
            // four.
            Assert.Equal(formatted, RegistrationController.GetFormattedLicense(key));
            // Passing a user id or null makes no difference here; the type stays Unknown.
            Assert.Equal(RegistrationController.ELicenseType.Unknown, RegistrationController.GetPhotomatixProLicenseType(userId, key));
            Assert.False(RegistrationController.IsDorveDexLicense(key));
            Assert.False(RegistrationController.IsValidForToneMappingPluginLicenseInfo(userId, key));
        }

        [Fact]
        public void TheCopy_IsUnregisteredForEveryProduct()
        {
            Assert.True(RegistrationController.UnregisteredVersion());
            Assert.True(PhotoImage.UnregisteredVersion(EProductType.Application));
            Assert.True(PhotoImage.UnregisteredVersion(EProductType.PhotoshopPlugin));
            Assert.False(RegistrationController.CanRemoveWatermarks);
        }
    }
}
