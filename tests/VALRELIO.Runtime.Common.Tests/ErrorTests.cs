/*
 * Checks how runtime exceptions build codes and messages. A code is a prefix, an underscore, a
 * six-digit number, then '$' and a name. The number is parsed out of the code, and the message
 * comes from the metadata cache or from resources. When no text is found, the formatted code
 * itself becomes the message. The metadata lookup is static, so each test that depends on it sets
 * it first.
 */
using VALRELIO.Runtime.Config;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class ErrorTests
    {
        public ErrorTests()
        {
            AppSetup.Init();
        }

        [Fact]
        public void RuntimeExceptions_CarryPrefixedCodesAndResourceMessages()
        {
            var ex = new VALRELIOConfigurationException(ConfigurationErrorCode.CONFIG_FILE_NOT_EXIST, "a.config");
            // CONFIG_FILE_NOT_EXIST gives CFG_000008$...: FormattedErrorNumber stops before '$',
            // and ErrorNumber parses to 8. The argument fills the brackets in the resource
            // message.
            Assert.Equal("CFG_000008$CONFIG_FILE_NOT_EXIST", ex.FormattedErrorCode);
            Assert.Equal("CFG_000008", ex.FormattedErrorNumber);
            Assert.Equal(8, ex.ErrorNumber);
            Assert.Equal(53, new VALRELIOConfigurationException(ConfigurationErrorCode.CONFIG_FILE_IS_NULL).ErrorNumber);
            Assert.Equal("未能找到配置文件[a.config]", ex.Message);

            var unknown = new VALRELIOCommonException("APP", "000009$NO_TEXT");
            // With no text for the code, the message is the formatted code. With no prefix given,
            // COM is used.
            Assert.Equal("APP_000009$NO_TEXT", unknown.Message);
            Assert.Equal("COM_000009$NO_TEXT", new VALRELIOCommonException("000009$NO_TEXT").FormattedErrorCode);
            Assert.Equal("OPS_000007$DOWN", new VALRELIORuntimeException(null, "OPS", "000007$DOWN", null).FormattedErrorCode);
        }

        [Fact]
        public void Message_WithoutMetadataAction_FallsBackToTheCode()
        {
            // Init with null leaves no lookup, so the message falls back to the code and the
            // argument goes unused.
            VALRELIOExceptionMetadatCache.Init(null);
            Assert.Equal("BAT_000003$BATCH_FAILED", new VALRELIOBatchException(null, "BAT", "000003$BATCH_FAILED", new object[] { "orders" }).Message);
        }

        [Fact]
        public void MetadataCache_SuppliesMessagesBeforeResources()
        {
            // The lookup answers from the cache it receives. A message found there wins, and the
            // argument fills {0}, so "orders" gives 批量失败：orders.
            VALRELIOExceptionMetadatCache.Init((key, culture, cache) =>
            {
                string message;
                return cache.TryGetValue(key, out message) ? message : null;
            });
            VALRELIOExceptionMetadatCache.AddMetadata("BAT_000003$BATCH_FAILED", "批量失败：{0}");

            var batch = new VALRELIOBatchException(null, "BAT", "000003$BATCH_FAILED", new object[] { "orders" });
            Assert.Equal("批量失败：orders", batch.Message);
            Assert.False(batch.HasException());
            batch.AddException(new VALRELIOConfigurationException(ConfigurationErrorCode.NOT_FOUND_BIZ_CONFIG_FILE));
            Assert.True(batch.HasException());
            // This code's formatted form has no '$' name part, yet its number still parses as 52.
            Assert.Equal("CFG_000052", batch.Exceptions[0].FormattedErrorCode);
            Assert.Equal(52, batch.Exceptions[0].ErrorNumber);
        }
    }
}
