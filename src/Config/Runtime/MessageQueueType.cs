namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 消息队列类型
    /// </summary>
    public enum MessageQueueType
    {
        /// <summary>
        /// 基于关系型数据库（Microsoft SQLServer）的远程调用消息队列
        /// </summary>
        RpcSql,
        /// <summary>
        /// 基于内存的远程调用消息队列
        /// </summary>
        RpcMem,
        /// <summary>
        /// 基于关系型数据库（Microsoft SQLServer）的进程内消息队列
        /// </summary>
        InProcSql,
        /// <summary>
        /// 基于内存的进程内消息队列
        /// </summary>
        InProcMem,
        /// <summary>
        /// 基于MSMQ的消息队列
        /// </summary>
        Msmq,
    }
}
