using System;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config.Runtime
{
    [Serializable]
    [XmlRoot("externalService", Namespace = VALRELIOConfigurationConstants.XsdNamespace600)]
    [Section("externalService")]
    public class ExternalServiceConfigSection : VALRELIOConfigurationSection
    {
        public override string SectionName
        {
            get { return "externalService"; }
        }

        [XmlElement("enabled")]
        public bool Enabled { get; set; }

        [XmlElement("authenticationProviderTypeName")]
        public string AuthenticationProviderTypeName { get; set; }
    }
}
