using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Config
{
    /// <summary>
    /// 自定义配置节点类型定义
    /// </summary>
    [XmlRoot("sectionConfig", Namespace = SectionUtil.SectionNamespace)]
    [Serializable]
    public class SectionConfig
    {
        #region 节点声明
        private List<Section> _sections;

        /// <summary>
        /// 配置节点声明
        /// </summary>
        [XmlArray("sections"), XmlArrayItem("section")]
        public List<Section> Sections
        {
            set { _sections = value; }
            get { return _sections; }
        }

        #endregion

        /// <summary>
        /// 获取配置节点类型
        /// </summary>
        /// <param name="name">节点名称</param>
        /// <returns>配置节点类型</returns>
        public Type GetSectionTypeName(string name)
        {
            // Matches the name exactly and case-sensitively; throws if Sections is null or any
            // entry has a null Name.
            var section = _sections.FirstOrDefault(s => s.Name.Equals(name));
            if (section != null)
            {
                // A type set directly on T wins over TypeName and needs no type lookup.
                if (section.T != null)
                    return section.T;
                else
                {
                    try
                    {
                        // The true argument makes a missing type or assembly throw, so it is logged
                        // here and null is returned instead of the exception.
                        return Type.GetType(section.TypeName, true);
                    }
                    catch (Exception failex) when (failex is TypeLoadException || failex is System.IO.FileNotFoundException)
                    {
                        VALRELIOLogManager.GetLogger<Section>().WriteExceptionLog(failex,  (m) => m("未找到指定的配置文件节点类型: [{0}]", section.TypeName));
                        return null;
                    }
                }

            }
            // Null also means no section is declared with this name.
            return null;
        }
        /// <summary>
        /// 定义节点
        /// </summary>
        [Serializable]
        [XmlType("section")]
        [System.Diagnostics.DebuggerDisplay("Name = \"{Name}\"")]
        public class Section
        {
            private string name;

            [XmlAttribute("name")]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            private string typeName;

            [XmlAttribute("typeName")]
            public string TypeName
            {
                get { return typeName; }
                set { typeName = value; }
            }

            private Type t;
            /// <summary>
            /// Set only in code: XmlSerializer cannot handle a Type, so the member is left out of
            /// the XML.
            /// </summary>
            [XmlIgnore]
            public Type T
            {
                get { return t; }
                set { t = value; }
            }
        }
    }
}
