/*
 * Tests resource lookup by ids of the form group|key for a culture, with arguments formatted into
 * the text that is found. The expected order of sources is user resx files, then system texts,
 * then embedded resources of an assembly named after "::". Each instance calls AppSetup.Init
 * first. Two tests write temporary resx files into web/Resource/User under AppSetup.AppDirectory.
 * Each file is a copy of Demo.zh-CN.resx with its title text replaced, and each is deleted in a
 * finally block so later lookups cannot see it.
 */
using System;
using System.Globalization;
using System.IO;
using VALRELIO.Runtime.Resources;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// Every lookup except the invariant-culture test uses this zh-CN culture, so the expected
        /// values are the Chinese texts of the test resources.
        /// </summary>
        private static readonly CultureInfo ZhCn = new CultureInfo("zh-CN");

        public ResourceTests()
        {
            AppSetup.Init();
        }

        [Fact]
        public void GetString_ReadsWebResxWithArguments()
        {
            // The single argument fills the placeholder in the Hello entry, which puts Ann after
            // the greeting.
            Assert.Equal("你好，Ann", ResourceBundleManager.GetString("Demo|Hello", ZhCn, new object[] { "Ann" }));
        }

        [Fact]
        public void UserResource_WinsOverSystem_AndAssemblyResourceIsTheLastStop()
        {
            Assert.Equal("用户标题", ResourceBundleManager.GetString("Demo|Title", ZhCn));
            // A key found in no source gives null rather than an exception.
            Assert.Null(ResourceBundleManager.GetString("Demo|Missing", ZhCn));
            // The key part may contain $. Everything after the bar is the key, and the x argument
            // lands inside the brackets of the message.
            Assert.Equal("找不到缓存[x]的类型", ResourceBundleManager.GetString("Exception|CACHE_000003$CAN_NOT_FOUND_CACHE_TYPE", ZhCn, new object[] { "x" }));
            // "::" names the assembly whose embedded resources are searched.
            Assert.Equal("嵌入的说明：a", ResourceBundleManager.GetString("::VALRELIO.Runtime.Common.Tests.Embedded|Note", ZhCn, new object[] { "a" }));
        }

        [Fact]
        public void GetString_RejectsIdsWithoutGroup()
        {
            // An id with no bar separator throws ArgumentException. An empty id is rejected as
            // ArgumentNullException instead.
            Assert.Throws<ArgumentException>(() => ResourceBundleManager.GetString("NoGroup", ZhCn));
            Assert.Throws<ArgumentNullException>(() => ResourceBundleManager.GetString("", ZhCn));
        }

        [Fact]
        public void InvariantCulture_ReadsTheNeutralFile()
        {
            // The file name has no culture suffix, and the test expects this neutral file to serve
            // the invariant culture.
            var file = Path.Combine(AppSetup.AppDirectory, "web", "Resource", "User", "Neutral.resx");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(AppSetup.AppDirectory, "web", "Resource", "User", "Demo.zh-CN.resx")).Replace("用户标题", "neutral"));
            try
            {
                Assert.Equal("neutral", ResourceBundleManager.GetString("Neutral|Title", CultureInfo.InvariantCulture));
            }
            finally
            {
                // The file is removed even when the assertion fails, so it never leaks into other
                // tests.
                File.Delete(file);
            }
        }

        [Fact]
        public void ChangedResxFile_IsReadAgain()
        {
            // The group name Changing exists only while this test runs, so the first lookup has to
            // read the newly written file.
            var file = Path.Combine(AppSetup.AppDirectory, "web", "Resource", "User", "Changing.zh-CN.resx");
            var template = File.ReadAllText(Path.Combine(AppSetup.AppDirectory, "web", "Resource", "User", "Demo.zh-CN.resx"));
            try
            {
                File.WriteAllText(file, template.Replace("用户标题", "first"));
                Assert.Equal("first", ResourceBundleManager.GetString("Changing|Title", ZhCn));
                File.WriteAllText(file, template.Replace("用户标题", "second"));
                // The write time is pushed a minute ahead, so change detection sees a newer stamp
                // even if both writes fall in the same timestamp resolution.
                File.SetLastWriteTime(file, DateTime.Now.AddMinutes(1));
                // The reload is not asserted at once but polled for up to 15 seconds, which allows
                // for a reload that lags the write.
                Assert.True(AppSetup.WaitFor(() => ResourceBundleManager.GetString("Changing|Title", ZhCn) == "second", 15000));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
