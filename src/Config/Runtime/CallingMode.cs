namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 服务调用模式
    /// </summary>
    public enum CallingMode
    {
        /// <summary>
        /// 直接调用服务提供者的服务
        /// </summary>
        Direct,
        /// <summary>
        /// 基于ServiceModel（WCF）的服务调用模式
        /// </summary>
        ServiceModel,
        /// <summary>
        /// 基于.NET的Remoting上的调用模式
        /// </summary>
        Remoting,
        /// <summary>
        /// 基于Web Service的调用模式
        /// </summary>
        WebService,
    }
}
