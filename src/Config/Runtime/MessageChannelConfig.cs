/*
 * Defines the messaging configuration tree that XmlSerializer reads. The section lists providers;
 * each provider has a queue, a client and an engine, and the engine has a listener and a
 * dispatcher whose channels map a message type to a list of sinks. Constructors fill in defaults
 * and create the child objects they own, so an element left out of the XML keeps its default.
 * Element and attribute names come from the Xml attributes, so renaming a property leaves the XML
 * unchanged, but editing an attribute string does not.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Config.Runtime
{
    [Serializable]
	[XmlRoot(SectionUtil.MESSAGING_SECTION, Namespace = SectionUtil.ConfigNamespace)]
	[Section(SectionUtil.MESSAGING_SECTION)]
    public class MessagingConfigSection: VALRELIOConfigurationSection
    {
	    /// <summary>
	    /// Must match the name used by the XmlRoot and Section attributes; all three take it from
	    /// SectionUtil.MESSAGING_SECTION.
	    /// </summary>
	    public override string SectionName
	    {
		    get { return SectionUtil.MESSAGING_SECTION; }
	    }

	    public MessagingConfigSection()
        {
            // Starts empty so a section without a providers element still yields an empty list
            // rather than null.
            Providers = new List<MessagingProviderConfig>();
        }

        /// <summary>
        /// 消息队列提供者配置
        /// </summary>
        [XmlArray("providers")]
        [XmlArrayItem("provider")]
        public List<MessagingProviderConfig> Providers { get; set; }
    }

    /// <summary>
    /// 消息队列的提供这配置
    /// </summary>
    [XmlType("provider")]
    public class MessagingProviderConfig
    {
        public MessagingProviderConfig()
        {
            // A provider read from a bare provider element still has a queue, client and engine
            // with their defaults; only ProviderName stays null.
            MessageQueue = new MessageQueueConfig();
            Client = new MessageClientConfig();
            Engine = new MessageEngineConfig();
        }

        /// <summary>
        /// 消息提供者名称
        /// </summary>
        [XmlAttribute("providerName")]
        public string ProviderName { get; set; }

        /// <summary>
        /// 消息队列提供者配置
        /// </summary>
        [XmlElement("messageQueue")]
        public MessageQueueConfig MessageQueue { get; set; }

        /// <summary>
        /// 消息队列客户端。
        /// </summary>
        [XmlElement("client")]
        public MessageClientConfig Client { get; set; }

        /// <summary>
        /// 消息队列引擎。
        /// </summary>
        [XmlElement("engine")]
        public MessageEngineConfig Engine { get; set; }
    }

    #region 消息队列 MessageQueue

    /// <summary>
    /// 消息队列配置。
    /// </summary>
    [XmlType("messageQueue")]
    public class MessageQueueConfig
    {
        public MessageQueueConfig()
        {
            // These defaults hold when the matching elements are absent. The enum is read and
            // written by member name, so queueType holds text such as RpcSql.
            QueueType = MessageQueueType.RpcSql;
            UseAlonePort = false;
            AlonePort = 9527;
        }

        /// <summary>
        /// 消息队列类型。
        /// </summary>
        [XmlElement("queueType")]
        public MessageQueueType QueueType { get; set; }

        /// <summary>
        /// 队列名称。
        /// </summary>
        [XmlElement("queueName")]
        public string QueueName { get; set; }

        /// <summary>
        /// 启用专属端口。
        /// </summary>
        [XmlElement("useAlonePort")]
        public bool UseAlonePort { get; set; }

        /// <summary>
        /// 专属端口。
        /// </summary>
        [XmlElement("alonePort")]
        public int AlonePort { get; set; }
	}

	#endregion


	#region 消息队列客户端 MessageClient
    
    /// <summary>
    /// 消息会话配置。
    /// </summary>
    [XmlType("client")]
    public class MessageClientConfig
    {
        public MessageClientConfig()
        {
            // Defaults are 30 for Timeout and one day for TimeToReachQueue, which
            // TimeToReachQueueText writes as P1D.
            Timeout = 30;
            TimeToReachQueue = TimeSpan.FromDays(1d);
        }

	    /// <summary>
        /// 消息发送超时时间（单位：秒）。启动后请勿修改
	    /// </summary>
	    [XmlElement("timeout")]
	    public int Timeout { get; set; }

	    /// <summary>
		/// 消息队列额外属性(应用程序传递的消息可以获取到的属性集。)。
		/// </summary>
	    [XmlArrayItem("property")]
	    [XmlArray("properties")]
	    public KeyValueCollection Properties{ get; set; }

	    /// <summary>
        /// 消息到达队列时间开始计算时间
	    /// </summary>
	    [XmlIgnore]
	    public TimeSpan TimeToReachQueue { get; set; }

	    /// <summary>
	    /// TimeToReachQueue as the XML element holds it, an xs:duration such as PT30M; XmlSerializer
	    /// cannot read a TimeSpan itself.
	    /// </summary>
	    [XmlElement("timeToReachQueue")]
	    public string TimeToReachQueueText
	    {
	        // XmlConvert writes the xs:duration form, so 90 minutes becomes PT1H30M.
	        get { return XmlConvert.ToString(TimeToReachQueue); }
	        // Text that is not a valid xs:duration makes XmlConvert.ToTimeSpan throw
	        // FormatException while the XML is read; an absent element leaves the one-day default.
	        set { TimeToReachQueue = XmlConvert.ToTimeSpan(value); }
	    }
    }

    #endregion


    #region 消息引擎 MessageEngine

    /// <summary>
    /// 消息引擎配置。
    /// </summary>
    [XmlType("engine")]
    public class MessageEngineConfig
    {
        public MessageEngineConfig()
        {
            // Defaults to the machine's logical processor count, for example 8 on an
            // eight-processor host; an explicit maxWorkThreadCount element replaces it.
            MaxWorkThreadCount = Environment.ProcessorCount;
            Listener = new MessageListenerConfig();
            Dispatcher = new MessageDispatcherConfig();
        }

	    /// <summary>
        /// 处理消息上限队列线程数。
	    /// </summary>
	    [XmlElement("maxWorkThreadCount")]
	    public int MaxWorkThreadCount { get; set; }

        /// <summary>
        /// 监听者配置。
        /// </summary>
        [XmlElement("listener")]
        public MessageListenerConfig Listener { get; set; }
        
        /// <summary>
        /// 分派器配置。
        /// </summary>
        [XmlElement("dispatcher")]
        public MessageDispatcherConfig Dispatcher { get; set; }
    }

    /// <summary>
    /// 消息队列通道配置。
    /// </summary>
    [XmlType("channel")]
    public class MessageChannelConfig
    {
	    public MessageChannelConfig()
	    {
		    // Starts empty so a channel without sinks still has a list to iterate; sink elements
		    // keep their document order in the list.
		    Sinks = new List<SinkConfig>();
	    }

	    /// <summary>
        /// 消息类型(限定符)。
        /// </summary>
        [XmlAttribute(AttributeName = "messageType")]
        public String MessageType { get; set; }

        /// <summary>
        /// 指定消息类型(限定符)的消息处理通道列表。
        /// </summary>
        [XmlArray("sinks")]
        [XmlArrayItem("sink")]
        public List<SinkConfig> Sinks { get; set; }
    }

    /// <summary>
    /// 消息处理器管线定义。
    /// </summary>
    [XmlType("sink")]
    public class SinkConfig
    {
        /// <summary>
        /// 管线类型定义。
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public String SinkType { get; set; }

        /// <summary>
        /// 管线配置项。
        /// </summary>
        [XmlArray("properties")]
        [XmlArrayItem("property")]
        public KeyValueCollection Properties{ get; set; }
    }

    /// <summary>
    /// 消息监听者配置。
    /// </summary>
    [XmlType("listener")]
    public class MessageListenerConfig
    {
        public MessageListenerConfig()
        {
            // Created so the properties collection is non-null even when the XML has no properties
            // element.
            Properties = new KeyValueCollection();
        }

        /// <summary>
        /// 具体类型消息监听者额外属性。
        /// </summary>
        [XmlArray("properties")]
        [XmlArrayItem("property")]
        public KeyValueCollection Properties { get; set; }
    }

    /// <summary>
    /// 消息分派器配置。
    /// </summary>
    [XmlType("dispatcher")]
    public class MessageDispatcherConfig
    {
        public MessageDispatcherConfig()
        {
            // Both collections start empty; each channel element becomes one MessageChannelConfig
            // in Channels, in document order.
            Properties = new KeyValueCollection();
            Channels = new List<MessageChannelConfig>();
        }

	    /// <summary>
        /// 具体类型消息分派器额外属性。
	    /// </summary>
        [XmlArray("properties")]
        [XmlArrayItem("property")]
        public KeyValueCollection Properties { get; set; }

        /// <summary>
        /// 消息处理通道配置表。
        /// </summary>
        [XmlArray("channels")]
        [XmlArrayItem("channel")]
        public List<MessageChannelConfig> Channels { get; set; }
    }

	#endregion
}
