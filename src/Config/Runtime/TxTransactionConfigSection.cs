/*
 * Holds transaction defaults: propagation and isolation as raw strings and a timeout integer,
 * which is 0 when the timeout element is absent. This section has no merge override and does no
 * parsing.
 */
using System;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    /// <summary>
    /// 平台的事务配置节点
    /// </summary>
    [Serializable]
    [XmlRoot(SectionUtil.TXTRANSACTION_SECTION, Namespace = SectionUtil.ConfigNamespace)]
    [Section(SectionUtil.TXTRANSACTION_SECTION)]
    public class TxTransactionConfigSection : VALRELIOConfigurationSection
    {

        public override string SectionName
        {
            get { return SectionUtil.TXTRANSACTION_SECTION; }
        }

        [XmlElement("propagation")]
        public string Propagation { get; set; }

        [XmlElement("isolation")]
        public string Isolation { get; set; }

        [XmlElement("timeout")]
        public int Timeout { get; set; }


    }
}
