/*
 * Static entry point that brings up configuration, logging and resource paths in a fixed order,
 * and holds a few process-wide settings. Initialize prepares configuration before logging and then
 * loads it. It then applies the configured first day of the week to DateTimeUtils and sets the web
 * resource path, which differs between ASP.NET hosting and other hosts.
 */
using System;
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Resources;
using System.Web;
using System.IO;


namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// GTP应用环境。
    /// </summary>
    public static class VALRELIOApplicationManager
    {
        /// <summary>
        /// 默认不忽略业务服务配置不存在错误
        /// </summary>
        private static bool _ignoreBizConfigNotExistError = false;

        /// <summary>
        /// 初始化GTP，主要是加载配置文件
        /// </summary>
        public static void Initialize()
        {
            #region 初始化schemebuilder和日志(notice由于需要日志，所以初始化顺序排后了)

            VALRELIOConfigurationManager.Initialize();
#pragma warning disable 0618
            VALRELIOLogManager.Initialize();
#pragma warning restore 0618

            #endregion


            VALRELIOConfigurationManager.LoadConfig();

            // The configured offset is cast straight to DayOfWeek, where 0 is Sunday and 6 is
            // Saturday.
            DateTimeUtils.SetFirstWeekDay((DayOfWeek)VALRELIOConfigurationManager.GetSection<SystemConfigSection>().FirstWeekDayOffset);

            string resoucePath = null;
            // Outside ASP.NET the path is <app directory>/web, using the domain base directory
            // when AppDirectory is null. Under ASP.NET it is <base directory>/bin.
            if (!IsWebHost)
            {
                resoucePath = Path.Combine(VALRELIOConfigurationManager.AppDirectory ?? System.AppDomain.CurrentDomain.BaseDirectory, "web");
            }
            else
            {
                resoucePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "bin");
            }

            ResourceBundleManager.SetWebResourcePath(resoucePath);
        }

        /// <summary>
        /// 获取是否是Web宿主
        /// </summary>
        public static bool IsWebHost
        {
            get
            {
                // HttpRuntime.AppDomainAppId is set only in a domain hosted by ASP.NET, so null
                // means a non-web host.
                return HttpRuntime.AppDomainAppId != null;
            }
        }


        /// <summary>
        /// 应用服务端口号
        /// </summary>
        private static int _serverPort;

        /// <summary>
        /// 应用服务端口号,未符合客户端地址要求。
        /// </summary>
        public static int ServerPort
        {
            get
            {
                return _serverPort;
            }
            internal set
            {
                _serverPort = value;
            }
        }

        /// <summary>
        /// 忽略业务服务配置不存在错误
        /// </summary>
        public static bool IgnoreBizConfigNotExistError
        {
            get { return _ignoreBizConfigNotExistError; }
            set { _ignoreBizConfigNotExistError = value; }
        }
    }
}
