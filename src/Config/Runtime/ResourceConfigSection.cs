/*
 * Describes resource loading: a file monitor interval, a list of directory items to scan, each
 * with a pattern and a subdirectory flag, and loaders keyed by name. No constructor creates the
 * lists, so Items and Loaders stay null when their elements are absent, and FileMonitorInterval is
 * then 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    ///  数据层资源配置
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.RESOURCE_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.RESOURCE_SECTION)]
    public class ResourceConfigSection:VALRELIOConfigurationSection
    {
        public override string SectionName
        {
            get { return SectionUtil.RESOURCE_SECTION; }
        }

        /// <summary>
        /// 扫描平台文件的时间间隔
        /// </summary>
        [XmlElement("fileMonitorInterval")]
        public int FileMonitorInterval { get; set; }

        /// <summary>
        ///  加载列表
        /// </summary>
        [XmlArray("items"),XmlArrayItem("item")]
        public List<AppResourceItem> Items { get; set; }
        
        /// <summary>
        /// 加载器
        /// </summary>
        [XmlArray("loaders"),XmlArrayItem("loader")]
        public KeyResourceLoaderCollection Loaders { get; set; }

 
    }

    public class KeyResourceLoaderCollection : KeyedCollection<string, AppResourceLoader>
    {
        /// <summary>
        /// Keys loaders by Name; a second loader with the same name makes Add throw.
        /// </summary>
        protected override string GetKeyForItem(AppResourceLoader item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// 资源加载器
    /// </summary>
    public class AppResourceLoader
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Each item pairs a base directory with a pattern; IncludeSubDir is false unless includeSubDir
    /// is given.
    /// </summary>
    [XmlType("item")]
    public class AppResourceItem
    {
         /// <summary>
        ///  基准目录
        /// </summary>
        [XmlElement("baseDirectory")]
         public string BaseDirectory { get; set; }
        /// <summary>
        /// 匹配模型
        /// </summary>
        [XmlElement("pattern")]
         public string Pattern { get; set; }
        
        /// <summary>
        /// 是否加载该目录的子目录
        /// </summary>
        [XmlElement("includeSubDir")]
        public bool IncludeSubDir { get; set; }
    }

   
}
