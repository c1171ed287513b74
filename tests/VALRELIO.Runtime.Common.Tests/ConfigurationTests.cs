/*
 * Checks configuration loaded from the Biz folder. It covers typed sections read from XML in the
 * configuration namespace, app settings merged across files, application sections declared in
 * section.config, elements kept as raw XML when no type claims them, and the error for a section
 * type without XmlRoot. Most tests share the single initialization done by AppSetup. The last test
 * starts a separate AppDomain in a folder without Biz, so startup there cannot touch this domain's
 * loaded configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using VALRELIO.Runtime.Common.Cache;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using VALRELIO.Runtime.Diagnostics;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    /// <summary>A section of the application's own, declared in section.config.</summary>
    [XmlRoot("appSection", Namespace = SectionUtil.ConfigNamespace)]
    public class AppSection : VALRELIOConfigurationSection
    {
        /// <summary>
        /// GetSection("appSection") in SectionConfig_DeclaresApplicationSections returns this type,
        /// with Owner read from its owner element.
        /// </summary>
        public override string SectionName { get { return "appSection"; } }

        [XmlElement("owner")]
        public string Owner { get; set; }
    }

    public class ConfigurationTests
    {
        public ConfigurationTests()
        {
            // Loads configuration once, before the first test that reads it.
            AppSetup.Init();
        }

        [Fact]
        public void Initialize_FindsBizConfigAndReadsTypedSections()
        {
            Assert.True(File.Exists(Path.Combine(VALRELIOConfigurationManager.BizConfigDirectory, "biz.config")));
            // The typed section is found by its type alone. The greeting setting, the "tests"
            // product code and IsIntegration false all come from the test folder's configuration.
            var system = VALRELIOConfigurationManager.GetSection<SystemConfigSection>();
            Assert.Equal("hello", system.AppSettings.GetValue("greeting"));
            Assert.Equal("tests", VALRELIOConfigurationManager.ProductCode);
            Assert.False(VALRELIOConfigurationManager.IsIntegration);
        }

        [Fact]
        public void EverySection_IsReadFromTheConfigurationNamespace()
        {
            // Each line reads a value that only a parsed section could hold, so a section that was
            // not read fails its own line. Single also fails when a list has zero entries or more
            // than one.
            Assert.Equal(4, VALRELIOConfigurationManager.GetSection<TaskConfigSection>().ThreadCount);
            Assert.Equal("Demo", VALRELIOConfigurationManager.GetSection<ModulesConfig>().InnerList.Single().ModuleName);
            Assert.Equal("mq", VALRELIOConfigurationManager.GetSection<MessagingConfigSection>().Providers.Single().ProviderName);
            // TimeToReachQueue is read as a TimeSpan, here 30 minutes.
            Assert.Equal(TimeSpan.FromMinutes(30), VALRELIOConfigurationManager.GetSection<MessagingConfigSection>().Providers.Single().Client.TimeToReachQueue);
            Assert.Equal(PerformanceCounterScope.Default, VALRELIOConfigurationManager.GetSection<DiagnosticsSection>().Scope);
            Assert.True(VALRELIOConfigurationManager.GetSection<ExternalServiceConfigSection>().Enabled);
            Assert.Equal("main", VALRELIOConfigurationManager.GetSection<DasConfigSection>().Sequence.DataSourceName);
            Assert.Equal("main", VALRELIOConfigurationManager.GetSection<DataSourceConfigSection>().DataSources.Single().Name);
            Assert.Equal("files", VALRELIOConfigurationManager.GetSection<NamedSqlConfigSection>().Loaders.Single().Name);
            Assert.Equal("resx", VALRELIOConfigurationManager.GetSection<ResourceConfigSection>().Loaders.Single().Name);
            Assert.Equal("local", VALRELIOConfigurationManager.GetSection<ServiceConfigSection>().AppClient.ServiceHosts.Single().Name);
            Assert.Equal(30, VALRELIOConfigurationManager.GetSection<TxTransactionConfigSection>().Timeout);
            // For the event section, the test only requires that it was read.
            Assert.NotNull(VALRELIOConfigurationManager.GetSection<EventConfigSection>());
            Assert.Equal("Demo.Handler", VALRELIOConfigurationManager.GetSection<ListenerConfigSection>().Handlers.Single().TypeName);
            Assert.Equal("files", VALRELIOConfigurationManager.GetSection<CacheConfigSection>().CacheNames.Single().Name);
        }

        [Fact]
        public void Merge_LaterFilesWinAndPlatformSettingsStay()
        {
            // The merged settings hold both the later file's "xml" for mode and the "platform"
            // setting.
            var settings = VALRELIOConfigurationManager.GetSection<SystemConfigSection>().AppSettings;
            Assert.Equal("xml", settings.GetValue("mode"));
            Assert.Equal("yes", settings.GetValue("platform"));
        }

        [Fact]
        public void SectionConfig_DeclaresApplicationSections()
        {
            // The section name maps to the declared AppSection type, so the result casts and Owner
            // reads "tests".
            Assert.Equal("tests", ((AppSection)VALRELIOConfigurationManager.GetSection("appSection")).Owner);
            // A declared type whose assembly is not there leaves its element raw.
            Assert.Equal("kept raw", ((XmlElement)VALRELIOConfigurationManager.GetSection("absent")).InnerText);
        }

        [Fact]
        public void UnknownElement_IsKeptRaw()
        {
            // No type claims "custom", so GetSection returns the XmlElement itself. A name with no
            // element at all returns null.
            var element = (XmlElement)VALRELIOConfigurationManager.GetSection("custom");
            Assert.Equal("raw", element.InnerText);
            Assert.Null(VALRELIOConfigurationManager.GetSection("missing"));
        }

        [Fact]
        public void GetSection_OfTypeWithoutSectionAttribute_ThrowsWithResourceMessage()
        {
            // UnmarkedSection, unlike AppSection, has no XmlRoot attribute. The call throws code
            // CFG_000051, and the message includes the type's full name.
            var ex = Assert.Throws<VALRELIOConfigurationException>(() => VALRELIOConfigurationManager.GetSection<UnmarkedSection>());
            Assert.Equal("CFG_000051$SECTION_ATTRIBUTE_NOT_EXIST", ex.FormattedErrorCode);
            Assert.Contains(typeof(UnmarkedSection).FullName, ex.Message);
        }

        /// <summary>
        /// Public and nested only to serve the test above; overriding SectionName alone is not
        /// enough for GetSection&lt;T&gt;.
        /// </summary>
        public class UnmarkedSection : VALRELIOConfigurationSection
        {
            public override string SectionName { get { return "unmarked"; } }
        }

        [Fact]
        public void GetAppDataStorageFullPath_CreatesFolderUnderApp()
        {
            // The parts are combined under AppDirectory and the folder is created: "data" and
            // "cache" give AppDirectory/data/cache.
            var path = VALRELIOConfigurationManager.GetAppDataStorageFullPath("data", "cache");
            Assert.True(Directory.Exists(path));
            Assert.Equal(Path.Combine(VALRELIOConfigurationManager.AppDirectory, "data", "cache"), path);
        }

        /// <summary>Runs in a domain whose folder has no Biz at or above it.</summary>
        private static void StartWithoutBizConfig()
        {
            // The flag is set before Initialize so a missing Biz file does not stop startup. The
            // cache still works afterwards, and its value goes back through domain data because
            // this code runs in another AppDomain.
            VALRELIOApplicationManager.IgnoreBizConfigNotExistError = true;
            VALRELIOApplicationManager.Initialize();
            var cache = CacheFactory.GetInstance();
            cache.Set("k", "v");
            AppDomain.CurrentDomain.SetData("cached", cache.Get("k"));
        }

        [Fact]
        public void Initialize_WithoutBizConfig_CompletesWhenTheErrorIsIgnored()
        {
            // A fresh temp folder, with every test DLL copied into its bin, serves as an
            // application base with no Biz folder.
            var folder = Path.Combine(Path.GetTempPath(), "nobiz-" + Guid.NewGuid().ToString("N"));
            var bin = Directory.CreateDirectory(Path.Combine(folder, "bin")).FullName;
            foreach (var dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
            }
            // PrivateBinPath "bin" lets the new domain load the copied assemblies, which keeps
            // this domain's initialized state apart.
            var domain = AppDomain.CreateDomain("nobiz", null, new AppDomainSetup { ApplicationBase = folder, PrivateBinPath = "bin" });
            try
            {
                // DoCallBack takes a static method, so no test instance crosses domains. The
                // cached string comes back through GetData.
                domain.DoCallBack(StartWithoutBizConfig);
                Assert.Equal("v", domain.GetData("cached"));
            }
            finally
            {
                // Unload comes before Delete, as files the domain loaded may be held open while it
                // lives.
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }
    }
}
