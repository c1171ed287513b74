namespace VALRELIO.Runtime.Config
{
    /// <summary>
    /// 配置相关常量
    /// </summary>
    public static class VALRELIOConfigurationConstants
    {
        /// <summary>
        /// 6.0 版配置文件的命名空间
        /// </summary>
        public const string XsdNamespace600 = SectionUtil.ConfigNamespace;
    }
}
