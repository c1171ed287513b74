/*
 * Entry point of the logging system: it loads the log configuration, prepares outputs and filters,
 * hands out loggers and passes on records. Initialize must run before loggers write, since
 * LogConfig stays null until then. It stores the section first, then runs VALRELIOConfigHelper and
 * VALRELIOFilterManager in that order, because both read it. Loggers from GetLogger send finished
 * records through PushLog to the single WriteLogThread created in the static constructor.
 */
using System;
using System.IO;
using VALRELIO.Runtime.Common.Logging.Model;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using VALRELIO.Runtime.Common.Logging.Helper;

namespace VALRELIO.Runtime.Common.Logging
{
    using VALRELIO.Runtime.Common.Logging.Factory;

    public static class VALRELIOLogManager
    {
        private const string LOG_CONFIG_NAME = "log.config";

        private static string _baseLogPath = "";

        private static LogConfigSection _section = null;

        internal static LogConfigSection LogConfig
        {
            get
            {
                return _section;
            }
        }

        /// <summary>
        /// Shared factory behind every GetLogger overload.
        /// </summary>
        private static VALRELIOLogFactory _valrelioLogFactory = new VALRELIOLogFactory();

        public static DateTime CurrentDateTime
        {
            get
            {
                return DateTimeUtils.CurrentDateTime();
            }
        }

        static VALRELIOLogManager()
        {
            // Default location under the application's base directory, used until Initialize
            // replaces it with the configured app data path.
            _baseLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"log");
            _logThread = new WriteLogThread();
        }
        public static string BaseLogPath
        {
            get
            {
                return _baseLogPath;
            }
        }

        /// <summary>
        /// 根据指定的LOG配置文件进行初始化。
        /// 这里会同时创建相关的LOG存储文件，如果这些LOG存储文件已经存在，则不会重新创建，不会覆盖已有内容，而是追加写入。
        /// </summary>
        /// <param name="logConfigFile">LOG配置文件的完整路径</param>
        private static void Initialize(string logConfigFile)
        {
            VALRELIOConfiguration section = VALRELIOConfiguration.Instance;
            // Without the file, an empty LogConfigSection is registered and VALRELIOConfigHelper
            // fills in its defaults. File.Exists also returns false for a null path.
            if (File.Exists(logConfigFile))
            {
                section.InitVALRELIOConfiguration(logConfigFile);
            }
            else
            {
                section.AddSection(new LogConfigSection());
            }

            _section = section.GetSection<LogConfigSection>();
            // Outputs are built before filters; both read _section, so it must be assigned first.
            VALRELIOConfigHelper.InitLogConfigSection();

            VALRELIO.Runtime.Common.Logging.Filters.VALRELIOFilterManager.LoadVALRELIOFilter();
        }

        /// <summary>
        /// 根据默认的配置文件进行初始化，这里会同时创建相关的LOG存储文件，如果这些LOG存储文件已经存在，则不会重新创建，不会覆盖已有内容，而是追加写入。
        /// 会方式默认的配置文件的顺序如下：
        /// 1 VALRELIO 配置目录下的 log.config
        /// 2 当前目录下的 log.config
        /// </summary>
        public static void Initialize()
        {
            VALRELIO.Runtime.Config.VALRELIOConfigurationManager.Initialize();
            var logConfigFile = GetLogConfigFile();

            Initialize(logConfigFile);

            // When no product code is set yet, the log config file also serves as the application
            // config; when no file was found, a default code is set instead.
            if (VALRELIO.Runtime.Config.VALRELIOConfigurationManager.ProductCode == null)
            {
                if (logConfigFile != null)
                {
                    VALRELIO.Runtime.Config.VALRELIOConfigurationManager.LoadApplicationConfig(logConfigFile);
                }
                else
                {
                    VALRELIO.Runtime.Config.VALRELIOConfigurationManager.SetDefaultProductCode();
                }
            }
            _baseLogPath = VALRELIOConfigurationManager.GetAppDataStorageFullPath("log", "");
        }

        private static string GetLogConfigFile()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string logConfigFile = null;
            // The business config directory is tried first, and its log.config is used only if it
            // exists there.
            if (VALRELIOConfigurationManager.BizConfigDirectory != null)
            {
                logConfigFile = Path.Combine(VALRELIOConfigurationManager.BizConfigDirectory, LOG_CONFIG_NAME);
                if (File.Exists(logConfigFile))
                {
                    return logConfigFile;
                }
                logConfigFile = null;
            }

            // Otherwise TryGetPath searches from the base directory, and the result stays null if
            // nothing is found.
            var configDirectory = VALRELIOConfigurationManager.TryGetPath(baseDirectory, LOG_CONFIG_NAME, null);
            if (configDirectory != null)
            {
                logConfigFile = Path.Combine(configDirectory, LOG_CONFIG_NAME);
            }
            return logConfigFile;
        }

        /// <summary>
        /// 创建一个指定名称的日志工具类
        /// </summary>
        /// <param name="moduleName">日志名称可以是全路径，也可以相对名称，这里通常建议使用类的全路径名 类库名+名称空间名称+类名</param>
        public static IGTPLog GetLogger(string moduleName)
        {
            if(string.IsNullOrEmpty(moduleName))
            {
                // Rejects null and empty names before the factory sees them.
                throw new ArgumentNullException("moduleName is not null");
            }

            return _valrelioLogFactory.GetValrelioLog(moduleName);
        }

        /// <summary>
        /// 根据指定的类型创建一个日志工具类
        /// </summary>
        public static IGTPLog GetLogger(Type type)
        {
            // The type's full name, namespace plus class, becomes the module name.
            return GetLogger(type.FullName);
        }

        /// <summary>
        /// 根据指定的类型创建一个日志工具类
        /// </summary>
        public static IGTPLog GetLogger<T>()
        {
            return GetLogger(typeof(T));
        }

        private static WriteLogThread _logThread;

        internal static void PushLog(BaseLogRecord record)
        {
            // Records arrive fully built, with their values and formatting already taken on the
            // caller's thread.
            _logThread.PushLog(record);
        }
    }
}
