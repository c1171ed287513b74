/*
 * Prepares the output side of the log configuration and serves the writers built from it.
 * InitLogConfigSection must run after the section is loaded. It first makes sure the exception,
 * system and trace categories each have a LogRef with at least one OutputRef, then builds a table
 * from output name to ILogWriter under a write lock. GetFileWriterObject reads that table under a
 * read lock. Every OutputRef name ends up with a writer, either from a configured output or from a
 * default file writer named after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Common.Logging.FileWriters;
using VALRELIO.Runtime.Config.Runtime;
using System.Collections.Specialized;
using System.IO;

namespace VALRELIO.Runtime.Common.Logging.Helper
{
    using System.Xml.Serialization;
    using System.Text;
    using System.Threading;

    internal class VALRELIOConfigHelper
    {
        /// <summary>
        /// Output name to writer; cleared and refilled by InitOutputs.
        /// </summary>
        private static Dictionary<string, ILogWriter> _cacheFileWriter = new Dictionary<string, ILogWriter>();

        private static ReaderWriterLockSlim _outputLockSlim = new ReaderWriterLockSlim();

        public static void InitLogConfigSection()
        {
            InitLogRefs();
            InitOutputs();
        }

        private static void InitLogRefs()
        {
            CreateLogRefs(LogCategory.EXCEPTION);
            CreateLogRefs(LogCategory.SYSTEM);
            CreateLogRefs(LogCategory.TRACE);
        }

        /// <summary>
        /// Example: if no LogRef is named for the system category, one is added whose single
        /// OutputRef names that same category, so its records go to an output of the same name.
        /// </summary>
        private static void CreateLogRefs(string category)
        {
            var listLogRef = VALRELIOLogManager.LogConfig.LogRefs;
            var logRef = listLogRef.FirstOrDefault(p => p.Name == category);
            if (logRef == null)
            {
                logRef = new LogRef() { Name = category };
                logRef.OutputRefs.Add(new OutputRef() { OutputName = category });

                VALRELIOLogManager.LogConfig.LogRefs.Add(logRef);
            }
            // A LogRef that is present in the config but lists no outputs gets the same default
            // output.
            if (logRef.OutputRefs.Count == 0)
            {
                logRef.OutputRefs.Add(new OutputRef() { OutputName = category });
            }
        }

        private static void InitOutputs()
        {
            _outputLockSlim.EnterWriteLock();
            try
            {
                _cacheFileWriter.Clear();

                var config = VALRELIOLogManager.LogConfig;

                ILogWriter logWriter;
                foreach (var item in config.Outputs)
                {
                    if (string.IsNullOrEmpty(item.Type))
                    {
                        continue;
                    }

                    // Type.GetType needs an assembly-qualified name unless the type is in the
                    // calling assembly or mscorlib. An unresolved name skips the output.
                    Type type = Type.GetType(item.Type);
                    if (type == null)
                    {
                        continue;
                    }

                    try
                    {
                        // A constructor failure is swallowed and the output skipped. When names
                        // repeat, the first writer built successfully is kept.
                        logWriter = CreateFileWriter(type, item.Args);
                        if (logWriter != null && !_cacheFileWriter.ContainsKey(item.Name))
                        {
                            _cacheFileWriter.Add(item.Name, logWriter);
                        }
                    }
                    catch
                    {

                    }
                }

                // Runs after the configured outputs, so a configured writer wins over the default
                // one for the same name.
                var listLogRef = VALRELIOLogManager.LogConfig.LogRefs;
                foreach (var item in listLogRef)
                {
                    foreach (var outputRef in item.OutputRefs)
                    {
                        if (!_cacheFileWriter.ContainsKey(outputRef.OutputName))
                        {
                            logWriter = CreateDefaultFileWriter(outputRef.OutputName);

                            _cacheFileWriter.Add(outputRef.OutputName, logWriter);
                        }
                    }
                }
            }
            finally
            {
                _outputLockSlim.ExitWriteLock();
            }
        }

        private static ILogWriter CreateDefaultFileWriter(string fileName)
        {
            // Every default output uses the "day" pattern argument and the output name.
            return new FileWriter("", fileName, "day");
        }

        private static ILogWriter CreateFileWriter(Type type, List<Argument> args)
        {
            ILogWriter logWriter = null;
            if (args != null && args.Count > 0)
            {
                // With arguments, the type needs a constructor that takes a NameValueCollection;
                // without them, a parameterless one. A type that does not implement ILogWriter
                // yields null and is skipped.
                logWriter = Activator.CreateInstance(type, ConvertToNameValueCollection(args)) as ILogWriter;
            }
            else
            {
                logWriter = Activator.CreateInstance(type) as ILogWriter;
            }

            return logWriter;
        }

        private static List<Argument> CreateDefaultArgument(string fileName)
        {
            return new List<Argument>()
            {
                new Argument(){Name="pattern",Value="day"},
                new Argument(){Name="filename",Value=fileName}
            };
        }

        internal static ILogWriter GetFileWriterObject(string name)
        {
            ILogWriter logWriter = null;
            if (!string.IsNullOrEmpty(name))
            {
                // Returns null for an empty name or a name that has no writer. The read lock waits
                // while InitOutputs rebuilds the table.
                _outputLockSlim.EnterReadLock();
                try
                {
                    _cacheFileWriter.TryGetValue(name, out logWriter);
                }
                finally
                {
                    _outputLockSlim.ExitReadLock();
                }
            }
            return logWriter;
        }

        static NameValueCollection ConvertToNameValueCollection(List<Argument> arguments)
        {
            NameValueCollection nameValue = new NameValueCollection();
            if (arguments != null)
            {
                foreach (var argument in arguments)
                {
                    // For a repeated name, NameValueCollection.Add keeps both values rather than
                    // replacing the first.
                    nameValue.Add(argument.Name, argument.Value);
                }
            }
            return nameValue;
        }

        internal static string SerializeToString(object obj)
        {
            string resultContent = string.Empty;
            try
            {
                // Any failure, including a null obj or a type XmlSerializer cannot handle, returns
                // an empty string.
                XmlSerializer se = new XmlSerializer(obj.GetType());
                using (MemoryStream ms = new MemoryStream())
                {
                    se.Serialize(ms, obj);
                    resultContent = Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch
            {
            }

            return resultContent;
        }
    }
}
