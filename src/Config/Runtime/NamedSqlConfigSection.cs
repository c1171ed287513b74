/*
 * Describes the named SQL section: a keyed collection of loaders, and a resolver that stores a
 * type resolver and getter and setter accessors as strings. No constructor sets defaults, so
 * Loaders and Resolver stay null when their elements are absent.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 命名SQL配置节点类
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.NAMEDSQL_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.NAMEDSQL_SECTION)]
    public class NamedSqlConfigSection : VALRELIOConfigurationSection
    {

        public override string SectionName
        {
            get { return SectionUtil.NAMEDSQL_SECTION; }
        }
        /// <summary>
        /// 配置加载器
        /// </summary>
        [XmlArray("loaders"),XmlArrayItem("loader")]
        public KeyNamedSqlLoaderCollection Loaders { get; set; }
        /// <summary>
        /// 函数标识解析器
        /// </summary>
        [XmlElement("resolver")]
        public AppNamedSqlResolver Resolver { get; set; }
        
    }

    public class KeyNamedSqlLoaderCollection : KeyedCollection<string, AppNamedSqlLoader>
    {
        /// <summary>
        /// Loaders are keyed by Name, so they can be looked up by loader name, and a second loader
        /// with the same name makes Add throw.
        /// </summary>
        protected override string GetKeyForItem(AppNamedSqlLoader item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// 命名SQL加载器
    /// </summary>
    public class AppNamedSqlLoader
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The resolver's three values are kept as raw strings; nothing here resolves them to types or
    /// members.
    /// </summary>
    [XmlType("namedSql.Resolver")]
    public class AppNamedSqlResolver
    {
        /// <summary>
        /// 函数标识解析器
        /// </summary>
        [XmlElement("typeResolver")]
        public string TypeRessolver { get; set; }
        /// <summary>
        /// 取值函数
        /// </summary>
        [XmlElement("getAccessor")]
        public string GetAccessor { get; set; }
        /// <summary>
        /// 设值函数
        /// </summary>
        [XmlElement("setAccessor")]
        public string SetAccessor { get; set; }
    }

   
}
