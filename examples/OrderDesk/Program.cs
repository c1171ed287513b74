/*
 * Starts the runtime and the script configuration, then exercises each part once in a fixed order
 * and prints what it gives: configuration sections, the trace log, two caches, a localized
 * resource, a script run, a type-conversion validator, an RSA round trip and the request context.
 * Each step reads values set up by the one before it; for example, the log check waits for the
 * line written just before it. ReadShared is the only helper. It lets the program read the log
 * file while the logger may still hold it open.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Cache;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using VALRELIO.Runtime.Resources;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Validation.Validators;
using CryptoRSA = VALRELIO.Runtime.Common.Crypto.RSA;

namespace OrderDesk
{
    /// <summary>
    /// 以应用程序的方式使用运行时库：初始化后每个部分调用一次并打印结果
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            VALRELIOApplicationManager.Initialize();
            ScriptEngineManager.InitScriptConfig();

            var system = VALRELIOConfigurationManager.GetSection<SystemConfigSection>();
            // First() throws InvalidOperationException when no data source is configured, so the
            // program stops here rather than printing an empty name.
            var dataSource = VALRELIOConfigurationManager.GetSection<DataSourceConfigSection>().DataSources.First();
            Console.WriteLine("config: shopName = {0}, data source {1} ({2})", system.AppSettings.GetValue("shopName"), dataSource.Name, dataSource.ProviderName);

            // The path is BaseLogPath/year/month/trace_day.log, built from the int parts with no
            // zero padding. For example, day 7 of month 3 gives <year>/3/trace_7.log.
            var logFile = Path.Combine(VALRELIOLogManager.BaseLogPath, DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), "trace_" + DateTime.Now.Day + ".log");
            VALRELIOLogManager.GetLogger("OrderDesk.Program").WriteTraceLog(LogLevel.Info, "order desk started");
            // Polls at most 100 times at 50 ms, so it waits about 5 seconds in all. It stops as
            // soon as the file exists and contains the message. The line may therefore appear in
            // the file some time after WriteTraceLog returns.
            for (var i = 0; i < 100 && !(File.Exists(logFile) && ReadShared(logFile).Contains("order desk started")); i++)
            {
                Thread.Sleep(50);
            }
            // Prints False if the message never arrived, because ReadShared gives an empty string
            // for a missing file instead of throwing.
            Console.WriteLine("log: 'order desk started' in {0}: {1}", Path.GetFileName(logFile), ReadShared(logFile).Contains("order desk started"));

            var memory = CacheFactory.GetInstance();
            memory.Set("greeting", "hello");
            Console.WriteLine("memory cache: greeting = {0}", memory.Get("greeting"));
            var files = CacheFactory.GetInstance("orders");
            files.Set("order.1001", "2 x coffee");
            Console.WriteLine("file cache: order.1001 = {0}", files.Get("order.1001"));

            Console.WriteLine("resource: {0}", ResourceBundleManager.GetString("Messages|Welcome", new CultureInfo("zh-CN"), new object[] { "Ann" }));

            var context = ScriptEngineManager.Manager.CreateContext();
            context.SetParameter("qty", 4);
            Console.WriteLine("script: total(qty) with qty = 4 -> {0}", ScriptEngineManager.Manager.GetDefaultEngine().Run(context, "total(qty)"));

            var validator = new TypeConversionValidatorAttribute(typeof(int)).CreateValidator(typeof(string));
            // "42" converts to int, so IsValid is True. Single() throws unless validating
            // "forty-two" yields exactly one result, whose message is printed.
            Console.WriteLine("validation: '42' valid = {0}; 'forty-two' -> {1}", validator.Validate("42").IsValid, validator.Validate("forty-two").Single().Message);

            // Both keys start as null and GenerateKeys fills them through ref. The public key
            // encrypts and the private key must be used to decrypt.
            string publicKey = null, privateKey = null;
            CryptoRSA.GenerateKeys(ref publicKey, ref privateKey);
            var cipher = CryptoRSA.RSAEncryptLongString2("order 1001: 2 x coffee", publicKey);
            Console.WriteLine("crypto: decrypted = {0}", CryptoRSA.RSADecryptLongString2(cipher, privateKey));

            var request = DataContextManager.CreateNewRequestContext();
            Console.WriteLine("request context: id {0}, session user {1}", request.RequestId, DataContextManager.SessionContext.UserID);
        }

        /// <summary>
        /// Returns an empty string for a missing file, so callers can call Contains without a null
        /// check.
        /// </summary>
        private static string ReadShared(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            // FileShare.ReadWrite allows the open to succeed while another writer still has the
            // file open for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
