/*
 * Holds the listener handlers from its section, each naming a handler class by type name. Merging
 * keeps the current handlers first and appends the incoming ones whose TypeName is not already
 * listed. So existing [A, B] merged with incoming [B, C] gives [A, B, C].
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// Log listener配置节点类
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.LISTENER_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.LISTENER_SECTION)]
    public class ListenerConfigSection : VALRELIOConfigurationSection
    {
        private Handler[] handlers;

        public override string SectionName
        {
            get { return SectionUtil.LISTENER_SECTION; }
        }

        public ListenerConfigSection()
        {
            // Starts empty, so a section without a handlers element yields an empty array.
            handlers=new Handler[0];
        }
        [XmlArray("handlers")]
        [XmlArrayItem("handler")]
        public Handler[] Handlers
        {
            get { return handlers; }
            set { handlers = value; }
        }

        protected override void DoMerge(VALRELIOConfigurationSection section)
        {
            Handlers = Handlers.Union((section as ListenerConfigSection).Handlers, new ListenerComparer<Handler>()).ToArray();
        }

        private class ListenerComparer<T> : SectionComparer<T>
            where T : Handler
        {
            public override int DoGetHashCode(T obj)
            {
                if (obj.TypeName != null)
                    return obj.TypeName.GetHashCode();
                return 0;
            }

            public override bool DoEquals(T x, T y)
            {
                // By this test a handler with a null TypeName matches no other handler.
                return x.TypeName!=null && x.TypeName.Equals( y.TypeName);
            }
        }
    }
    [XmlType("handler")]
    public class Handler
    {
        /// <summary>
        /// 实现了IListener接口的类型名称
        /// </summary>
        [XmlAttribute("handle-class")]
        public string TypeName { get; set; }
    }
}
