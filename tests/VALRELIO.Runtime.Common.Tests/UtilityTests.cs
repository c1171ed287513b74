/*
 * Checks runtime utilities against the configuration that AppSetup.Init loads. It covers week
 * start and time zone conversion in DateTimeUtils, and type lookup in RuntimeResolver by name,
 * predicate, attribute and an added probing folder. It also covers single registration in the IoC
 * provider, weak-valued dictionary entries, HTML encoding, path mapping outside a web host, and an
 * IO security provider that grants no right. The first week day is process-wide, so it is put back
 * to Monday in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using VALRELIO.Runtime.Common.Cache;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Ioc;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class UtilityTests
    {
        public UtilityTests()
        {
            AppSetup.Init();
        }

        [Fact]
        public void DateTimeUtils_FirstDayOffsetsAndTimeZones()
        {
            // The configured firstWeekDayOffset, 1, makes Monday the first day.
            Assert.Equal(6, DateTimeUtils.GetAppFirstDayOffset(new DateTime(2026, 12, 13)));
            // The offset counts days since the configured first day. The earlier date is a Sunday,
            // six days after Monday, and the next day, a Monday, gives 0.
            Assert.Equal(0, DateTimeUtils.GetAppFirstDayOffset(new DateTime(2026, 12, 14)));
            Assert.Equal(DayOfWeek.Monday, DateTimeUtils.GetAppFirstDayOfWeek().DayOfWeek);
            try
            {
                // This setting is shared, so the configured Monday is restored in finally.
                DateTimeUtils.SetFirstWeekDay(DayOfWeek.Sunday);
                Assert.Equal(DayOfWeek.Sunday, DateTimeUtils.GetAppFirstDayOfWeek().DayOfWeek);
            }
            finally
            {
                DateTimeUtils.SetFirstWeekDay(DayOfWeek.Monday);
            }

            var offset = new DateTimeOffset(2026, 1, 1, 8, 0, 0, TimeSpan.FromHours(8));
            // 08:00 at +08:00 is midnight UTC.
            Assert.Equal(new DateTime(2026, 1, 1, 0, 0, 0), DateTimeUtils.ConvertToUtcTime(offset).DateTime);
            // Converting to local time and back must return the same UTC instant.
            Assert.Equal(offset.UtcDateTime, DateTimeUtils.ConvertToUtcTime(DateTimeUtils.ConvertToLocalTime(offset)));
        }

        [Fact]
        public void RuntimeResolver_ResolvesTypesByNameAndPredicate()
        {
            // The name is the full type name plus the short assembly name, with no version or key
            // parts.
            var name = RuntimeResolver.CreateQualifiedName(typeof(FileCacheAdapter));
            Assert.Equal("VALRELIO.Runtime.Common.Cache.FileCacheAdapter, VALRELIO.Runtime.Common", name);
            Assert.Equal(typeof(FileCacheAdapter), RuntimeResolver.ResolveRuntimeType(name, (Type)null));
            // An unknown or empty name returns the supplied default type instead of throwing.
            Assert.Equal(typeof(string), RuntimeResolver.ResolveRuntimeType("No.Such.Type, Nowhere", typeof(string)));
            Assert.Equal(typeof(string), RuntimeResolver.ResolveRuntimeType("", typeof(string)));

            // The predicate chain keeps instantiable subclasses of CacheAdapter. Exactly two are
            // expected, MemoryCacheAdapter among them.
            var adapters = RuntimeResolver.ResolveRuntimeTypes(typeof(CacheAdapter).Assembly,
                RuntimeResolver.Predicate.IsSubClassOf(typeof(CacheAdapter)).CanCreateInstance());
            Assert.Equal(2, adapters.Length);
            Assert.Contains(typeof(MemoryCacheAdapter), adapters);

            var sections = 0;
            // The handler runs once for each type carrying SectionAttribute, and the count is
            // compared.
            RuntimeResolver.ResolveRuntimeTypes(typeof(SectionAttribute).Assembly,
                new RuntimeResolver.IfDefinedAttributeThenDoAction<SectionAttribute>((t, a) => sections++));
            Assert.Equal(17, sections);
        }

        [Fact]
        public void RuntimeResolver_ProbesAppendedAssemblyPaths()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var assemblyName = new AssemblyName("ProbedOnly" + Guid.NewGuid().ToString("N"));
            // The dynamic assembly is saved into a new temp folder, which lies outside the
            // resolver's search paths until it is appended.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(assemblyName.Name, assemblyName.Name + ".dll").DefineType("Probed.Widget", TypeAttributes.Public).CreateType();
            builder.Save(assemblyName.Name + ".dll");

            // The lookup by assembly name fails before the folder is appended and finds
            // Probed.Widget after.
            Assert.Null(RuntimeResolver.ResolveRuntimeType(assemblyName.Name, RuntimeResolver.Predicate));
            RuntimeResolver.AppendAssemblyFilePath(folder);
            Assert.Equal("Probed.Widget", RuntimeResolver.ResolveRuntimeType(assemblyName.Name, RuntimeResolver.Predicate).FullName);
        }

        [Fact]
        public void IocServiceManager_RegistersServicesOnce()
        {
            var provider = IocServiceManager.Provider;
            var service = new System.Text.StringBuilder("svc");
            // The provider is shared, so this registration stays for later tests. A second
            // AddService for the same type throws ArgumentException.
            provider.AddService(typeof(System.Text.StringBuilder), service);
            Assert.Same(service, provider.GetService<System.Text.StringBuilder>());
            Assert.True(provider.Contains(typeof(System.Text.StringBuilder)));
            // An unregistered type gives null rather than an exception.
            Assert.Null(provider.TryGetService(typeof(System.Text.Encoder)));
            Assert.Throws<ArgumentException>(() => provider.AddService(typeof(System.Text.StringBuilder), service));
        }

        [Fact]
        public void WeakReferenceDictionary_DropsCollectedValues()
        {
            var dictionary = new WeakReferenceDictionary();
            var kept = new object();
            dictionary.Add("kept", kept);
            // Made on a thread that ends, so no stack slot of this one still points at it.
            var maker = new Thread(() => dictionary["gone"] = new byte[1024]);
            maker.Start();
            maker.Join();
            // The second Collect reclaims objects that were only kept alive until finalizers ran.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.Same(kept, dictionary["kept"]);
            Assert.Null(dictionary["gone"]);
            // A key never added reads as null through the indexer.
            Assert.Null(dictionary["never"]);
            // Keeps kept reachable until after the assertions, so only the value for gone can be
            // collected.
            GC.KeepAlive(kept);
        }

        [Fact]
        public void WebHelpers_EncodeAndMapPaths()
        {
            // Encodes <, >, double quote and &.
            Assert.Equal("&lt;b&gt;&quot;x&quot; &amp;&lt;/b&gt;", PageModelUtils.HtmlEncode("<b>\"x\" &</b>"));
            Assert.False(VALRELIOApplicationManager.IsWebHost);
            var expected = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            // Outside a web host, both the ~/ and / prefixes map under the application base
            // directory.
            Assert.Equal(expected, DirectoryHelper.GetMapPath("~/data"));
            Assert.Equal(expected, DirectoryHelper.GetMapPath("/data"));
        }

        [Fact]
        public void IOSecurityProvider_GrantsNoRightWithoutWindowsLogon()
        {
            // RequestRight returns false, and a repeated call does too.
            using (var provider = new IOSecurityProvider("DOMAIN", "user", "secret"))
            {
                Assert.False(provider.RequestRight());
                Assert.False(provider.RequestRight());
            }
            using (var provider = new IOSecurityProvider("DOMAIN", "user", ""))
            {
                // An empty password also gives false.
                Assert.False(provider.RequestRight());
            }
        }
    }
}
