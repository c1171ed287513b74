/*
 * Describes the internal service section. It holds deployment and calling modes, a client listing
 * named service hosts, a server with one listener host, a service context, and data source
 * references that pair a pattern with a data source name. There is no constructor, so every
 * reference-type member stays null when its element is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{

    /// <summary>
    /// 服务配置节点
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.INTERNALSERVICE_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.INTERNALSERVICE_SECTION)]
    public class ServiceConfigSection : VALRELIOConfigurationSection
    {

        public override string SectionName
        {
            get { return SectionUtil.INTERNALSERVICE_SECTION; }
        }

        /// <summary>
        ///  服务部署模型
        /// </summary>
        [XmlElement("deploy")]
        public DeploymentMode DeploymentMode { get; set; }
        /// <summary>
        /// 服务的调用模型
        /// </summary>
        [XmlElement("callingMode")]
        public CallingMode CallingMode { get; set; }
        /// <summary>
        /// 客户端配置
        /// </summary>
        [XmlElement("client")]
        public AppServiceClient AppClient { get; set; }
        /// <summary>
        /// 服务器配置
        /// </summary>
        [XmlElement("server")]
        public AppServiceServer AppServer { get; set; }

        /// <summary>
        /// 服务上下文配置
        /// </summary>
        [XmlElement("context")]
        public AppServiceContext ServiceContext { get; set; }

        [XmlArray("dataSourceRefs"),XmlArrayItem("dataSourceRef")]
        public List<AppDataSourceRef> ServiceDataSources { get; set; }
    }

    [XmlType("server")]
    public class AppServiceServer
    {

        /// <summary>
        /// The server has a single listener host, while the client holds a keyed collection of
        /// hosts.
        /// </summary>
        [XmlElement("listener")]
        public AppServiceHost Listener { get; set; }
    }


    [XmlType("client")]
    public class AppServiceClient
    {
        [XmlArray("serviceHosts"), XmlArrayItem("host")]
        public KeyServiceHostCollection ServiceHosts { get; set; }
    }

    /// <summary>
    /// Hosts are keyed by Name, so a client cannot list two hosts with the same name; Add throws on
    /// the second.
    /// </summary>
    public class KeyServiceHostCollection : KeyedCollection<string, AppServiceHost>
    {
        protected override string GetKeyForItem(AppServiceHost item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// 服务宿主
    /// </summary>
    public class AppServiceHost
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Pairs a pattern with a data source name as plain strings; nothing here matches the pattern
    /// or checks the name.
    /// </summary>
    [XmlType("dataSourceRef")]
    public class AppDataSourceRef
    {
        [XmlElement("pattern")]
        public string Pattern { get; set; }

        [XmlElement("dsName")]
        public string DataSourceName { get; set; }
    }



    /// <summary>
    /// The convertor is stored as a type name string, and the session variables as a list of names.
    /// </summary>
    [XmlType("context")]
    public class AppServiceContext
    {
        [XmlElement("convertor")]
        public string ContextConvertorType { get; set; }

        [XmlArray("variables"),XmlArrayItem("variable")]
        public List<string> ManageredSessionVariables { get; set; }
    }

   
}
