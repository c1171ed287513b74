/*
 * Holds system-wide settings: a language value, a first weekday offset and a key-value collection
 * of application settings. Merging copies in every incoming setting, replacing any existing
 * setting with the same key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 代表平台系统级别的参数设置的配置节点
    /// 该节点总是被称为system
    /// </summary>
    [XmlRoot(SectionUtil.SYSTEM_SECTION,Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.SYSTEM_SECTION)]
    public class SystemConfigSection:VALRELIOConfigurationSection
    {
        public SystemConfigSection()
        {
            AppSettings = new KeyValueCollection();
        }

        public override string SectionName
        {
            get { return SectionUtil.SYSTEM_SECTION; }
        }

        [XmlElement("language")]
        public string SupportLaguages { get; set; }
        [XmlElement("firstWeekDayOffset")]
        public int FirstWeekDayOffset { get; set; }


        [XmlArray("appSettings"), XmlArrayItem("appSetting")]
        public KeyValueCollection AppSettings { get; set; }

        protected override void DoMerge(VALRELIOConfigurationSection section)
        {
            var settings = (section as SystemConfigSection).AppSettings;
            foreach (var item in settings)
            {
                // Removing first means an incoming entry replaces the current entry with the same
                // key instead of sitting beside it; keys not yet present are simply added.
                // Example: a=1, b=2 merged with a=3, c=4 holds a=3, b=2, c=4.
                if (AppSettings.Contains(item.Key))
                {
                    AppSettings.Remove(item.Key);
                }
                AppSettings.Add(item);
            }
        }

        private class SystemComparer<T> : SectionComparer<T>
            where T : KeyValue
        {
            public override int DoGetHashCode(T obj)
            {
                if (obj.Key != null)
                    return obj.Key.GetHashCode();
                return 0;
            }

            public override bool DoEquals(T x, T y)
            {
                // By this test an entry with a null Key matches no other entry.
                return x.Key != null && x.Key.Equals(y.Key);
            }
        }
    }
}
