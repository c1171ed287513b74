/*
 * Holds the data sources read from its XML section, each with a name, description, reference path,
 * provider, database type and property collection. The XmlRoot, the Section attribute and
 * SectionName all use the same SectionUtil constant. When sections are merged, entries are matched
 * by Name, and an incoming entry replaces the existing entry with the same name.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 平台数据源配置节点类
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.DS_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.DS_SECTION)]
    public class DataSourceConfigSection : VALRELIOConfigurationSection
    {
        private DataSource[] dataSources;
        public DataSourceConfigSection()
        {
            // Starts as an empty array, so a section without a dataSources element yields no
            // entries rather than null.
            dataSources=new DataSource[0];
        }

        public override string SectionName
        {
            get { return SectionUtil.DS_SECTION; }
        }
        [XmlArray("dataSources"), XmlArrayItem("dataSource")]
        public DataSource[] DataSources
        {
            get { return dataSources; }
            set { dataSources = value; }
        }

        protected override void DoMerge(VALRELIOConfigurationSection section)
        {
            var other = section as DataSourceConfigSection;
            // Union yields the incoming entries first, then the existing entries whose Name is not
            // already present, so the incoming definition wins. Example: existing [A, B] merged
            // with incoming [B2, C], where B2 has B's name, gives [B2, C, A].
            DataSources = other.DataSources.Union(dataSources, new DataSourceComparer<DataSource>()).ToArray();
        }

        private class DataSourceComparer<T> : SectionComparer<T>
            where T : DataSource
        {
            public override int DoGetHashCode(T obj)
            {
                if (obj.Name != null)
                    return obj.Name.GetHashCode();
                return 0;
            }

            public override bool DoEquals(T x, T y)
            {
                // Matching needs a non-null Name on the first argument, so by this test an entry
                // with a null Name matches no other entry.
                return x.Name!=null && x.Name.Equals(y.Name);
            }
        }

        [XmlType("dataSource")]
        public class DataSource
        {
            /// <summary>
            /// 配置名称
            /// </summary>
            [XmlAttribute("name")]
            public string Name { get; set; }
            /// <summary>
            /// 描述注释信息
            /// </summary>
            [XmlAttribute("description")]
            public string Description { get; set; }

            /// <summary>
            /// 配置文件的查找路径
            /// </summary>
            [XmlAttribute("refsource")]
            public string RefSource { get; set; }

            /// <summary>
            /// 数据源提供商
            /// </summary>
            [XmlElement("providerName")]
            public string ProviderName { get; set; }
            
            [XmlElement("databaseType")]
            public string DatabaseType { get; set; }
            
            /// <summary>
            /// 数据源配置参数
            /// </summary>
            [XmlArray("properties"), XmlArrayItem("property")]
            public KeyValueCollection Properties { get; set; }
        }
    }
}
