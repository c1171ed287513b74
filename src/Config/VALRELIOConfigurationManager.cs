/*
 * Finds the application's configuration files and drives their loading. Initialize searches upward
 * from the base directory for VALRELIO.config and for Biz\biz.config, or takes the root and config
 * app settings, reads productCode and isIntegration from both files, and registers section.config;
 * LoadConfig then has the shared VALRELIOConfiguration merge biz.config and its sibling files.
 * Initialize must run first, since LoadConfig does nothing while no biz.config directory is set.
 * The directories it records also decide where GetAppDataStorageFullPath puts data.
 */
using System;
using System.IO;

using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Logging;
using System.Security.Permissions;
using System.Xml;
using System.Configuration;

namespace VALRELIO.Runtime.Config
{
    public static class VALRELIOConfigurationManager
    {
        public const string BIZ_FILE_NAME = "biz.config";
        public const string SECTION_FILE_NAME = "section.config";
        public const string VALRELIO_CONFIG_FILE_NAME = "VALRELIO.config";

        public const string AppDirPathKey = "root";//在.config文件中配置应用程序根目录，以可覆盖自动查找的目录,等同于GTP.Runtime.Common.VALRELIOApplicationManger.ApplicationDirectory属性
        public const string ConfigDirPathKey = "config";//在.config文件中配置应用程序中biz.config目录,等同于GTP.Runtime.Common.VALRELIOApplicationManger.BizConfigDirectory属性

        private readonly static IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(VALRELIOConfigurationManager));

        private const string DEFAULT_PRODUCT_CODE = "valrelio-default";

        /// <summary>
        /// Null until a productCode attribute is read or SetDefaultProductCode runs.
        /// </summary>
        private static string _productCode;
        private static bool _isIntegration;

        //这4个变量来自配置文件GTP.config和root指定(app.config/web.config)
        private static string _appDirectory;
        private static string _bizConfigDirectory;
        private static string _valrelioDirectory;
        /// <summary>
        /// Set only after a complete Initialize or a LoadConfig; an Initialize that returns early
        /// on an ignored missing biz.config leaves it false, so the next call searches again.
        /// </summary>
        private static bool _configLoaded;

        public static string ProductCode
        {
            get
            {
                // Falls back to "valrelio-default" when no productCode attribute was read.
                return _productCode ?? DEFAULT_PRODUCT_CODE;
            }
        }

        public static bool IsIntegration
        {
            get
            {
                return _isIntegration;
            }
        }

        public static T GetSection<T>() where T : VALRELIOConfigurationSection, new()
        {
            // Reads from the shared instance, so sections exist only after LoadConfig has merged
            // the files.
            return VALRELIOConfiguration.GetSection<T>();
        }

        public static object GetSection(string sectionName)
        {
            return VALRELIOConfiguration.GetSection(sectionName);
        }

        public static VALRELIOConfiguration VALRELIOConfiguration
        {
            get
            {
                // Config.VALRELIOConfiguration names the class, not this property of the same
                // name.
                return Config.VALRELIOConfiguration.Instance;
            }
        }

        /// <summary>
        /// .config文件及biz.config中所在的目录,默认等同于GTP.Runtime.Common.VALRELIOApplicationManger.ApplicationDirectory
        /// </summary>
        public static string AppDirectory
        {
            get
            {
                return _appDirectory;
            }
        }

        /// <summary>
        /// biz.config文件所在的目录,默认等同于GTP.Runtime.Common.VALRELIOApplicationManger.BizConfigDirectory属性
        /// </summary>
        public static string BizConfigDirectory
        {
            get
            {
                return _bizConfigDirectory;
            }
        }

        /// <summary>
        /// VALRELIO.config文件所在目录
        /// </summary>
        public static string VALRELIODirectory
        {
            get
            {
                return _valrelioDirectory;
            }
        }

        private static string BizConfigFile
        {
            get
            {
                if (_bizConfigDirectory != null)
                {
                    // Null until Initialize has set the biz.config directory; the file itself is
                    // not checked for existence here.
                    return Path.Combine(_bizConfigDirectory, BIZ_FILE_NAME);
                }

                return null;
            }
        }

        private static string SectionFile
        {
            get
            {
                if (_bizConfigDirectory != null)
                {
                    return Path.Combine(_bizConfigDirectory, SECTION_FILE_NAME);
                }

                return null;
            }
        }

        internal static void SetDefaultProductCode()
        {
            // Overrides any productCode read so far; a later LoadApplicationConfig call can set it
            // again.
            _productCode = DEFAULT_PRODUCT_CODE;
        }

        /// <summary>
        /// 获取对应的数据存储全路径(不存在则创建),根据是否集成模式按产品代码区分
        /// </summary>
        /// <param name="relativePath1"></param>
        /// <param name="relativePath2"></param>
        /// <returns></returns>
        public static string GetAppDataStorageFullPath(string relativePath1, string relativePath2)
        {
            var valrelioDirectory = VALRELIODirectory;
            var appDirectory = AppDirectory;
            string dataDirectory = null;
            // In integration mode the product code sits between the two parts. For example,
            // "C:\valrelio", "data" and "cache" give "C:\valrelio\data\valrelio-default\cache" when no code is
            // set. The directory is created if missing.
            if (_isIntegration && valrelioDirectory != null)
            {
                dataDirectory = Path.Combine(valrelioDirectory, relativePath1, ProductCode, relativePath2);
            }
            else if (appDirectory != null)
            {
                // Outside integration mode the product code is left out; for example D:\app, data
                // and cache give D:\app\data\cache.
                dataDirectory = Path.Combine(appDirectory, relativePath1, relativePath2);
            }
            else
            {
                // Used before Initialize has found an application directory, or when biz.config
                // was not found and the error was ignored.
                dataDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath1, relativePath2);
            }

            if (!Directory.Exists(dataDirectory))
            {
                Directory.CreateDirectory(dataDirectory);
            }
            return dataDirectory;
        }

        /// <summary>
        /// Reads only the first element's productCode and isIntegration attributes. It is called
        /// for VALRELIO.config and then for biz.config, so a value in biz.config overrides one from
        /// VALRELIO.config, and absent attributes keep earlier values.
        /// </summary>
        internal static void LoadApplicationConfig(string configFile)
        {
            using (XmlReader reader = XmlReader.Create(configFile))
            {
                // Skips the XML declaration, comments and whitespace until the first element; with
                // no element the reader ends at end of file and neither attribute is found.
                do
                {
                }
                while (reader.Read() && reader.NodeType != XmlNodeType.Element);

                bool success = reader.MoveToAttribute("productCode");

                if (success)
                {
                    _productCode = reader.ReadContentAsString();
                }

                success = reader.MoveToAttribute("isIntegration");
                if (success)
                {
                    // Reads an xsd boolean, so true, false, 1 and 0 are accepted and any other
                    // text throws.
                    _isIntegration = reader.ReadContentAsBoolean();
                }
            }
        }

        public static void Initialize()
        {
            if (_configLoaded)
            {
                return;
            }

            string currentPath = AppDomain.CurrentDomain.BaseDirectory;

            // Null when no VALRELIO.config is found in the base directory or its parents; the file
            // is then not loaded.
            _valrelioDirectory = TryGetPath(currentPath, VALRELIO_CONFIG_FILE_NAME, null);

            if (_valrelioDirectory != null)
            {
                LoadApplicationConfig(Path.Combine(_valrelioDirectory, VALRELIO_CONFIG_FILE_NAME));
            }

            string appPath = ConfigurationManager.AppSettings[AppDirPathKey];

            if (!string.IsNullOrEmpty(appPath))
            {
                // A relative root is resolved against the base directory, not the working
                // directory.
                if (!Path.IsPathRooted(appPath))
                {
                    appPath = Path.Combine(currentPath, appPath);
                }
            }
            else
            {
                // The search looks for Biz\biz.config and returns the directory holding Biz; for
                // example, from base C:\app\bin\ it finds C:\app\Biz\biz.config and returns
                // C:\app.
                appPath = TryGetPath(currentPath, BIZ_FILE_NAME, "Biz");
            }

            if (appPath == null)
            {
                // When ignored, no directory is set, so BizConfigFile stays null and LoadConfig
                // later returns without loading.
                if (!VALRELIOApplicationManager.IgnoreBizConfigNotExistError)
                {
                    throw new VALRELIOConfigurationException(ConfigurationErrorCode.NOT_FOUND_BIZ_CONFIG_FILE);
                }
                else
                {
                    return;
                }
            }

            _appDirectory = appPath;

            // The config setting overrides the Biz subfolder; like root, a relative value is
            // resolved against the base directory.
            _bizConfigDirectory = ConfigurationManager.AppSettings[ConfigDirPathKey];

            if (!string.IsNullOrEmpty(_bizConfigDirectory))
            {
                if (!Path.IsPathRooted(_bizConfigDirectory))
                {
                    _bizConfigDirectory = Path.Combine(currentPath, _bizConfigDirectory);
                }
            }
            else if (!string.IsNullOrEmpty(appPath))
            {
                _bizConfigDirectory = Path.Combine(appPath, "Biz");
            }

            // Section types must be registered before LoadConfig merges any file, or their
            // elements stay raw until the generic GetSection reads them.
            Config.VALRELIOConfiguration.Instance.InitSectionConfiguration(SectionFile);

            LoadApplicationConfig(BizConfigFile);

            _configLoaded = true;
        }

        public static void LoadConfig()
        {
            // As in Initialize, a missing biz.config that is ignored leaves nothing to load.
            if (BizConfigFile == null)
            {
                return;
            }

            VALRELIOConfiguration config = Config.VALRELIOConfiguration.Instance;

            // Each call merges the files again into the stored sections rather than starting from
            // an empty configuration.
            config.InitConfiguration(BizConfigFile);

            _configLoaded = true;
        }

        internal static string TryGetPath(string currentPath, string fileName, string subDir)
        {
            currentPath = NormalizePath(currentPath);
            // The loop stops as soon as currentPath becomes the root, so a parent that is the
            // drive root is not searched; only a start path that is itself the root gets checked.
            string root = Path.GetPathRoot(currentPath);

            do
            {
                string pathToLookup = subDir == null ? Path.Combine(currentPath, fileName) : Path.Combine(currentPath, subDir, fileName);
                if (File.Exists(pathToLookup))
                {
                    return currentPath;
                }

                currentPath = Path.GetDirectoryName(currentPath);
            }
            while (root != currentPath);

            return null;
        }

        private static string NormalizePath(string path)
        {
            if (!Path.IsPathRooted(path))
            {
                // Relative paths are resolved against the current working directory.
                path = Path.GetFullPath(path);
            }
            return path;
        }
    }
}
