namespace VALRELIO.Runtime.Common.Cache
{
    /// <summary>
    /// 缓存操作异常错误号
    /// </summary>
    public static class CacheErrorCode
    {
        /// <summary>
        /// 在指定缓存中没有找到给定缓存对象
        /// </summary>
        public const string NOT_FOUND_CACHE_OBJECT = "000001$NOT_FOUND_CACHE_OBJECT";
        /// <summary>
        /// 不能缓存Null值
        /// </summary>
        public const string CAN_NOT_CACHE_NULL_VALUE = "000002$CAN_NOT_CACHE_NULL_VALUE";
        /// <summary>
        /// 找不到缓存类型
        /// </summary>
        public const string CAN_NOT_FOUND_CACHE_TYPE = "000003$CAN_NOT_FOUND_CACHE_TYPE";
    }
}
