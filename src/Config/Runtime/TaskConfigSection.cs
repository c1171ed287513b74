/*
 * Schedule configuration section holding the background worker thread count, default 2, which is
 * copied over when another section is merged in.
 */
using System;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// VALRELIO 任务配置节
    /// </summary>
    [Serializable]
    [Section(SectionUtil.SCHEDULE_SECTION)]
    [XmlRoot(SectionUtil.SCHEDULE_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    public class TaskConfigSection : VALRELIOConfigurationSection
    {
        public TaskConfigSection()
        {
            ThreadCount = 2;
        }

        /// <summary>
        /// 工作线程配置项名称。
        /// </summary>
        public override String SectionName
        {
            get { return SectionUtil.SCHEDULE_SECTION; }
        }

        /// <summary>
        /// 后台工作线程数。
        /// </summary>
        [XmlElement("threadCount")]
        public Int32 ThreadCount
        {
            get;
            set;
        }

        /// <summary>
        /// Expects a TaskConfigSection; the incoming ThreadCount replaces the current one outright,
        /// even when it is the default 2.
        /// </summary>
        protected override void DoMerge(VALRELIOConfigurationSection section)
        {
            TaskConfigSection taskSection = section as TaskConfigSection;
            ThreadCount = taskSection.ThreadCount;
        }
    }
}
