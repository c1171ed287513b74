/*
 * Maps the data access section: an optional sequence generator setting with its data source name
 * and pool size, and a list of Hibernate property key/value pairs.
 */
using System;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    [Serializable]
    [Section(SectionUtil.DAS_SECTION)]
    [XmlRoot(SectionUtil.DAS_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    public class DasConfigSection : VALRELIOConfigurationSection
    {
        public override string SectionName
        {
            get
            {
                return SectionUtil.DAS_SECTION;
            }
        }

        /// <summary>
        /// 应用程序提供的序列生成器配置
        /// </summary>
        [XmlElement("sequence")]
        public AppSequence Sequence { get; set; }

        /// <summary>
        /// Read from property elements nested inside a single hibernate element.
        /// </summary>
        [XmlArray("hibernate")]
        [XmlArrayItem("property")]
        public KeyValueCollection Hibernate { get; set; }
    }

    /// <summary>
    /// 应用程序序列生成器配置信息
    /// </summary>
    [XmlType("sequence")]
    public class AppSequence
    {
        /// <summary>
        /// 使用的数据源名
        /// </summary>
        [XmlElement("dataSourceName")]
        public string DataSourceName
        {
            // Null when the dataSourceName element is absent.
            get;
            set;
        }

        /// <summary>
        /// 池数量
        /// </summary>
        [XmlElement("poolSize")]
        public int PoolSize
        {
            // Left at 0 when the poolSize element is absent; text that is not an integer makes
            // deserialization fail.
            get;
            set;
        }
    }
}
