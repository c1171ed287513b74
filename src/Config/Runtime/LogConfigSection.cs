/*
 * Models the logging section: three fixed categories (trace, system and exception), named outputs
 * with arguments, and log references that point a log name at output names. The trace and system
 * categories share a description, an enabled flag, a level and include filters from BaseCategory.
 * The exception category carries only exclude filters. Constructors create every nested object and
 * list, so a document that leaves out an element still gives non-null categories and lists. Output
 * arguments are looked up by name through GetArgumentValueByName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 日志配置节点类
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.LOG_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.LOG_SECTION)]
    public class LogConfigSection : VALRELIOConfigurationSection
    {
        public override string SectionName
        {
            get { return SectionUtil.LOG_SECTION; }
        }
        public LogConfigSection()
        {
            Logs = new LogCategory();
            LogRefs = new List<LogRef>();
            Outputs = new List<Output>();
        }

        [XmlElement("logs")]
        public LogCategory Logs { get; set; }

        [XmlArray("outputs"), XmlArrayItem("output")]
        public List<Output> Outputs { get; set; }
        
        [XmlArray("logRefs"), XmlArrayItem("logRef")]
        public List<LogRef> LogRefs { get; set; }


    }

    public class LogCategory
    {

        /// <summary>
        /// 系统日志
        /// </summary>
        public const string SYSTEM = "system";
        /// <summary>
        /// 普通日志
        /// </summary>
        public const string TRACE = "trace";
        /// <summary>
        /// 异常日志
        /// </summary>
        public const string EXCEPTION = "exception";

        public LogCategory()
        {
            Exception = new ExceptionCategory();
            System = new SystemCategory();
            Trace = new TraceCategory();
        }

        [XmlElement("trace")]
        public TraceCategory Trace { get; set; }

        [XmlElement("system")]
        public SystemCategory System { get; set; }

        [XmlElement("exception")]
        public ExceptionCategory Exception { get; set; }
    }

    /// <summary>
    /// Attributes left out of the XML keep their default values, so a category without an enabled
    /// attribute has Enabled false.
    /// </summary>
    public class BaseCategory
    {
        

        public BaseCategory()
        {
            Filters = new List<Filter>();
        }
        /// <summary>
        /// 用于描述当前配置的注释
        /// </summary>
        [XmlAttribute("description")]
        public string Description { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled { get; set; }
        /// <summary>
        /// 日志输出等级
        /// </summary>
        [XmlAttribute("level")]
        public LogLevel Level { get; set; }

        /// <summary>
        /// 日志过滤器
        /// </summary>
        [XmlArray("include")]
        [XmlArrayItem("filter")]
        public List<Filter> Filters { get; set; }
    }

    public class SystemCategory:BaseCategory
    {
        public SystemCategory()
        {
        }
    }

    /// <summary>
    /// Adds the detail attribute to the shared category settings; it is false when absent.
    /// </summary>
    public class TraceCategory:BaseCategory
    {
        /// <summary>
        /// 是否是开启详细追踪日志
        /// </summary>
        [XmlAttribute("detail")]
        public bool EnabledDetail { get; set; }
    }

    /// <summary>
    /// Does not derive from BaseCategory. Its filters are read from an exclude element, while the
    /// other categories read theirs from include, and it has no enabled flag or level.
    /// </summary>
    public class ExceptionCategory
    {
        public ExceptionCategory()
        {
            Filters = new List<Filter>();
        }
        [XmlArray("exclude")]
        [XmlArrayItem("filter")]
        public List<Filter> Filters { get; set; }

    }

    /// <summary>
    /// 日志过滤器
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// 过滤器类型
        /// </summary>
        [XmlAttribute("type")]
        public string Type { get; set; }

        /// <summary>
        /// 过滤条件
        /// </summary>
        [XmlAttribute("condition")]
        public string Condition { get; set; }
    }

    /// <summary>
    /// 日志引用
    /// </summary>
    public class LogRef
    {
        public LogRef()
        {
            OutputRefs = new List<OutputRef>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Output names are plain strings; nothing here checks that they match the Name of an entry
        /// in Outputs.
        /// </summary>
        [XmlArray("outputRefs"), XmlArrayItem("outputRef")]
        public List<OutputRef> OutputRefs { get; set; }
    }

    /// <summary>
    /// 输出参数
    /// </summary>
    public class Argument
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class OutputRef
    {

        [XmlText]
        public string OutputName { set; get; }
    }

    public class Output
    {
        public Output()
        {
            Args = new List<Argument>();
        }
        [XmlAttribute("name")]
        public string Name { set; get; }


        [XmlAttribute("type")]
        public string Type { set; get; }

        [XmlArray("args"), XmlArrayItem("arg")]
        public List<Argument> Args { set; get; }

        /// <summary>
        /// Returns the Value of the first argument whose Name equals name, using ordinal,
        /// case-sensitive comparison. It returns null when Args is null, when no argument matches,
        /// or when the match has no text. Example: args [path=a, path=b] with name "path" return
        /// "a".
        /// </summary>
        public string GetArgumentValueByName(string name)
        {
            if (Args != null)
            {
                var argument = Args.FirstOrDefault(p => p.Name == name);
                if (argument != null)
                {
                    return argument.Value;
                }
                return null;
            }
            return null;
        }
    }
}
