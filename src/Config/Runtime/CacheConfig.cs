/*
 * Maps the cache section of the configuration to objects: a list of cache adapters, each with a
 * type and key/value properties, and a list of named caches that each point at an adapter by name;
 * ToXml writes the section back out as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace VALRELIO.Runtime.Config.Runtime
{
    [Serializable]
    [Section(SectionUtil.CACHE_SECTION)]
    [XmlRoot(SectionUtil.CACHE_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    public class CacheConfigSection : VALRELIOConfigurationSection
    {
        /// <summary>
        /// XmlSerializer leaves members of absent elements unset, so a section without
        /// cacheAdapters or cacheNames keeps these empty arrays rather than null.
        /// </summary>
        private CacheConfig[] _addConfigGroup = new CacheConfig[0];
        private CacheName[] cacheNames = new CacheName[0];

        [XmlArray("cacheAdapters")]
        [XmlArrayItem("cacheAdapter")]
        public CacheConfig[] CacheConfigGroup
        {
            get
            {
                return this._addConfigGroup;
            }
            set
            {
                this._addConfigGroup = value;
            }
        }

        public override string SectionName
        {
            get
            {
                return SectionUtil.CACHE_SECTION;
            }
        }

        [XmlArray("cacheNames")]
        [XmlArrayItem("cache")]
        public CacheName[] CacheNames
        {
            get
            {
                return this.cacheNames;
            }
            set
            {
                this.cacheNames = value;
            }
        }

        /// <summary>
        /// The output uses the VALRELIO namespace from XmlRoot, so it can be read back as this section.
        /// </summary>
        public string ToXml()
        {
            XmlSerializerFactory factory = new XmlSerializerFactory();
            XmlSerializer s = factory.CreateSerializer(this.GetType());

            // Serializing to a StringWriter declares encoding utf-16 in the XML declaration.
            StringWriter writer = new StringWriter();
            s.Serialize(writer, this);

            return writer.ToString();
        }
    }

    public class CacheName
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("cacheAdapter")]
        public string cacheAdapter { get; set; }
    }

    public class CacheConfig
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("cachetype")]
        public string CacheType { get; set; }
        /// <summary>
        /// XmlElement on a list maps each property child directly under cacheAdapter, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("property")]
        public List<KeyValue> Propertys { get; set; }

        public KeyValue this[string name]
        {
            get
            {
                // Keys match by ordinal, case-sensitive comparison; with duplicate keys the first
                // wins, a missing key gives null, and a null Propertys makes FirstOrDefault throw
                // ArgumentNullException.
                return Propertys.FirstOrDefault(keyValue => keyValue.Key == name);
            }
        }
    }
}
