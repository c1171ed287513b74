/*
 * Holds the loaded configuration sections and builds them from XML files. Sections whose element
 * name is registered, from SectionAttribute types in the runtime's common assembly or from
 * section.config, are deserialized into typed objects when a file is merged; other elements are
 * kept as raw XmlElement and become a typed section the first time the generic GetSection asks for
 * them. When a file holds a section already loaded, Merge is called on the stored one with the new
 * object. Instance gives one shared object, kept in RuntimeResolver.ThreadLocalStorage when
 * thread-local mode is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;

using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Config
{
	public class VALRELIOConfiguration
	{
	    /// <summary>
	    /// Typed sections by section name; a name may appear here and in _xmlElementSections, and
	    /// lookups try this one first.
	    /// </summary>
	    private IDictionary<string, VALRELIOConfigurationSection> _configurationSections;
	    /// <summary>
	    /// Raw elements of unregistered sections; a later file's element of the same name replaces
	    /// the earlier one instead of merging with it.
	    /// </summary>
	    private IDictionary<string, XmlElement> _xmlElementSections;
	    /// <summary>
	    /// Maps section names to types; it starts with the built-in types and gains the entries of
	    /// section.config, which must be read before any file is merged or those sections stay raw.
	    /// </summary>
	    private SectionConfig _sectionConfig;

	    internal static VALRELIOConfiguration Instance
	    {
	        get
	        {
                if (RuntimeResolver.ThreadLocalMode)
                {
                    // The setter builds the same key, so get and set reach the same table entry.
                    string threadStaticInstanceKey = typeof(VALRELIOConfiguration).FullName + "._threadStaticInstance";
                    Hashtable table = RuntimeResolver.ThreadLocalStorage;
                    VALRELIOConfiguration instance = null;

                    if (!table.ContainsKey(threadStaticInstanceKey))
                    {
                        instance = new VALRELIOConfiguration();
                        table[threadStaticInstanceKey] = instance;
                    }
                    else
                    {
                        instance = (VALRELIOConfiguration)table[threadStaticInstanceKey];
                    }

                    return instance;
                }
                else
                {
                    if (_instance == null)
                    {
                        _instance = new VALRELIOConfiguration();
                    }

                    return _instance;
                }
	        }
            // Setting null makes the next read create a new, empty configuration.
            set
            {
                if (RuntimeResolver.ThreadLocalMode)
                {
                    string threadStaticInstanceKey = typeof(VALRELIOConfiguration).FullName + "._threadStaticInstance";
                    Hashtable table = RuntimeResolver.ThreadLocalStorage;
                    table[threadStaticInstanceKey] = value;
                }
                else
                {
                    _instance = value;
                }
            }
	    }

        private readonly IGTPLog logger = VALRELIOLogManager.GetLogger<VALRELIOConfiguration>();
        private readonly XmlSerializerFactory _serializerFactory = new XmlSerializerFactory();

        private static VALRELIOConfiguration _instance;

        private VALRELIOConfiguration()
        {
            // Concurrent, since GetSection<T> may store a section while other threads read.
            this._configurationSections = new System.Collections.Concurrent.ConcurrentDictionary<string, VALRELIOConfigurationSection>();
            this._xmlElementSections = new Dictionary<string, XmlElement>();
            // Starts from the built-in registrations; InitSectionConfiguration appends to this
            // same list.
            this._sectionConfig = new SectionConfig { Sections = this.DefaultSectionConfig() };
        }

        /// <summary>
        /// Load order matters: VALRELIO.config (optional), then biz.config (must exist), then every
        /// *.xml file beside biz.config. Later files merge into sections already loaded.
        /// </summary>
        internal void InitConfiguration(string bizConfig)
        {
            string valrelioDir = VALRELIOConfigurationManager.VALRELIODirectory;
            if (valrelioDir != null)
            {
                this.InitVALRELIOConfiguration(Path.Combine(valrelioDir, VALRELIOConfigurationManager.VALRELIO_CONFIG_FILE_NAME));
            }

            // Runs even when VALRELIO.config is absent, and throws if biz.config itself is
            // missing.
            this.InitBizConfiguration(bizConfig);

            string cfgDir = Path.GetDirectoryName(bizConfig);
            // GetFiles with this pattern does not look into subdirectories.
            string[] xmlFiles = Directory.GetFiles(cfgDir, "*.xml");
            foreach (string xmlFile in xmlFiles)
            {
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the parser from fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(xmlFile);
                XmlElement ele = doc.DocumentElement;
                // Only files whose root is in the VALRELIO namespace are merged. Every *.xml file is
                // still parsed first, so a malformed one fails the load.
                if (ele.NamespaceURI != SectionUtil.ConfigNamespace)
                {
                    continue;
                }

                this.DoMergeConfiguration(doc);
            }
        }

        public object GetSection(string sectionName)
        {
            if (this._configurationSections.ContainsKey(sectionName))
            {
                // Returns the typed section or, failing that, the raw XmlElement, so callers must
                // check which type they got; raw elements are never converted here.
                return this._configurationSections[sectionName];
            }
            else if (this._xmlElementSections.ContainsKey(sectionName))
            {
                return this._xmlElementSections[sectionName];
            }
            else
            {
                this.logger.WriteTraceLog(LogLevel.Warn, m => m("未能找到配置节[{0}]", sectionName));
                return null;
            }
        }

        public T GetSection<T>() where T : VALRELIOConfigurationSection, new()
        {
            SectionAttribute attr = (SectionAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(SectionAttribute));

            if (attr == null)
            {
                throw new VALRELIOConfigurationException(ConfigurationErrorCode.SECTION_ATTRIBUTE_NOT_EXIST, typeof(T).ToString());
            }

            // The attribute's name, not the type name, is the lookup key, so two types with the
            // same SectionName share one entry and the cast throws InvalidCastException if the
            // stored object is not a T.
            string sectionName = attr.SectionName;

            if (this._configurationSections.ContainsKey(sectionName))
            {
                return (T)this._configurationSections[sectionName];
            }
            else if (this._xmlElementSections.ContainsKey(sectionName))
            {
                // The raw element is deserialized into T on first request and stored as a typed
                // section, so later calls take the first branch. One thread at a time does it, so
                // a second one takes the stored section rather than merging a copy into it.
                lock (this._xmlElementSections)
                {
                    if (this._configurationSections.ContainsKey(sectionName))
                    {
                        return (T)this._configurationSections[sectionName];
                    }
                    XmlElement node = this._xmlElementSections[sectionName];
                    // Deserializing stores the result in _configurationSections, so the raw
                    // element stays in _xmlElementSections but is no longer reached by either
                    // GetSection.
                    return (T)this.XmlElement2Section(node, sectionName, typeof(T));
                }
            }
            else
            {
                this.logger.WriteTraceLog(LogLevel.Warn, string.Format("未能找到配置节[{0}]", sectionName));
                // The default object is not stored, so each call for a missing section returns a
                // new instance and IsExistSection stays false.
                return new T();
            }
        }

        internal bool RemoveSection(string sectionName)
        {
            if (this._configurationSections.ContainsKey(sectionName))
            {
                // Only typed sections are removed; a raw element of the same name stays, and the
                // generic GetSection can rebuild the section from it.
                return this._configurationSections.Remove(sectionName);
            }
            else
            {
                this.logger.WriteTraceLog(LogLevel.Warn, string.Format("未能找到配置节[{0}]", sectionName));
                return false;
            }
        }

        internal void AddSection(VALRELIOConfigurationSection section)
        {
            // Add throws ArgumentException when a section of that name is already stored, unlike
            // file loading, which merges.
            this._configurationSections.Add(section.SectionName, section);
        }

        public bool IsExistSection(string sectionName)
        {
            // Raw sections not yet deserialized count as absent.
            return this._configurationSections.ContainsKey(sectionName);
        }

        private void InitBizConfiguration(string cfgFileName)
        {
            logger.WriteSystemLog(LogLevel.Info, m => m("当前使用的biz.config配置文件：{0}", cfgFileName));
            this.DoOpenConfiguration(cfgFileName, true);
        }

        internal void InitVALRELIOConfiguration(string cfgFileName)
        {
            if (string.IsNullOrEmpty(cfgFileName))
            {
                return;
            }

            this.DoOpenConfiguration(cfgFileName, false);
        }

        private void DoOpenConfiguration(string cfgFileName, bool throwException)
        {
            // A failed demand throws SecurityException before the file is checked.
            FileIOPermission fperm = new FileIOPermission(FileIOPermissionAccess.Read, cfgFileName);
            fperm.Demand();

            if (!File.Exists(cfgFileName))
            {
                this.logger.WriteTraceLog(LogLevel.Warn, string.Format("未能找到配置文件[{0}]", cfgFileName));

                // VALRELIO.config is optional and only logged when missing; biz.config must exist.
                if (throwException)
                {
                    throw new VALRELIOConfigurationException(ConfigurationErrorCode.CONFIG_FILE_NOT_EXIST, cfgFileName);
                }
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(cfgFileName);
                this.DoMergeConfiguration(doc);
            }
        }

        private void DoMergeConfiguration(XmlDocument xmlDoc)
        {
            // The ns prefix is bound to the root's namespace, so only child elements in that same
            // namespace are selected; ns:* matches elements only, so each node casts to
            // XmlElement.
            XmlNamespaceManager netNsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
            netNsMgr.AddNamespace("ns", xmlDoc.DocumentElement.NamespaceURI);
            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("ns:*", netNsMgr);

            foreach (XmlElement node in nodes)
            {
                // Name is the qualified name, so a prefixed element is looked up with its prefix.
                string name = node.Name;

                Type sectionType = this._sectionConfig.GetSectionTypeName(name);

                if (sectionType == null)
                {
                    this._xmlElementSections[name] = node;
                }
                else
                {
                    // The returned section is not needed here, since XmlElement2Section has
                    // already stored or merged it.
                    this.XmlElement2Section(node, name, sectionType);
                }
            }
        }

        private VALRELIOConfigurationSection XmlElement2Section(XmlElement node, string name, Type t)
        {
            VALRELIOConfigurationSection section = null;
            using (StringReader reader = new StringReader(node.OuterXml))
            {
                XmlSerializer xs = this._serializerFactory.CreateSerializer(t);
                try
                {
                    // The element must match the XmlRoot of type t, or Deserialize throws and the
                    // error becomes CONFIG_FILE_FORMAT_ERROR.
                    section = xs.Deserialize(reader) as VALRELIOConfigurationSection;
                }
                catch (Exception ex)
                {
                    this.logger.WriteTraceLog(LogLevel.Error, string.Format("配置文件格式不正确：{0},无法映射类型:{1}的实例", ex.Message, t.Name));
                    throw new VALRELIOConfigurationException(ex, ConfigurationErrorCode.CONFIG_FILE_FORMAT_ERROR);
                }
            }

            // The stored object stays in place and Merge is called on it with the new one; the
            // method still returns the new object, not the stored one.
            if (this._configurationSections.ContainsKey(name))
            {
                this._configurationSections[name].Merge(section);
            }
            else
            {
                this._configurationSections[name] = section;
            }

            return section;
        }

        private List<SectionConfig.Section> DefaultSectionConfig()
        {
            List<SectionConfig.Section> list = new List<SectionConfig.Section>();

            //查找GTP.Runtime.Common中存在的GTPConfigurationSection
            Assembly asmVALRELIORuntimeCommon = typeof(SectionAttribute).Assembly;

            // Each type in that assembly carrying SectionAttribute is registered under the
            // attribute's section name; section types in other assemblies are registered only
            // through section.config, or stay raw until the generic GetSection reads them.
            RuntimeResolver.ResolveRuntimeTypes(asmVALRELIORuntimeCommon, new RuntimeResolver.IfDefinedAttributeThenDoAction<SectionAttribute>((t, attr)=>
                                                                                                           {
                                                                                                               list.Add(
                                                                                                                   new SectionConfig.Section
                                                                                                                       {
                                                                                                                           Name=attr.SectionName,
                                                                                                                           T = t
                                                                                                                       });
                                                                                                           }));
            return list;
        }

        internal void InitSectionConfiguration(string fileName)
        {
            // A missing section.config is not an error; only the built-in registrations apply.
            if (!File.Exists(fileName))
            {
                return;
            }

            FileIOPermission fperm = new FileIOPermission(FileIOPermissionAccess.Read, fileName);
            fperm.Demand();
            XmlSerializer xs = this._serializerFactory.CreateSerializer(typeof(SectionConfig));

            SectionConfig config = null;
            using (FileStream fs = File.OpenRead(fileName))
            {
                try
                {
                    config = (SectionConfig)xs.Deserialize(fs);
                }
                catch (Exception ex)
                {
                    throw new VALRELIOConfigurationException(ex, ConfigurationErrorCode.SECTIONCONFIG_FILE_FORMAT_ERROR);
                }
            }

            if (config != null)
            {
                // Each new entry is compared with the list as it grows, so a name repeated within
                // section.config throws too, and entries before the duplicate are already added;
                // for example, with built-ins A and B, entries C then C add the first C and throw
                // on the second.
                foreach (SectionConfig.Section newSection in config.Sections)
                {
                    foreach (SectionConfig.Section defaultSection in this._sectionConfig.Sections)
                    {
                        if (defaultSection.Name.Equals(newSection.Name))
                        {
                            throw new VALRELIOConfigurationException(ConfigurationErrorCode.SECTIONCONFIG_REPEAT_ERROR, defaultSection.Name);
                        }
                    }
                    this._sectionConfig.Sections.Add(newSection);
                }
            }
        }
    }
}
