/*
 * Describes event subscriptions in three levels. The section holds keyed event groups, each group
 * holds events identified by a name regex, and each event lists subscribers by name with an
 * asynchronous flag. Constructors start every nested array and the group list empty, so a missing
 * XML element leaves an empty collection rather than null. Merging two sections matches groups by
 * Key, and an incoming group replaces a matching existing group as a whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 功能: 对事件信息的封装
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.SUBSCRIBER_CONFIG_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.SUBSCRIBER_CONFIG_SECTION)]
    public class EventConfigSection : VALRELIOConfigurationSection
    {
        /// <summary>
        /// 事件
        /// </summary>
        private List<EventGroup> eventGroups;

        public EventConfigSection()
        {
            eventGroups = new List<EventGroup>();
        }

        public override string SectionName
        {
            get { return SectionUtil.SUBSCRIBER_CONFIG_SECTION; }
        }

        [XmlArray(ElementName = "eventGroups")]
        [XmlArrayItem(ElementName = "eventGroup")]
        public List<EventGroup> EventGroups
        {
            get { return eventGroups; }
            set { eventGroups = value; }
        }

        protected override void DoMerge(VALRELIOConfigurationSection section)
        {
            if (section != null)
            {
                var other = section as EventConfigSection;
                // Incoming groups come first in the union, followed by existing groups whose Key
                // is new. So existing [g1, g2] merged with incoming [g2', g3] gives [g2', g3, g1],
                // and the events of g2 are not combined with those of g2'.
                EventGroups = other.EventGroups.Union(EventGroups, new EventComparer<EventGroup>()).ToList();
            }
        }

        private class EventComparer<T> : SectionComparer<T>
            where T : EventGroup
        {
            public override int DoGetHashCode(T obj)
            {
                if (obj.Key != null)
                    return obj.Key.GetHashCode();
                else
                    return 0;
            }

            public override bool DoEquals(T x, T y)
            {
                // By this test a group with a null Key matches no other group.
                return x.Key != null && x.Key.Equals(y.Key);
            }
        }
    }

    /// <summary>
    /// 事件信息
    /// </summary>
    [XmlType(TypeName = "eventGroup")]
    [Serializable]
    public class EventGroup
    {
        /// <summary>
        /// 事件的key值
        /// </summary>
        private string key;

        /// <summary>
        /// event 集合
        /// </summary>
        private VALRELIOEvent[] events;

        public EventGroup()
        {
            events = new VALRELIOEvent[0];
        }

        [XmlAttribute("key")]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        [XmlArray("events")]
        [XmlArrayItem("event")]
        public VALRELIOEvent[] Events
        {
            get { return events; }
            set { events = value; }
        }
    }

    /// <summary>
    /// Event实体
    /// </summary>
    [XmlType(TypeName = "event")]
    [Serializable]
    public class VALRELIOEvent
    {
        /// <summary>
        /// 事件名称的正则表达式
        /// </summary>
        private string regex;

        /// <summary>
        /// 订阅者
        /// </summary>
        private Subscribe[] subscribers;

        public VALRELIOEvent()
        {
            subscribers = new Subscribe[0];
        }

        /// <summary>
        /// Holds the pattern text only; nothing in this section compiles or checks it.
        /// </summary>
        [XmlAttribute("regex")]
        public string Regex
        {
            get { return regex; }
            set { regex = value; }
        }

        [XmlArray("subscribers")]
        [XmlArrayItem("subscriber")]
        public Subscribe[] Subscribers
        {
            get { return subscribers; }
            set { subscribers = value; }
        }
    }

    /// <summary>
    /// 订阅信息
    /// </summary>
    [XmlType(TypeName = "subscriber")]
    [Serializable]
    public class Subscribe
    {
        /// <summary>
        /// subscriberName
        /// </summary>
        private string subscriberName;

        /// <summary>
        /// isAsyn
        /// </summary>
        private bool isAsyn;

        /// <summary>
        /// The subscriber name is the element's text content and the flag is an attribute, e.g.
        /// &lt;subscriber isAsyn="true"&gt;name&lt;/subscriber&gt;.
        /// </summary>
        [XmlText]
        public string SubscriberName
        {
            get { return subscriberName; }
            set { subscriberName = value; }
        }

        /// <summary>
        /// False when the isAsyn attribute is absent.
        /// </summary>
        [XmlAttribute("isAsyn")]
        public bool IsAsyn
        {
            get { return isAsyn; }
            set { isAsyn = value; }
        }
    }
}
