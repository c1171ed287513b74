namespace VALRELIO.Runtime.Resources
{
    /// <summary>
    /// 元数据类型
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown,
        /// <summary>
        /// 平台元数据
        /// </summary>
        Platform,
        /// <summary>
        /// 解决方案元数据
        /// </summary>
        Metadata
    }
}
