using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 部署模式
    /// </summary>
    [XmlType("deploy")]
    public enum DeploymentMode
    {
        /// <summary>
        /// 集成模式（单机）
        /// </summary>
        InProc,
        /// <summary>
        /// 集群客户端
        /// </summary>
        RpcClient,
        /// <summary>
        /// 集群服务器
        /// </summary>
        RpcServer,
    }
}
